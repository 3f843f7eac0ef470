/*
 * The operations the client sends to the game server for the items it steers.
 */
using MMO.Common.Operations;

namespace MMO.Client.Unity.Operations
{
    /// <summary>
    /// Each operation pairs an empty Reply with a Handler that fixes its code. The item classes
    /// send these with no callback, so a reply only dequeues the pending entry.
    /// </summary>
    public static class Cl2Sv_Move
    {
        public class Reply { }
        public class Handler : OperationHandler<Reply> { public Handler() : base(EOpCode.Move) { } }
    }

    public static class Cl2Sv_LookAt
    {
        public class Reply { }
        public class Handler : OperationHandler<Reply> { public Handler() : base(EOpCode.LookAt) { } }
    }

    public static class Cl2Sv_Attack
    {
        public class Reply { }
        public class Handler : OperationHandler<Reply> { public Handler() : base(EOpCode.Attack) { } }
    }

    public static class Cl2Sv_AltAttack
    {
        public class Reply { }
        public class Handler : OperationHandler<Reply> { public Handler() : base(EOpCode.AltAttack) { } }
    }
}
