// The game server of a match, started with the other servers: the reception server sends the
// players it matches to "match.local", which the host map points at the game server on this machine.
// The game server keeps the game's clock, which the frame loop runs faster than real time.
// Gunner has a second vehicle in a second slot, to switch to in the respawn dialog.
using System;
using System.IO;
using Servers;
using UnityEngine;

namespace Example
{
    public partial class Program
    {
        public static GameServer Game;

        static partial void StartGameServer()
        {
            Game = new GameServer(Path.Combine(AppContext.BaseDirectory, "Data", "static.json"));
            Game.Clock = () => DateTime.MinValue.AddSeconds(Time.time);
            HostMap.Map["match.local:5055"] = Game.Address;
            Reception.GameServerAddress = "match.local:5055";
            Reception.OnGameRequest = Game.Expect;
            var gunner = Reception.AddAccount("gunner", "gunner", "Gunner");
            gunner.Items.Add(new[] { 1000, 3, 0, 0, 0, 0 });
            gunner.Slots.Add(3);
        }
    }
}
