/*
 * Operation codes, enums and data shared with the reception server.
 */
namespace MMO.Common.Operations
{
    public static class Login
    {
        /// <summary>Version of the client protocol; the backend answers the version it expects.</summary>
        public const string PROTOCOL_ID = "10";

        public enum ELoginFrom
        {
            eLoginFrom_Guid = 0,
            eLoginFrom_Password = 1,
            eLoginFrom_GPlayUserDoesNotExist = 2
        }
    }

    public enum EOpCode : byte
    {
        Login = 1, GetDailyBonus, GroupAction, StartRevardedAds, FinishRevardedAds, TryMigrate, GameRequest,
        TryToBuySlot, TryToChangeSlot, TryBuyVehicle, BuyGolds, TryStartUpgrade, TryEndUpgrade,
        TryToPickupDailyBonus, FindFriend, GetUserInfo, TryAddFriend, GetWeekEventData, BanChat,
        TryToChangeVehicle, TryToRespawn, Move, LookAt, Attack, AltAttack, RemoveFriend
    }

    public enum EEventCode : byte
    {
        AccountState = 1, ChangeGroupState, MigrateAccount, RequestJoinGame, FinishUpgrade,
        ItemAdded, ItemRemoved, ItemProperty, ItemState, ItemTeleported, ItemInteractor, Kill
    }

    public enum EUpgradeType : byte
    {
        Armor = 0,
        Gun = 1,
        Tower = 2,
        Engine = 3,
        AttackPower = Gun,
        Damage = Gun,
        AttackSpeed = Tower,
        Speed = Engine
    }

    public class DailyBonus
    {
        public int gift_id;
        public int count;
    }

    public enum EPickupDailyResult
    {
        Success = 0,
        CooldownNotExpired = 1,
        Complete = 2
    }

    public enum EGroupAction
    {
        Create = 0, Invite, Exit, Matchmaking, CancelMatchmaking, StartMatchmaking
    }

    /// <summary>Group changes share one number: the commands, then the start of the group's match.</summary>
    public enum EGroupStateCommand
    {
        Create = 0, Remove = 1, Update = 2
    }

    public enum EGroupState
    {
        Start = 3
    }
}
