/*
 * The client of the reception server: the player's account as the server last reported it
 * (balances, vehicle slots, owned vehicles, group, upgrades, rewards, weekly event) and the
 * operations that change it. The server pushes the account state as a table after each change;
 * Rc copies it here and raises the events the screens listen to.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Core;
using ExitGames.Client.Photon;
using MMO.Client.Unity.Operations;
using MMO.Common;
using MMO.Common.NetData;
using MMO.Common.Operations;
using MMO.Common.Utils;

namespace MMO.Client.Unity.Reseption
{
    /// <summary>
    /// Connection state as the screens see it, worked out from the Photon peer each time
    /// ConnectState is read.
    /// </summary>
    public enum ERcConnectState
    {
        DISCONNECTED = 0,
        CONNECTING,
        CONNECTED
    }

    /// <summary>
    /// OnStatusChanged calls OnConnect for a connect status and OnDisconnect, with the code, for
    /// every other status.
    /// </summary>
    public interface IRcListener
    {
        void OnConnect();
        void OnDisconnect(StatusCode returnCode);
    }

    /// <summary>
    /// Holds the account as the server last reported it. Apply overwrites only the parts that a
    /// pushed table names, so any value missing from a table keeps its previous state.
    /// </summary>
    public class Rc : OperationClient
    {
        readonly IRcListener m_listener;
        readonly GameSettings m_settings;

        public static Rc Instance { get; private set; }

        public Rc(IRcListener listener, GameSettings settings)
        {
            m_listener = listener;
            m_settings = settings;
            // The most recently constructed Rc becomes Instance and replaces any earlier one.
            Instance = this;
            // Assigning through the Guid property writes the value straight back to PlayerPrefs
            // and saves it. On a device with no stored key, an empty string is stored.
            Guid = UnityEngine.PlayerPrefs.GetString("guid", string.Empty);
            CanMigrate = true;
            // These lists start empty so that Apply's first-fill checks, on an empty Items and an
            // empty VehicleSlots, treat the first pushed state as a load rather than a change.
            VehicleSlots = new List<int>();
            Items = new List<StaticData.item>();
            NotReadedMessages = new List<string>();
            Friends = new List<FriendInfo>();
            UpgradeManager = new UpgradeManager();
        }

        public ERcConnectState ConnectState
        {
            get
            {
                // There is no peer before Init, so the state reads as disconnected.
                if (m_peer == null)
                    return ERcConnectState.DISCONNECTED;
                switch (m_peer.PeerState)
                {
                    case PeerStateValue.Connected: return ERcConnectState.CONNECTED;
                    case PeerStateValue.Connecting: return ERcConnectState.CONNECTING;
                    // Every other peer state maps to DISCONNECTED, including the states between
                    // connected and disconnected.
                    default: return ERcConnectState.DISCONNECTED;
                }
            }
        }

        string m_guid;
        /// <summary>The device's account key, kept in PlayerPrefs so that the account is found again.</summary>
        public string Guid
        {
            get { return m_guid; }
            // The value is saved at once on every set, including each account-state table that
            // carries a guid.
            set { m_guid = value; UnityEngine.PlayerPrefs.SetString("guid", value); UnityEngine.PlayerPrefs.Save(); }
        }

        public int AccountId { get; private set; }
        public string UserName { get; private set; }
        public int Xp { get; private set; }
        public int Golds { get; set; }
        public int Money { get; set; }
        public bool CanMigrate { get; set; }
        public int MigrateAttempts { get; private set; }
        public List<int> VehicleSlots { get; private set; }
        public List<StaticData.item> Items { get; private set; }
        public List<string> NotReadedMessages { get; private set; }
        public List<FriendInfo> Friends { get; private set; }
        public Group Group { get; private set; }
        public UpgradeManager UpgradeManager { get; private set; }
        public ActiveUpgrade ActiveUpgrade { get; private set; }
        public Table LastUpgradeInfo { get; set; }
        public SalesInfo SalesInfo { get; set; }
        public List<DailyBonus> Bonuses { get; private set; }
        public int LastPickedGift { get; private set; }
        public DateTime AvaliablePickupGiftTime { get; private set; }
        public WeekXpEvent WeekXpEvent { get; private set; }

        public List<StaticData.gift> Gifts
        {
            // Builds a new list from every static gift on each read, so changes to the returned
            // list do not reach StaticDb.
            get { return new List<StaticData.gift>(StaticDb.Instance.gift.Values); }
        }

        /// <summary>
        /// The screens set these callbacks. Each one is checked for null before OnEvent or Apply
        /// raises it.
        /// </summary>
        public Action<Rc2Cl_ChangeGroupState> OnChangeGroupState;
        public Action<Table> OnMigrateAccount;
        public Action OnSlotChanged;
        public Action<StaticData.item> OnItemHasBeenBought;
        public Action OnFihishUpgrade;
        public Action<string, string> OnRequestJoinGame;

        public bool Init(Peer peer)
        {
            // The peer is stored before connecting so that OnStatusChanged and Update can reach
            // it. The result is whatever Connect returns, with Reseption as the application name.
            m_peer = peer;
            return peer.Connect(m_settings.ServerAddress, "Reseption");
        }

        public void TryBuyVehicle(int vehicleId, string a, string b, string token, Action<IOperationHandler, EOpRet> callback)
        {
            Send(new Operations.TryBuyVehicle.Handler(), callback, vehicleId, a, b, token);
        }

        public void TryBuyGold(int count, Action<IOperationHandler, EOpRet> callback)
        {
            Send(new Cl2Sv_BuyGolds.Handler(), callback, count);
        }

        public void TryBanChat(int channelId, string userName, string message, int hours, int accountId)
        {
            // Sent without a callback, so no reply reaches the caller.
            Send(new Cl2Rc_BanChat.Handler(), null, channelId, userName, message, hours, accountId);
        }

        /// <summary>Services the connection; while UpgradeManager.ForceFinishUpgrade is set, asks once to finish an upgrade whose time has run out.</summary>
        public override void Update()
        {
            base.Update();
            var au = ActiveUpgrade;
            if (au == null || !UpgradeManager.ForceFinishUpgrade)
                return;
            // The step is found by its position in the vehicle's upgrade table sorted by level.
            // For example, Level 3 reads the third step, at index 2.
            var step = UpgradeManager.GetUpgrade(StaticDb.Instance.vehicle[au.VehicleId].upgrade_table.Value, au.Level - 1);
            // Elapsed time is the whole seconds since the report plus the seconds already gone at
            // the report. For example, TimeDiff 50 with 20.7 s since the report gives 20 + 50 =
            // 70, which is over a required_time of 60.
            if ((int)(UnityEngine.Time.time - au.ResponceTime) + au.TimeDiff > step.required_time.Value)
            {
                // The flag is cleared before sending so the request goes out only once. Another
                // request needs the flag to be set again.
                UpgradeManager.ForceFinishUpgrade = false;
                Cl2Rc_TryEndUpgrade.SendRequest(this, au.UpgradeType, au.ItemId, false, null);
            }
        }

        public override void OnStatusChanged(StatusCode statusCode)
        {
            base.OnStatusChanged(statusCode);
            // Only Connect counts as connected; every other status code goes to OnDisconnect.
            if (statusCode == StatusCode.Connect)
                m_listener.OnConnect();
            else
                m_listener.OnDisconnect(statusCode);
        }

        public override void OnEvent(EventData eventData)
        {
            // Parameter 0 holds the payload. A missing or non-Hashtable payload gives an empty
            // table, so Apply changes nothing.
            var table = new Table(eventData[0] as Hashtable);
            switch ((EEventCode)eventData.Code)
            {
                case EEventCode.AccountState:
                    Apply(table);
                    break;
                case EEventCode.ChangeGroupState:
                    // Applied before the callback, so listeners already see the updated Group.
                    Apply(table);
                    if (OnChangeGroupState != null)
                        OnChangeGroupState(new Rc2Cl_ChangeGroupState { m_state = (int)table["state"] });
                    break;
                case EEventCode.MigrateAccount:
                    if (OnMigrateAccount != null)
                        OnMigrateAccount(table);
                    break;
                case EEventCode.RequestJoinGame:
                    if (OnRequestJoinGame != null)
                        OnRequestJoinGame((string)table["host"], (string)table["level"]);
                    break;
                case EEventCode.FinishUpgrade:
                    // The raw table is kept in LastUpgradeInfo first. Apply then copies the
                    // account parts it holds, and only after that is OnFihishUpgrade raised.
                    LastUpgradeInfo = table;
                    Apply(table);
                    if (OnFihishUpgrade != null)
                        OnFihishUpgrade();
                    break;
            }
        }

        /// <summary>Copies every part of the account that the table holds.</summary>
        void Apply(Table t)
        {
            if (t.Has("accountId")) AccountId = (int)t["accountId"];
            if (t.Has("guid")) Guid = (string)t["guid"];
            if (t.Has("name")) UserName = (string)t["name"];
            if (t.Has("xp")) Xp = (int)t["xp"];
            if (t.Has("golds")) Golds = (int)t["golds"];
            if (t.Has("money")) Money = (int)t["money"];
            if (t.Has("migrateAttempts")) MigrateAttempts = (int)t["migrateAttempts"];
            // Friends is replaced by a new list, so a list taken earlier keeps the old entries.
            if (t.Has("friends"))
            {
                Friends = new List<FriendInfo>();
                foreach (Hashtable row in (object[])t["friends"])
                    Friends.Add(new FriendInfo { accountId = (int)row["accountId"], name = (string)row["name"] });
            }
            if (t.Has("unread"))
            {
                // Unlike Friends, the unread list is cleared and refilled in place, so references
                // held elsewhere see the new contents.
                NotReadedMessages.Clear();
                foreach (var m in (object[])t["unread"])
                    NotReadedMessages.Add((string)m);
            }
            if (t.Has("items"))
            {
                // bought collects the rows whose id the old Items did not have. For example, old
                // ids 4 and 7 with new ids 4, 7 and 9 give one bought item, id 9.
                var bought = new List<StaticData.item>();
                var items = new List<StaticData.item>();
                foreach (Hashtable row in (object[])t["items"])
                {
                    var it = new StaticData.item();
                    it.id.Value = (int)row["id"];
                    it.vehicle_id.Value = (int)row["vehicle_id"];
                    it.upgrade_armor.Value = (int)row["upgrade_armor"];
                    it.upgrade_gun.Value = (int)row["upgrade_gun"];
                    it.upgrade_tower.Value = (int)row["upgrade_tower"];
                    it.upgrade_engine.Value = (int)row["upgrade_engine"];
                    if (!Items.Exists(old => old.id.Value == it.id.Value))
                        bought.Add(it);
                    items.Add(it);
                }
                // Checked before Items is replaced. When the old list was empty, as on the first
                // state after connecting, no purchase events are raised.
                bool first = Items.Count == 0;
                Items = items;
                if (!first && OnItemHasBeenBought != null)
                    foreach (var it in bought)
                        OnItemHasBeenBought(it);
            }
            if (t.Has("slots"))
            {
                var slots = new List<int>((int[])t["slots"]);
                // A change needs a non-empty previous list plus either a new slot missing from it
                // or a different count. For example, old [3, 5] with new [5, 3] is no change,
                // while new [3, 7] is one. An empty new list passes TrueForAll and is not a
                // change.
                bool changed = VehicleSlots.Count > 0 && !slots.TrueForAll(s => VehicleSlots.Contains(s) && slots.Count == VehicleSlots.Count);
                VehicleSlots = slots;
                if (changed && OnSlotChanged != null)
                    OnSlotChanged();
            }
            if (t.Has("group"))
                Group = t["group"] == null ? null : new Group((object[])t["group"]);
            if (t.Has("activeUpgrade"))
            {
                var au = t["activeUpgrade"] as Hashtable;
                // ResponceTime is stamped when the report is applied, so Update measures elapsed
                // time from this moment on the client's clock.
                ActiveUpgrade = au == null ? null : new ActiveUpgrade
                {
                    UpgradeType = (EUpgradeType)(int)au["type"],
                    VehicleId = (int)au["vehicle_id"],
                    ItemId = (int)au["item_id"],
                    Level = (int)au["level"],
                    TimeDiff = (int)au["elapsed"],
                    ResponceTime = UnityEngine.Time.time
                };
            }
            if (t.Has("bonuses"))
            {
                Bonuses = new List<DailyBonus>();
                foreach (Hashtable row in (object[])t["bonuses"])
                    Bonuses.Add(new DailyBonus { gift_id = (int)row["gift_id"], count = (int)row["count"] });
                // lastPickedGift and pickupTime are read whenever bonuses is present, so the
                // server must send all three together.
                LastPickedGift = (int)t["lastPickedGift"];
                // pickupTime is a count of ticks, taken as UTC.
                AvaliablePickupGiftTime = new DateTime((long)t["pickupTime"], DateTimeKind.Utc);
            }
            if (t.Has("weekEvent"))
                WeekXpEvent = new WeekXpEvent(new Table((Hashtable)t["weekEvent"]));
        }
    }
}
