// Stand-in for the game's reception server: player accounts (login by password or by device
// key), balances, vehicle slots and owned vehicles, purchases, upgrades, daily rewards, rewarded
// ads, groups, friends, chat bans, account migration, the weekly experience event, and the hand-over to a
// game server. Each answer is computed from the request and the accounts; prices and upgrade
// steps come from the game's static data file. After every change the account's state is sent
// to its connection as an event, then the operation's reply.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;

namespace Servers
{
    public class ReceptionServer : PhotonServer
    {
        public const string ProtocolId = "10";
        const int SlotPrice = 200, MaxSlots = 4, AdsReward = 10;

        public class Vehicle { public int Id, Level, GoldPrice, MoneyPrice, Table; }
        public class Step { public int Table, Level, Time, Coins, Money; }
        public class Gift { public int Id; public string Type; }

        public class Account
        {
            public int Id, Xp, WeekXp, Golds, Money, MigrateAttempts, LastPickedGift, OldReward, OldPosition;
            public string Guid, Login, PasswordHash, Name, DeviceId, AdsToken;
            public List<int> Slots = new List<int>();
            public List<int[]> Items = new List<int[]>(); // id, vehicle, armor, gun, tower, engine
            public int[] Upgrade; // type, vehicle, item, level
            public DateTime UpgradeStart, PickupTime;
            public List<int> Friends = new List<int>();
            public List<string> Unread = new List<string>();
            public DateTime ChatBannedUntil;
            public Connection Connection;
        }

        public class GroupState { public List<int> Members = new List<int>(); public HashSet<int> Ready = new HashSet<int>(); }

        readonly List<Account> m_accounts = new List<Account>();
        readonly Dictionary<int, Vehicle> m_vehicles = new Dictionary<int, Vehicle>();
        readonly List<Step> m_steps = new List<Step>();
        readonly List<Gift> m_gifts = new List<Gift>();
        readonly Dictionary<int, GroupState> m_groups = new Dictionary<int, GroupState>();
        readonly Random m_random = new Random();
        int m_nextItem = 1;

        /// <summary>The game server that matches are handed to, and its level.</summary>
        public string GameServerAddress;
        public string LevelName = "Level1";
        /// <summary>Hands the player (name, vehicle) over to the game server before it is sent there.</summary>
        public Action<string, int> OnGameRequest;
        /// <summary>Now, as the server sees it; tests move it.</summary>
        public Func<DateTime> Clock = () => DateTime.UtcNow;

        public ReceptionServer(string staticDataPath)
        {
            using (var doc = JsonDocument.Parse(File.ReadAllText(staticDataPath)))
            {
                var root = doc.RootElement;
                foreach (var v in root.GetProperty("vehicle").EnumerateArray())
                    m_vehicles[Int(v, "id")] = new Vehicle { Id = Int(v, "id"), Level = Int(v, "level"), GoldPrice = Int(v, "gold_price"), MoneyPrice = Int(v, "money_price"), Table = Int(v, "upgrade_table") };
                foreach (var u in root.GetProperty("vehicle_upgrades").EnumerateArray())
                    m_steps.Add(new Step { Table = Int(u, "table_id"), Level = Int(u, "level"), Time = Int(u, "required_time"), Coins = Int(u, "price_coins"), Money = Int(u, "price_money") });
                foreach (var g in root.GetProperty("gift").EnumerateArray())
                    m_gifts.Add(new Gift { Id = Int(g, "id"), Type = g.GetProperty("type").GetString() });
            }
        }

        static int Int(JsonElement e, string name) => e.TryGetProperty(name, out var p) ? p.GetInt32() : 0;

        public static string Hash(string text)
        {
            using (var sha = SHA256.Create())
                return string.Concat(sha.ComputeHash(Encoding.UTF8.GetBytes(text)).Select(b => b.ToString("x2")));
        }

        /// <summary>Creates an account with a password, one vehicle in its first slot and starting balances.</summary>
        public Account AddAccount(string login, string password, string name, int golds = 100, int money = 100, int vehicleId = 2)
        {
            lock (m_lock)
            {
                var a = new Account { Id = m_accounts.Count + 1, Login = login, Name = name, Guid = System.Guid.NewGuid().ToString(), Golds = golds, Money = money };
                a.PasswordHash = password == null ? null : Hash(password);
                a.Items.Add(new[] { m_nextItem++, vehicleId, 0, 0, 0, 0 });
                a.Slots.Add(vehicleId);
                m_accounts.Add(a);
                return a;
            }
        }

