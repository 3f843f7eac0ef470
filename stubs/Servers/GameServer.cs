// Stand-in for the game server of a match. Each connection plays its own match: the player's tank
// on team 1, a computer tank on team 2 that the client steers, and the two teams' bases. Moves and
// looks change an item's position and heading; a shot hits the nearest enemy item near its line and
// lowers its hp by the shooter's damage; at 0 hp a tank explodes (a kill, the killer's kills and
// xp, the target's deaths) and comes back after the respawn delay or on a respawn request, with a
// respawn shield that takes no hits for a few seconds. Each shot is also a bullet item that flies
// to what it hits or to the end of its range. Vehicles' hp, damage, speed and reload come
// from the game's static data file. Every change is sent to the client as an event.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace Servers
{
    public class GameServer : PhotonServer
    {
        public const int ShieldInteractor = 1, Actual = 1, Exploded = 2;
        const float Range = 50f, BulletSpeed = 50f;

        public class Vehicle { public int Id, Damage, Hp, Speed, AttackSpeed; }

        public class Item
        {
            public int Id, Team, VehicleId, Hp, HpMax, Kills, Deaths, Xp, State = Actual, AltCount = 3, Shield;
            public string Kind, Name;
            public float[] Pos, Spawn, Dir;
            public float Rot;
            public bool Moving, Reloading;
            public DateTime RespawnAt, ShieldUntil, RemoveAt;
            /// <summary>When the main weapon [0] and the alternate one [1] can fire again.</summary>
            public DateTime[] ReadyAt = new DateTime[2];
        }

        public class Match { public Connection Connection; public List<Item> Items = new List<Item>(); public int NextId = 1, NextInstance = 1; }

        readonly Dictionary<int, Vehicle> m_vehicles = new Dictionary<int, Vehicle>();
        KeyValuePair<string, int> m_expected = new KeyValuePair<string, int>("Player", 2);
        readonly System.Threading.Timer m_timer;

        /// <summary>Now, as the server sees it: the host may run the game's clock faster than real time.</summary>
        public Func<DateTime> Clock = () => DateTime.UtcNow;
        /// <summary>The match of the latest connection.</summary>
        public Match Current;
        public int RespawnDelay = 5;
        public float ShieldTime = 5f;
        /// <summary>The computer tank's vehicle.</summary>
        public int NpcVehicle = 3;

        public GameServer(string staticDataPath)
        {
            using (var doc = JsonDocument.Parse(File.ReadAllText(staticDataPath)))
                foreach (var v in doc.RootElement.GetProperty("vehicle").EnumerateArray())
                    m_vehicles[v.GetProperty("id").GetInt32()] = new Vehicle
                    {
                        Id = v.GetProperty("id").GetInt32(), Damage = v.GetProperty("damage").GetInt32(), Hp = v.GetProperty("hardness").GetInt32(),
                        Speed = v.GetProperty("speed").GetInt32(), AttackSpeed = v.GetProperty("attackspeed").GetInt32()
                    };
            m_timer = new System.Threading.Timer(_ => { lock (m_lock) Tick(); }, null, 100, 100);
        }

        /// <summary>The reception server hands a player over: the next connections play as the last one handed over.</summary>
        public void Expect(string name, int vehicleId)
        {
            lock (m_lock) m_expected = new KeyValuePair<string, int>(name, vehicleId);
        }

        protected override void OnConnect(Connection c, string application)
        {
            var player = m_expected;
            var m = Current = new Match { Connection = c };
            c.State = m;
            Add(m, "my", player.Key, 1, player.Value, new float[] { 0, 0.25f, 0 }, 0);
            Add(m, "npc", "NPC.NAME.1", 2, NpcVehicle, new float[] { 0, 0.25f, 35 }, 180);
            Add(m, "base", "Base1", 1, 0, new float[] { 0, 0, -10 }, 0);
            Add(m, "base", "Base2", 2, 0, new float[] { 0, 0, 50 }, 180);
        }

        Item Add(Match m, string kind, string name, int team, int vehicleId, float[] pos, float rot, float[] dir = null)
        {
            var i = new Item { Id = m.NextId++, Kind = kind, Name = name, Team = team, Pos = pos, Spawn = pos, Rot = rot, Dir = dir };
            SetVehicle(i, vehicleId);
            m.Items.Add(i);
            var t = new Hashtable { { "id", i.Id }, { "kind", kind }, { "name", name }, { "ai", kind == "npc" }, { "pos", pos }, { "rot", rot }, { "props", Props(i) }, { "state", i.State } };
            if (kind == "my")
                Weapons(i, t);
            Event(m.Connection, 6, t);
            return i;
        }

        void SetVehicle(Item i, int vehicleId)
        {
            Vehicle v;
            i.VehicleId = vehicleId;
            i.HpMax = i.Hp = m_vehicles.TryGetValue(vehicleId, out v) ? v.Hp : 1000;
        }

        Hashtable Props(Item i)
        {
            var p = new Hashtable { { "team", i.Team }, { "hp", i.Hp }, { "hp.max", i.HpMax } };
            if (i.Dir != null)
            {
                p["dir"] = i.Dir;
                p["speed"] = BulletSpeed;
            }
            Vehicle v;
            if (m_vehicles.TryGetValue(i.VehicleId, out v))
            {
                p["vehicleId"] = v.Id;
                p["move_speed"] = v.Speed / 10;
                p["damage_mult"] = 100;
                p["kills"] = i.Kills;
                p["deaths"] = i.Deaths;
                p["xp"] = i.Xp;
            }
            return p;
        }

        void Weapons(Item i, Hashtable t)
        {
            t["weapon"] = new Hashtable { { "id", 1 }, { "max", 0 }, { "count", 0 }, { "cooldown", Cooldown(i, 0) } };
            t["alt"] = new Hashtable { { "id", 2 }, { "max", 3 }, { "count", i.AltCount }, { "cooldown", Cooldown(i, 1) } };
        }

        /// <summary>How far a weapon has reloaded since its last shot: 0 right after it, 1 once it can fire again.</summary>
        float Cooldown(Item i, int weapon)
        {
            Vehicle v;
            if (!m_vehicles.TryGetValue(i.VehicleId, out v)) return 1f;
            double left = (i.ReadyAt[weapon] - Clock()).TotalSeconds;
            return (float)Math.Max(0, Math.Min(1, 1 - left * v.AttackSpeed / 3.0));
        }

        void Send(Match m, int code, Item i, Hashtable t)
        {
            t["id"] = i.Id;
            Event(m.Connection, (byte)code, t);
        }

        void SendProps(Match m, Item i, params string[] names)
        {
            var all = Props(i);
            var props = new Hashtable();
            foreach (var n in names) props[n] = all[n];
            var t = new Hashtable { { "props", props } };
            if (i.Kind == "my")
                Weapons(i, t);
            Send(m, 8, i, t);
        }

        protected override void OnOperation(Connection c, byte code, Dictionary<byte, object> args)
        {
            var m = (Match)c.State;
            object Arg(int n) => args.TryGetValue((byte)n, out var v) ? v : null;
            var item = code >= 22 ? m.Items.FirstOrDefault(x => x.Id == (int)Arg(0)) : m.Items.First(x => x.Kind == "my");
            bool ok = item != null;
            switch (code)
            {
                case 20:
                    // A vehicle can be changed while the tank waits to respawn.
                    ok = item.State == Exploded && m_vehicles.ContainsKey((int)Arg(0));
                    if (ok) SetVehicle(item, (int)Arg(0));
                    break;
                case 21:
                    ok = item.State == Exploded;
                    if (ok) Respawn(m, item);
                    break;
                case 22:
                    if (ok) { item.Pos = (float[])Arg(1); item.Moving = (bool)Arg(3); }
                    break;
                case 23:
                    if (ok) { var p = (float[])Arg(1); item.Rot = (float)(Math.Atan2(p[0] - item.Pos[0], p[2] - item.Pos[2]) * 180 / Math.PI); }
                    break;
                case 24:
                case 25:
                    ok = ok && Fire(m, item, (float[])Arg(1), (float[])Arg(2), code == 25);
                    break;
            }
            Respond(c, code, new Hashtable { { "m_bSuccess", ok } });
        }

        /// <summary>A shot from the muzzle along the direction: the nearest enemy within reach of the line takes the damage.</summary>
        bool Fire(Match m, Item shooter, float[] from, float[] dir, bool alt)
        {
            Vehicle v;
            var now = Clock();
            int weapon = alt ? 1 : 0;
            if (shooter.State != Actual || !m_vehicles.TryGetValue(shooter.VehicleId, out v) || now < shooter.ReadyAt[weapon] || (alt && shooter.AltCount <= 0))
                return false;
            shooter.ReadyAt[weapon] = now.AddSeconds(3.0 / v.AttackSpeed);
            if (alt)
                shooter.AltCount--;
            if (shooter.Kind == "my")
            {
                shooter.Reloading = true;
                SendProps(m, shooter);
            }
            double len = Math.Sqrt(dir[0] * dir[0] + dir[2] * dir[2]);
            if (len < 1e-6) return true;
            Item target = null;
            double best = Range;
            foreach (var i in m.Items.Where(x => x.Team != shooter.Team && x.State == Actual && x.Dir == null))
            {
                double dx = i.Pos[0] - from[0], dz = i.Pos[2] - from[2];
                double along = (dx * dir[0] + dz * dir[2]) / len, across = Math.Abs(dx * dir[2] - dz * dir[0]) / len;
                if (along > 0 && along < best && across < (i.Kind == "base" ? 4 : 2))
                {
                    best = along;
                    target = i;
                }
            }
            // The bullet flies to the target it hits or to the end of its range; a respawn shield stops it unharmed.
            var bullet = Add(m, "bullet", "Bullet", shooter.Team, 0, from, 0, new[] { (float)(dir[0] / len), 0f, (float)(dir[2] / len) });
            bullet.RemoveAt = now.AddSeconds(best / BulletSpeed);
            if (target != null && target.Shield == 0)
                Hit(m, shooter, target, alt ? 2 * v.Damage : v.Damage);
            return true;
        }

        void Hit(Match m, Item shooter, Item target, int damage)
        {
            target.Hp = Math.Max(0, target.Hp - damage);
            SendProps(m, target, "hp");
            if (target.Hp > 0) return;
            target.State = Exploded;
            target.RespawnAt = Clock().AddSeconds(RespawnDelay);
            Send(m, 9, target, new Hashtable { { "state", Exploded }, { "respawn", RespawnDelay } });
            if (target.Kind == "base") return;
            target.Deaths++;
            shooter.Kills++;
            shooter.Xp += 100;
            SendProps(m, target, "deaths");
            SendProps(m, shooter, "kills", "xp");
            Event(m.Connection, 12, new Hashtable { { "killer", shooter.Name }, { "target", target.Name } });
        }

        void Respawn(Match m, Item i)
        {
            i.Hp = i.HpMax;
            i.State = Actual;
            i.Pos = i.Spawn;
            i.AltCount = 3;
            SendProps(m, i, "vehicleId", "move_speed", "hp.max", "hp");
            Send(m, 9, i, new Hashtable { { "state", Actual }, { "pos", i.Pos } });
            i.Shield = m.NextInstance++;
            i.ShieldUntil = Clock().AddSeconds(ShieldTime);
            Send(m, 11, i, new Hashtable { { "added", true }, { "interactor", ShieldInteractor }, { "instance", i.Shield } });
        }

        /// <summary>Ten times a second: tanks whose delay has passed respawn, respawn shields run out and reloads go on.</summary>
        void Tick()
        {
            var now = Clock();
            foreach (var c in Connections.Where(x => x.State is Match))
            {
                var m = (Match)c.State;
                foreach (var i in m.Items.Where(x => x.Dir != null && now >= x.RemoveAt).ToList())
                {
                    m.Items.Remove(i);
                    Send(m, 7, i, new Hashtable());
                }
                foreach (var i in m.Items.Where(x => x.Kind != "base" && x.Dir == null))
                {
                    if (i.State == Exploded && now >= i.RespawnAt)
                        Respawn(m, i);
                    if (i.Reloading)
                    {
                        i.Reloading = i.ReadyAt.Any(r => now < r);
                        SendProps(m, i);
                    }
                    if (i.Shield != 0 && now >= i.ShieldUntil)
                    {
                        Send(m, 11, i, new Hashtable { { "added", false }, { "instance", i.Shield } });
                        i.Shield = 0;
                    }
                }
            }
        }

        public override void Dispose()
        {
            m_timer.Dispose();
            base.Dispose();
        }
    }
}
