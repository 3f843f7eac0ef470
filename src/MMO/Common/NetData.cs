/*
 * Data the reception and game servers push to the client.
 */
namespace MMO.Common.NetData
{
    public class Rc2Cl_ChangeGroupState
    {
        public int m_state;
    }

    public class ItemMoved
    {
    }
}
