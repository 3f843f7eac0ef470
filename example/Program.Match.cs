// The game server of a match, started with the other servers: the reception server sends the
// players it matches to "match.local", which the host map points at the game server on this machine.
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
            HostMap.Map["match.local:5055"] = Game.Address;
            Reception.GameServerAddress = "match.local:5055";
            Reception.OnGameRequest = Game.Expect;
        }
    }
}