        public Account Find(string login) { lock (m_lock) return m_accounts.FirstOrDefault(a => a.Login == login); }

        /// <summary>Puts the accounts in one group, the first as its master; the others are ready.</summary>
        public void CreateGroup(params string[] logins)
        {
            lock (m_lock)
            {
                var g = new GroupState();
                foreach (var l in logins) { var a = Find(l); g.Members.Add(a.Id); m_groups[a.Id] = g; }
                foreach (var id in g.Members.Skip(1)) g.Ready.Add(id);
            }
        }

        protected override void OnDisconnect(Connection c)
        {
            var a = c.State as Account;
            if (a != null && a.Connection == c) a.Connection = null;
        }

        protected override void OnOperation(Connection c, byte code, Dictionary<byte, object> args)
        {
            var a = c.State as Account;
            object Arg(int i) => args.TryGetValue((byte)i, out var v) ? v : null;
            if (code != 1 && a == null) { Respond(c, code, null, 1); return; }
            switch (code)
            {
                case 1: Login(c, (string)Arg(0), (string)Arg(1), (string)Arg(2), (string)Arg(3), (int)Arg(5), (string)Arg(6)); return;
                case 2: Reply(a, code, Bonuses(a)); return;
                case 3: GroupAction(a, (int)Arg(0)); Respond(c, code, null); return;
                case 4: a.AdsToken = System.Guid.NewGuid().ToString(); Respond(c, code, new Hashtable { { "m_bSuccess", true }, { "m_token", a.AdsToken } }); return;
                case 5:
                    {
                        bool ok = a.AdsToken != null && a.AdsToken == (string)Arg(0);
                        if (ok) { a.Golds += AdsReward; a.AdsToken = null; }
                        // The balance is not pushed here: the client opens the gift itself.
                        Respond(c, code, new Hashtable { { "m_bSuccess", ok }, { "m_iGolds", a.Golds } });
                        return;
                    }
                case 6: TryMigrate(a, (string)Arg(2)); Respond(c, code, null); return;
                case 7:
                    Respond(c, code, null);
                    OnGameRequest?.Invoke(a.Name, (int)Arg(0));
                    if (GameServerAddress != null)
                        Event(c, 4, new Hashtable { { "host", GameServerAddress }, { "level", LevelName } });
                    return;
                case 8: Reply(a, code, BuySlot(a)); return;
                case 9: Reply(a, code, ChangeSlot(a, (int)Arg(0), (int)Arg(1))); return;
                case 10: Reply(a, code, BuyVehicle(a, (int)Arg(0))); return;
                case 11: Reply(a, code, BuyGolds(a, (int)Arg(0))); return;
                case 12: Reply(a, code, new Hashtable { { "m_iErrorCode", StartUpgrade(a, (int)Arg(0), (int)Arg(1), (bool)Arg(2)) } }); return;
                case 13: Reply(a, code, new Hashtable { { "m_retCode", EndUpgrade(a, (bool)Arg(2)) } }); return;
                case 14: Reply(a, code, new Hashtable { { "m_result", PickupDaily(a) } }); return;
                case 15:
                    {
                        var text = ((string)Arg(0) ?? "").ToLowerInvariant();
                        var names = new Hashtable();
                        foreach (var o in m_accounts.Where(o => o != a && o.Name.ToLowerInvariant().Contains(text)))
                            names[o.Id] = o.Name;
                        Respond(c, code, new Hashtable { { "m_arNames", names } });
                        return;
                    }
                case 16:
                    {
                        var o = m_accounts.FirstOrDefault(x => x.Id == (int)Arg(0));
                        Respond(c, code, o == null ? null : new Hashtable { { "m_online", o.Connection != null }, { "m_name", o.Name }, { "m_xp", o.Xp } }, (short)(o == null ? 1 : 0));
                        return;
                    }
                case 17:
                    {
                        int id = (int)Arg(0);
                        bool ok = id != a.Id && m_accounts.Any(x => x.Id == id) && !a.Friends.Contains(id);
                        if (ok) a.Friends.Add(id);
                        Reply(a, code, new Hashtable { { "m_bSuccess", ok } });
                        return;
                    }
                case 18: SendTable(a, new Hashtable { { "weekEvent", WeekEvent(a) } }); Respond(c, code, null); return;
                case 19:
                    {
                        // Channel, name, message, hours, account: the account may not chat for that many hours.
                        var o = m_accounts.FirstOrDefault(x => x.Id == (int)Arg(4));
                        if (o != null) o.ChatBannedUntil = Clock().AddHours((int)Arg(3));
                        Respond(c, code, null, (short)(o == null ? 1 : 0));
                        return;
                    }
                case 26: Reply(a, code, new Hashtable { { "m_bSuccess", a.Friends.Remove((int)Arg(0)) } }); return;
                default: Respond(c, code, null); return;
            }
        }

