/*
 * The operations the client sends to the reception server. Each one sends its arguments in order
 * and hands its callback the Handler, whose Response holds the reply.
 */
using System;
using MMO.Client.Unity.Reseption;
using MMO.Common;
using MMO.Common.Operations;

namespace MMO.Client.Unity.Operations
{
    /// <summary>
    /// Each operation is a static class with a Reply, whose public fields Fill sets by name, and a
    /// Handler that fixes its code. Where present, SendRequest builds a new Handler and passes its
    /// arguments to Send in order, so they arrive under keys 0, 1, 2 and so on. Enums are cast to
    /// int before sending. The callback gets the same Handler, so it reads the reply from Response.
    /// Send's bool result is dropped, so when nothing is sent the callback never runs.
    /// </summary>
    public static class Login
    {
        /// <summary>
        /// The fault value stays when the reply is null or has no "m_eLoginType". An int value
        /// becomes the enum through Convert's enum branch.
        /// </summary>
        public class Reply { public ELoginType m_eLoginType = ELoginType.eLoginResultType_LoginFault; }
        public class Handler : OperationHandler<Reply> { public Handler() : base(EOpCode.Login) { } }

        public static void SendRequest(Rc rc, string guid, string login, string passwordHash, string deviceId, string deviceInfo,
            MMO.Common.Operations.Login.ELoginFrom from, Action<IOperationHandler, EOpRet> callback)
        {
            // Keys in order: 0 guid, 1 login, 2 passwordHash, 3 deviceId, 4 deviceInfo, 5 from as
            // int, 6 PROTOCOL_ID.
            rc.Send(new Handler(), callback, guid, login, passwordHash, deviceId, deviceInfo, (int)from, MMO.Common.Operations.Login.PROTOCOL_ID);
        }
    }

    public static class Cl2Rc_GetDailyBonus
    {
        public class Reply { }
        public class Handler : OperationHandler<Reply> { public Handler() : base(EOpCode.GetDailyBonus) { } }

        public static void SendRequest(Rc rc, Action<IOperationHandler, EOpRet> callback)
        {
            // Sends an empty parameter set; the Handler's code alone names the request.
            rc.Send(new Handler(), callback);
        }
    }

    public static class Cl2Rc_GroupAction
    {
        public class Reply { }
        public class Handler : OperationHandler<Reply> { public Handler() : base(EOpCode.GroupAction) { } }

        public static void SendRequest(Rc rc, EGroupAction action, Action<IOperationHandler, EOpRet> callback)
        {
            // The action goes under key 0 as an int.
            rc.Send(new Handler(), callback, (int)action);
        }
    }

    public static class Cl2Rc_StartRevardedAds
    {
        /// <summary>
        /// Both fields are filled by name; a reply without them leaves false and null.
        /// </summary>
        public class Reply { public bool m_bSuccess; public string m_token; }
        public class Handler : OperationHandler<Reply> { public Handler() : base(EOpCode.StartRevardedAds) { } }

        public static void SendRequest(Rc rc, Action<IOperationHandler, EOpRet> callback)
        {
            rc.Send(new Handler(), callback);
        }
    }

    public static class Cl2Rc_FinishRevardedAds
    {
        public class Reply { public bool m_bSuccess; public int m_iGolds; }
        public class Handler : OperationHandler<Reply> { public Handler() : base(EOpCode.FinishRevardedAds) { } }

        public static void SendRequest(Rc rc, string token, Action<IOperationHandler, EOpRet> callback)
        {
            // The token is the only argument, under key 0.
            rc.Send(new Handler(), callback, token);
        }
    }

    public static class Cl2Rc_TryMigrate
    {
        public class Reply { }
        public class Handler : OperationHandler<Reply> { public Handler() : base(EOpCode.TryMigrate) { } }

        public static void SendRequest(Rc rc, EGamePlatfrom platform, string playerId, string deviceId, Action<IOperationHandler, EOpRet> callback)
        {
            // Key 0 is the platform as an int, key 1 playerId and key 2 deviceId.
            rc.Send(new Handler(), callback, (int)platform, playerId, deviceId);
        }
    }

    public static class GameRequest
    {
        public class Reply { }
        public class Handler : OperationHandler<Reply> { public Handler() : base(EOpCode.GameRequest) { } }

        public static void SendRequest(Rc rc, int vehicleId, Action<IOperationHandler, EOpRet> callback)
        {
            // Only the vehicle id is sent, under key 0.
            rc.Send(new Handler(), callback, vehicleId);
        }
    }

    public static class Cl2Rc_TryToBuySlot
    {
        public class Reply { }
        public class Handler : OperationHandler<Reply> { public Handler() : base(EOpCode.TryToBuySlot) { } }

        public static void SendRequest(Rc rc, string setType, Action<IOperationHandler, EOpRet> callback)
        {
            rc.Send(new Handler(), callback, setType);
        }
    }

    public static class Cl2Rc_TryToChangeSlot
    {
        public class Reply { }
        public class Handler : OperationHandler<Reply> { public Handler() : base(EOpCode.TryToChangeSlot) { } }

        public static void SendRequest(Rc rc, int vehicleId, int slot, Action<IOperationHandler, EOpRet> callback)
        {
            // Key 0 is vehicleId and key 1 slot.
            rc.Send(new Handler(), callback, vehicleId, slot);
        }
    }

    /// <summary>
    /// No SendRequest here; this Handler and the next are sent by passing a new instance straight
    /// to Send.
    /// </summary>
    public static class TryBuyVehicle
    {
        public class Reply { public bool m_bSuccess; public int m_iVehicleId; }
        public class Handler : OperationHandler<Reply> { public Handler() : base(EOpCode.TryBuyVehicle) { } }
    }

