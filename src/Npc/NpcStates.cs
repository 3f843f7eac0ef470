/*
 * Ids of the tank AI's states and the kinds of target it can aim at.
 */
namespace Npc
{
    public enum NpcStates : byte
    {
        None = 0,
        Idle = 1,
        Looking = 2,
        Attack = 3
    }

    public enum TargetType
    {
        None = 0,
        Player,
        Npc,
        Base
    }
}