        void Reply(Account a, byte code, Hashtable fields)
        {
            SendState(a);
            Respond(a.Connection, code, fields);
        }

        void Login(Connection c, string guid, string login, string hash, string device, int from, string protocol)
        {
            const int FromGuid = 0, FromPassword = 1;
            Account a = null;
            int result = 0;
            if (protocol != ProtocolId)
                result = 2;
            else if (from == FromPassword)
            {
                a = m_accounts.FirstOrDefault(x => x.Login == login);
                if (a == null || a.PasswordHash == null || a.PasswordHash != hash) { a = null; result = 1; }
            }
            else if (from == FromGuid)
            {
                a = string.IsNullOrEmpty(guid) ? null : m_accounts.FirstOrDefault(x => x.Guid == guid);
                if (a == null)
                {
                    a = AddAccountUnlocked("Player" + (m_accounts.Count + 1));
                    if (!string.IsNullOrEmpty(guid)) a.Guid = guid;
                }
            }
            else
                result = 2;
            if (a != null)
            {
                a.Connection = c;
                a.DeviceId = device;
                c.State = a;
                SendState(a);
            }
            Respond(c, 1, new Hashtable { { "m_eLoginType", result } });
        }

        Account AddAccountUnlocked(string name)
        {
            var a = new Account { Id = m_accounts.Count + 1, Name = name, Guid = System.Guid.NewGuid().ToString(), Golds = 100, Money = 100 };
            a.Items.Add(new[] { m_nextItem++, 2, 0, 0, 0, 0 });
            a.Slots.Add(2);
            m_accounts.Add(a);
            return a;
        }

        void SendState(Account a)
        {
            if (a.Connection == null) return;
            var t = new Hashtable
            {
                { "accountId", a.Id }, { "guid", a.Guid }, { "name", a.Name }, { "xp", a.Xp }, { "golds", a.Golds }, { "money", a.Money },
                { "migrateAttempts", a.MigrateAttempts }, { "slots", a.Slots.ToArray() }, { "unread", a.Unread.ToArray() },
                { "friends", a.Friends.Select(id => (object)new Hashtable { { "accountId", id }, { "name", m_accounts.First(x => x.Id == id).Name } }).ToArray() },
                { "items", a.Items.Select(i => (object)new Hashtable { { "id", i[0] }, { "vehicle_id", i[1] }, { "upgrade_armor", i[2] }, { "upgrade_gun", i[3] }, { "upgrade_tower", i[4] }, { "upgrade_engine", i[5] } }).ToArray() },
                { "activeUpgrade", a.Upgrade == null ? null : new Hashtable { { "type", a.Upgrade[0] }, { "vehicle_id", a.Upgrade[1] }, { "item_id", a.Upgrade[2] }, { "level", a.Upgrade[3] }, { "elapsed", (int)(Clock() - a.UpgradeStart).TotalSeconds } } },
                { "group", GroupTable(a) }
            };
            Event(a.Connection, 1, t);
        }

        object[] GroupTable(Account a)
        {
            GroupState g;
            if (!m_groups.TryGetValue(a.Id, out g)) return null;
            var slots = new object[4];
            for (int i = 0; i < g.Members.Count; i++)
            {
                var m = m_accounts.First(x => x.Id == g.Members[i]);
                slots[i] = new Hashtable { { "accountId", m.Id }, { "name", m.Name }, { "ready", g.Ready.Contains(m.Id) } };
            }
            return slots;
        }

