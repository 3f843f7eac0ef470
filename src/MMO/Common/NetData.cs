/*
 * Data the reception and game servers push to the client.
 */
using UnityEngine;

namespace MMO.Common.NetData
{
    public class Rc2Cl_ChangeGroupState
    {
        public int m_state;
    }

    public class ItemMoved
    {
        public Vector3 m_position;
        public Vector3 m_velocity;
        public bool m_bMove;
    }
}
