/*
 * Parts of the account that Rc keeps: the group, the running upgrade and the upgrade tables, a
 * sale offer, a friend and the weekly experience event.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using MMO.Common.Operations;
using MMO.Common.Utils;
using StaticData;

namespace MMO.Client.Unity.Reseption
{
    public class Group
    {
        public class MemberInfo
        {
            public int accountId;
            public string name;
            public bool ready;
        }

        /// <summary>One entry per group slot; a free slot is null. Slot 0 is the group's master.</summary>
        public MemberInfo[] Members { get; private set; }

        public Group(object[] members)
        {
            Members = new MemberInfo[members.Length];
            for (int i = 0; i < members.Length; i++)
            {
                var m = members[i] as Hashtable;
                if (m != null)
                    Members[i] = new MemberInfo { accountId = (int)m["accountId"], name = (string)m["name"], ready = (bool)m["ready"] };
            }
        }
    }

    public class ActiveUpgrade
    {
        public EUpgradeType UpgradeType;
        public int VehicleId;
        public int ItemId;
        /// <summary>The level the upgrade reaches, so its step is Level - 1.</summary>
        public int Level;
        /// <summary>Time.time when the server reported the upgrade.</summary>
        public float ResponceTime;
        /// <summary>Seconds of the upgrade already gone when the server reported it.</summary>
        public int TimeDiff;
    }

    public class UpgradeManager
    {
        /// <summary>While set, the client takes an upgrade whose time has run out as finished.</summary>
        public bool ForceFinishUpgrade { get; set; }

        List<vehicle_upgrades> Steps(int table)
        {
            var steps = new List<vehicle_upgrades>();
            foreach (var u in StaticDb.Instance.vehicle_upgrades.Values)
                if (u.table_id.Value == table)
                    steps.Add(u);
            steps.Sort((a, b) => a.level.Value.CompareTo(b.level.Value));
            return steps;
        }

        public vehicle_upgrades GetUpgrade(int table, int level)
        {
            return Steps(table)[level];
        }

        public bool UpgradeIsMax(int table, int level)
        {
            return Math.Abs(level) >= Steps(table).Count;
        }

        /// <summary>The value as a share of the characteristic's full scale.</summary>
        public float CalcPercentageOfCharacteristic(EUpgradeType type, int value)
        {
            float scale;
            switch (type)
            {
                case EUpgradeType.Armor: scale = 2000f; break;
                case EUpgradeType.Gun: scale = 200f; break;
                default: scale = 100f; break;
            }
            return UnityEngine.Mathf.Clamp01(value / scale);
        }
    }

    public class SalesInfo
    {
        public int vehicleId;
        public string token;
    }

    public class FriendInfo
    {
        public int accountId;
        public string name;
    }

    public class WeekXpEvent
    {
        public int SelfPosition;
        public int SelfXp;
        /// <summary>Golds when positive, money when negative.</summary>
        public int SelfReward;
        public int CurrXpCount;
        public int MaxXpCount;
        public int OldReward;
        public int OldPosition;
        /// <summary>Experience to name, lowest first.</summary>
        public SortedList<int, string> TopPlayers = new SortedList<int, string>();

        public WeekXpEvent(Table t)
        {
            SelfPosition = (int)t["selfPosition"];
            SelfXp = (int)t["selfXp"];
            SelfReward = (int)t["selfReward"];
            CurrXpCount = (int)t["currXp"];
            MaxXpCount = (int)t["maxXp"];
            OldReward = (int)t["oldReward"];
            OldPosition = (int)t["oldPosition"];
            foreach (Hashtable row in (object[])t["top"])
                TopPlayers[(int)row["xp"]] = (string)row["name"];
        }
    }
}