    public static class Cl2Sv_BuyGolds
    {
        public class Reply { public bool m_bSuccess; }
        public class Handler : OperationHandler<Reply> { public Handler() : base(EOpCode.BuyGolds) { } }
    }

    public static class Cl2Rc_TryStartUpgrade
    {
        /// <summary>
        /// The -1 stays when the reply carries no "m_iErrorCode", so it differs from any value the
        /// reply does set.
        /// </summary>
        public class Reply { public int m_iErrorCode = -1; }
        public class Handler : OperationHandler<Reply> { public Handler() : base(EOpCode.TryStartUpgrade) { } }

        /// <summary>With bCheckOnly the server only reports the upgrade already running.</summary>
        public static void SendRequest(Rc rc, EUpgradeType type, int vehicleId, bool bCheckOnly, Action<IOperationHandler, EOpRet> callback)
        {
            // Key 0 is the type as an int, key 1 vehicleId and key 2 bCheckOnly.
            rc.Send(new Handler(), callback, (int)type, vehicleId, bCheckOnly);
        }
    }

    public static class Cl2Rc_TryEndUpgrade
    {
        /// <summary>
        /// The -1 stays when the reply has no "m_retCode".
        /// </summary>
        public class Reply { public int m_retCode = -1; }
        public class Handler : OperationHandler<Reply> { public Handler() : base(EOpCode.TryEndUpgrade) { } }

        /// <summary>With bPay the upgrade is finished early for money.</summary>
        public static void SendRequest(Rc rc, EUpgradeType type, int itemId, bool bPay, Action<IOperationHandler, EOpRet> callback)
        {
            // Same key layout as TryStartUpgrade: the type as an int, then itemId, then bPay.
            rc.Send(new Handler(), callback, (int)type, itemId, bPay);
        }
    }

    public static class Cl2Rc_TryToPickupDailyBonus
    {
        /// <summary>
        /// The reply's number becomes EPickupDailyResult through Convert's enum branch.
        /// </summary>
        public class Reply { public EPickupDailyResult m_result; }
        public class Handler : OperationHandler<Reply> { public Handler() : base(EOpCode.TryToPickupDailyBonus) { } }

        public static void SendRequest(Rc rc, Action<IOperationHandler, EOpRet> callback)
        {
            rc.Send(new Handler(), callback);
        }
    }

    public static class Cl2Rc_FindFriend
    {
        /// <summary>
        /// Convert rebuilds a reply table here with int keys, for example a long key 7 becomes 7.
        /// The preset empty dictionary remains when the field is absent.
        /// </summary>
        public class Reply { public System.Collections.Generic.Dictionary<int, string> m_arNames = new System.Collections.Generic.Dictionary<int, string>(); }
        public class Handler : OperationHandler<Reply> { public Handler() : base(EOpCode.FindFriend) { } }

        public static void SendRequest(Rc rc, string name, Action<IOperationHandler, EOpRet> callback)
        {
            rc.Send(new Handler(), callback, name);
        }
    }

    public static class Cl2Rc_GetUserInfo
    {
        /// <summary>
        /// m_xp and m_online stay 0 and false, and m_name stays null, when the reply omits them.
        /// </summary>
        public class Reply { public bool m_online; public string m_name; public int m_xp; }
        public class Handler : OperationHandler<Reply> { public Handler() : base(EOpCode.GetUserInfo) { } }

        public static void SendRequest(Rc rc, int accountId, Action<IOperationHandler, EOpRet> callback)
        {
            rc.Send(new Handler(), callback, accountId);
        }
    }

    public static class Cl2Rc_TryAddFriend
    {
        public class Reply { }
        public class Handler : OperationHandler<Reply> { public Handler() : base(EOpCode.TryAddFriend) { } }

        public static void SendRequest(Rc rc, int accountId, Action<IOperationHandler, EOpRet> callback)
        {
            rc.Send(new Handler(), callback, accountId);
        }
    }

    public static class Cl2Rc_RemoveFriend
    {
        public class Reply { }
        public class Handler : OperationHandler<Reply> { public Handler() : base(EOpCode.RemoveFriend) { } }

        public static void SendRequest(Rc rc, int accountId, Action<IOperationHandler, EOpRet> callback)
        {
            rc.Send(new Handler(), callback, accountId);
        }
    }

    public static class Cl2Rc_GetWeekEventData
    {
        public class Reply { }
        public class Handler : OperationHandler<Reply> { public Handler() : base(EOpCode.GetWeekEventData) { } }

        public static void SendRequest(Rc rc, Action<IOperationHandler, EOpRet> callback)
        {
            rc.Send(new Handler(), callback);
        }
    }

    public static class Cl2Rc_BanChat
    {
        public class Reply { }
        public class Handler : OperationHandler<Reply> { public Handler() : base(EOpCode.BanChat) { } }
    }

    public static class Cl2Sv_TryToChangeVehicle
    {
        public class Reply { }
        public class Handler : OperationHandler<Reply> { public Handler() : base(EOpCode.TryToChangeVehicle) { } }

        /// <summary>
        /// Sent through the match client instead of rc, using the same key scheme with vehicleId
        /// under key 0.
        /// </summary>
        public static void SendRequest(NetGame game, int vehicleId, Action<IOperationHandler, EOpRet> callback)
        {
            game.Send(new Handler(), callback, vehicleId);
        }
    }

    public static class Cl2Sv_TryToRespawn
    {
        public class Reply { }
        public class Handler : OperationHandler<Reply> { public Handler() : base(EOpCode.TryToRespawn) { } }

        public static void SendRequest(NetGame game, Action<IOperationHandler, EOpRet> callback)
        {
            // No arguments; the request is identified by its code alone.
            game.Send(new Handler(), callback);
        }
    }
}