        void GroupAction(Account a, int action)
        {
            const int Exit = 2, Matchmaking = 3, Cancel = 4, Start = 5;
            GroupState g;
            if (!m_groups.TryGetValue(a.Id, out g)) return;
            if (action == Exit)
            {
                g.Members.Remove(a.Id);
                g.Ready.Remove(a.Id);
                m_groups.Remove(a.Id);
                Event(a.Connection, 2, new Hashtable { { "state", 1 }, { "group", null } });
            }
            else if (action == Matchmaking) g.Ready.Add(a.Id);
            else if (action == Cancel) g.Ready.Remove(a.Id);
            else if (action == Start)
            {
                if (g.Members[0] != a.Id || !g.Members.All(g.Ready.Contains)) return;
            }
            // 2 tells the members to redraw the group, 3 that its match starts.
            foreach (var m in m_accounts.Where(x => g.Members.Contains(x.Id) && x.Connection != null))
                Event(m.Connection, 2, new Hashtable { { "state", action == Start ? 3 : 2 }, { "group", GroupTable(m) } });
        }

        Hashtable Bonuses(Account a)
        {
            var bonuses = new List<object>();
            for (int day = 0; day < 10 && m_gifts.Count > 0; day++)
                bonuses.Add(new Hashtable { { "gift_id", m_gifts[day % m_gifts.Count].Id }, { "count", 10 * (day + 1) } });
            SendTable(a, new Hashtable { { "bonuses", bonuses.ToArray() }, { "lastPickedGift", a.LastPickedGift }, { "pickupTime", a.PickupTime.Ticks } });
            return new Hashtable();
        }

        void SendTable(Account a, Hashtable t)
        {
            if (a.Connection != null) Event(a.Connection, 1, t);
        }

        int PickupDaily(Account a)
        {
            const int Success = 0, Cooldown = 1, Complete = 2;
            int count = Math.Min(10, m_gifts.Count > 0 ? 10 : 0);
            if (a.LastPickedGift >= count) return Complete;
            if (Clock() < a.PickupTime) { Bonuses(a); return Cooldown; }
            var gift = m_gifts[a.LastPickedGift % m_gifts.Count];
            int amount = 10 * (a.LastPickedGift + 1);
            if (gift.Type == "money") a.Money += amount; else a.Golds += amount;
            a.LastPickedGift++;
            a.PickupTime = Clock().Date.AddDays(1);
            Bonuses(a);
            return Success;
        }

        void TryMigrate(Account a, string device)
        {
            var other = m_accounts.FirstOrDefault(x => x != a && x.DeviceId == device && x.Login != null);
            if (other == null || a.Connection == null) return;
            a.MigrateAttempts++;
            SendState(a);
            Event(a.Connection, 3, new Hashtable { { "guid", other.Guid }, { "name", other.Name }, { "coins", other.Golds }, { "money", other.Money }, { "xp", other.Xp }, { "vehicles", other.Items.Count } });
        }

        Hashtable BuySlot(Account a)
        {
            bool ok = a.Money >= SlotPrice && a.Slots.Count < MaxSlots;
            if (ok) { a.Money -= SlotPrice; a.Slots.Add(-1); }
            return new Hashtable { { "m_bSuccess", ok } };
        }

        Hashtable ChangeSlot(Account a, int vehicleId, int slot)
        {
            bool ok = slot >= 1 && slot <= a.Slots.Count && a.Items.Any(i => i[1] == vehicleId) && !a.Slots.Contains(vehicleId);
            if (ok) a.Slots[slot - 1] = vehicleId;
            return new Hashtable { { "m_bSuccess", ok } };
        }


        Hashtable BuyVehicle(Account a, int vehicleId)
        {
            Vehicle v = null;
            if (vehicleId == -1)
            {
                // The draw: one of the vehicles the player does not own yet, at random.
                var free = m_vehicles.Values.Where(x => a.Items.All(i => i[1] != x.Id)).OrderBy(x => x.Level).ToList();
                if (free.Count > 0) v = free[m_random.Next(Math.Min(3, free.Count))];
            }
            else if (m_vehicles.TryGetValue(vehicleId, out v) && a.Items.Any(i => i[1] == vehicleId))
                v = null;
            bool ok = v != null;
            if (ok && vehicleId != -1)
            {
                bool coins = v.GoldPrice > v.MoneyPrice;
                ok = (coins ? a.Golds >= v.GoldPrice : a.Money >= v.MoneyPrice);
                if (ok) { if (coins) a.Golds -= v.GoldPrice; else a.Money -= v.MoneyPrice; }
            }
            if (ok) a.Items.Add(new[] { m_nextItem++, v.Id, 0, 0, 0, 0 });
            return new Hashtable { { "m_bSuccess", ok }, { "m_iVehicleId", ok ? v.Id : 0 } };
        }

