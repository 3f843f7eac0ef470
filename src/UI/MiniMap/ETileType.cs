/*
 * Kinds of minimap marker; each indexes the marker prefab of the minimap view.
 */
namespace UI.MiniMap
{
    public enum ETileType
    {
        Ground = 0,
        Wall,
        Base,
        Player,
        Friend,
        Enemy
    }
}
