/*
 * The client of the game server: connects for one match, keeps the match's items by id and
 * applies what the server reports about them (added, removed, property, state, teleport,
 * interactor, kill). The local player's own tank is the Avatar.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Core;
using ExitGames.Client.Photon;
using MMO.Client.Unity.Items;
using MMO.Common;
using MMO.Common.Operations;
using UnityEngine;

namespace MMO.Client.Unity
{
    /// <summary>
    /// Runs one match connection and turns server events into changes on the client's items.
    /// Connect opens a UDP peer, and the base class stores it, so Send and Update work through it
    /// from then on. OnEvent reads the event table at key 0 and finds the item by "id" before
    /// dispatching on the event code. Add builds the item that matches "kind", registers it, fills
    /// its properties, reads weapons for the Avatar and sets its state last. The result of each
    /// connection attempt and each kill notice are passed on to the Game.
    /// </summary>
    public class NetGame : OperationClient
    {
        readonly Game m_game;
        readonly GameSettings m_settings;
        /// <summary>
        /// Keyed by server item id; an ItemAdded with an existing id overwrites the old entry
        /// without destroying it.
        /// </summary>
        readonly Dictionary<int, Item> m_items = new Dictionary<int, Item>();

        public NetGame(Game game, GameSettings settings)
        {
            m_game = game;
            m_settings = settings;
        }

        public MyItem Avatar { get; private set; }
        public int RespawnDelay { get; private set; }
        public IEnumerable<Item> Items { get { return m_items.Values; } }

        public bool Connect()
        {
            m_peer = new Peer(this, ConnectionProtocol.Udp, true);
            return m_peer.Connect(m_settings.ServerAddress, m_settings.ApplicationName);
        }

        public void Disconnect()
        {
            if (m_peer != null)
                m_peer.Disconnect();
        }

        public override void OnStatusChanged(StatusCode statusCode)
        {
            // The base call runs first, and it drops all pending operations on any status other
            // than Connect. Only Connect counts as success for the Game.
            base.OnStatusChanged(statusCode);
            m_game.FireConnectingResult(statusCode == StatusCode.Connect);
        }

        public override void OnEvent(EventData eventData)
        {
            // The lookup runs before the switch for every code. Events without a table or an "id"
            // leave item null, and every case except ItemAdded and Kill then does nothing.
            var t = eventData[0] as Hashtable;
            Item item = null;
            if (t != null && t.ContainsKey("id"))
                m_items.TryGetValue((int)t["id"], out item);
            switch ((EEventCode)eventData.Code)
            {
                case EEventCode.ItemAdded:
                    Add(t);
                    break;
                case EEventCode.ItemRemoved:
                    if (item != null)
                    {
                        // The item leaves the dictionary before Destroy, so OnDestroy handlers no
                        // longer find it in Items.
                        m_items.Remove(item.Id);
                        item.Destroy();
                    }
                    break;
                case EEventCode.ItemProperty:
                    if (item != null)
                        foreach (DictionaryEntry kv in (Hashtable)t["props"])
                            item.ChangeProperty((string)kv.Key, kv.Value);
                    // The same event table can carry "weapon" and "alt" entries, and these are
                    // read only when the item is the local Avatar.
                    if (item == Avatar && item != null)
                        ReadWeapons(t);
                    break;
                case EEventCode.ItemState:
                    if (item != null)
                    {
                        // Position is assigned directly, with no Teleported event; ForeignPlayer's
                        // Update moves its view toward it.
                        if (t.ContainsKey("pos"))
                            item.Position = ToVector((float[])t["pos"]);
                        if (t.ContainsKey("respawn"))
                            RespawnDelay = (int)t["respawn"];
                        // The state change comes last, so StateChanged handlers already see the
                        // new position and RespawnDelay.
                        item.ChangeState((EItemStates)(int)t["state"]);
                    }
                    break;
                case EEventCode.ItemTeleported:
                    if (item != null)
                        item.Teleport(ToVector((float[])t["pos"]), (float)t["rot"]);
                    break;
                case EEventCode.ItemInteractor:
                    if (item != null)
                    {
                        if ((bool)t["added"])
                            item.FireAddInteractor((int)t["interactor"], (int)t["instance"]);
                        else
                            item.FireRemoveInteractor((int)t["instance"]);
                    }
                    break;
                case EEventCode.Kill:
                    // Both names pass through LocalizedName before the Game gets them.
                    m_game.FireKill(LocalizedName((string)t["killer"]), LocalizedName((string)t["target"]));
                    break;
            }
        }

        /// <summary>A name as the name plates show it: the match item of that name localizes it, a name with no item stays as it is.</summary>
        string LocalizedName(string name)
        {
            // Linear scan where the first item with a matching name wins.
            foreach (var i in m_items.Values)
                if (i.Name == name)
                    return m_game.LocalizeString(i.Name, i.IsAi);
            return name;
        }

        void Add(Hashtable t)
        {
            int id = (int)t["id"];
            string kind = (string)t["kind"];
            string name = (string)t["name"];
            bool ai = (bool)t["ai"];
            Item item;
            // "my" also sets Avatar, and MyItem always passes false for isAi whatever "ai" says.
            // Any kind other than "my", "npc" or "avatar" becomes a plain Item.
            if (kind == "my")
                item = Avatar = new MyItem(this, id, name);
            else if (kind == "npc" || kind == "avatar")
                item = new ForeignItem(this, id, name, ai);
            else
                item = new Item(this, id, name, ai);
            item.Position = ToVector((float[])t["pos"]);
            item.Rotation = (float)t["rot"];
            // Registered before properties and state are applied, so handlers of those events
            // already find the item in Items.
            m_items[id] = item;
            var props = new Dictionary<string, object>();
            foreach (DictionaryEntry kv in (Hashtable)t["props"])
                props[(string)kv.Key] = kv.Value;
            // Properties are copied into a typed dictionary and applied as one batch, so the item
            // raises a single SetProperty event.
            item.SetProperties(props);
            if (item == Avatar)
                ReadWeapons(t);
            // Setting the state last means StateChanged runs after position, properties and
            // weapons are in place.
            item.ChangeState((EItemStates)(int)t["state"]);
        }

        void ReadWeapons(Hashtable t)
        {
            var w = t["weapon"] as Hashtable;
            if (w != null)
                Fill(Avatar.CurrWeapon, w);
            var alt = t["alt"] as Hashtable;
            if (alt != null)
                Fill(Avatar.AltWeapon ?? (Avatar.AltWeapon = new Weapon()), alt);
        }

        /// <summary>
        /// Expects "id", "max", "count" and "cooldown" with exactly those boxed types; a missing
        /// key or another type makes the cast throw.
        /// </summary>
        static void Fill(Weapon weapon, Hashtable w)
        {
            weapon.Id = (int)w["id"];
            weapon.MaxBulletsCount = (int)w["max"];
            weapon.CurrBulletsCount = (int)w["count"];
            weapon.CooldownProgress = (float)w["cooldown"];
        }

        /// <summary>
        /// Uses the first three elements, so the array needs at least three.
        /// </summary>
        static Vector3 ToVector(float[] a)
        {
            return new Vector3(a[0], a[1], a[2]);
        }
    }
}