        Hashtable BuyGolds(Account a, int count)
        {
            int price = count == 2500 ? 250 : count == 7500 ? 650 : count == 25000 ? 2000 : -1;
            bool ok = price > 0 && a.Money >= price;
            if (ok) { a.Money -= price; a.Golds += count; }
            return new Hashtable { { "m_bSuccess", ok } };
        }

        List<Step> Steps(int table) => m_steps.Where(s => s.Table == table).OrderBy(s => s.Level).ToList();

        int StartUpgrade(Account a, int type, int vehicleId, bool checkOnly)
        {
            if (checkOnly) return a.Upgrade != null ? 0 : 1;
            if (a.Upgrade != null) return 2;
            var item = a.Items.FirstOrDefault(i => i[1] == vehicleId);
            if (item == null || type < 0 || type > 3) return 5;
            var steps = Steps(m_vehicles[vehicleId].Table);
            int level = Math.Abs(item[2 + type]);
            if (level >= steps.Count) return 3;
            var step = steps[level];
            bool coins = step.Coins > step.Money;
            if (coins ? a.Golds < step.Coins : a.Money < step.Money) return 4;
            if (coins) a.Golds -= step.Coins; else a.Money -= step.Money;
            // A negative level marks the upgrade to that level as running.
            item[2 + type] = -(level + 1);
            a.Upgrade = new[] { type, vehicleId, item[0], level + 1 };
            a.UpgradeStart = Clock();
            return 0;
        }

        /// <summary>Under ten minutes left costs 1, else 2 per whole ten minutes.</summary>
        public static int AcceleratePrice(int seconds) => seconds < 600 ? 1 : seconds / 600 * 2;

        int EndUpgrade(Account a, bool pay)
        {
            if (a.Upgrade == null) return 1;
            var step = Steps(m_vehicles[a.Upgrade[1]].Table)[a.Upgrade[3] - 1];
            int left = step.Time - (int)(Clock() - a.UpgradeStart).TotalSeconds;
            if (left > 0)
            {
                if (!pay) return 2;
                int price = AcceleratePrice(left);
                if (a.Money < price) return 4;
                a.Money -= price;
            }
            var item = a.Items.First(i => i[0] == a.Upgrade[2]);
            item[2 + a.Upgrade[0]] = a.Upgrade[3];
            var info = new Hashtable { { "upgrade", (byte)a.Upgrade[0] }, { "vehicle_id", a.Upgrade[1] } };
            a.Upgrade = null;
            SendState(a);
            if (a.Connection != null) Event(a.Connection, 5, info);
            return 0;
        }

        DateTime m_weekEnd;

        Hashtable WeekEvent(Account a)
        {
            // The week ends on Monday: its places are paid, and each player is told once, when asked.
            if (m_weekEnd == default(DateTime)) m_weekEnd = NextMonday(Clock());
            if (Clock() >= m_weekEnd) { EndWeek(); m_weekEnd = NextMonday(Clock()); }
            var ranked = m_accounts.Where(x => x.WeekXp > 0).OrderByDescending(x => x.WeekXp).ToList();
            int pos = ranked.IndexOf(a) + 1;
            int reward = WeekReward(pos);
            var t = new Hashtable
            {
                { "selfPosition", pos }, { "selfXp", a.WeekXp }, { "selfReward", reward }, { "currXp", ranked.Sum(x => x.WeekXp) }, { "maxXp", 10000 },
                { "oldReward", a.OldReward }, { "oldPosition", a.OldPosition },
                { "top", ranked.Take(5).Select(x => (object)new Hashtable { { "xp", x.WeekXp }, { "name", x.Name } }).ToArray() }
            };
            a.OldReward = a.OldPosition = 0;
            return t;
        }

        /// <summary>Golds for the first three places, money below them.</summary>
        static int WeekReward(int pos) => pos == 1 ? 100 : pos == 2 ? 50 : pos == 3 ? 25 : -10;

        static DateTime NextMonday(DateTime d) => d.Date.AddDays(7 - ((int)d.DayOfWeek + 6) % 7);

        void EndWeek()
        {
            var ranked = m_accounts.Where(x => x.WeekXp > 0).OrderByDescending(x => x.WeekXp).ToList();
            for (int i = 0; i < ranked.Count; i++)
            {
                var x = ranked[i];
                x.OldPosition = i + 1;
                x.OldReward = WeekReward(i + 1);
                if (x.OldReward > 0) x.Golds += x.OldReward; else x.Money -= x.OldReward;
            }
            foreach (var x in m_accounts) x.WeekXp = 0;
        }
    }
}
