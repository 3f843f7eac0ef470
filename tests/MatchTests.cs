using System.Linq;
using Example;
using LevelObjects;
using Npc;
using Servers;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class MatchTests
    {
        static GameServer.Item Server(string kind) => Program.Game.Current.Items.First(i => i.Kind == kind);
        static Player Player => Object.FindObjectOfType<Player>();

        static void Enter(string login = "tanker", string password = "secret")
        {
            Play.Start();
            Play.Do("click ShowLogin", "type login " + login, "type password " + password, "click Login", "until MainHangar", "click Battle", "until Level1");
            Assert.True(Play.Until(() => Play.Shows("Tank" + Server("my").VehicleId) && Play.Shows("ObjectLable")), Play.Screen());
        }

        static void Die()
        {
            Assert.True(Play.Until(() => Play.Shows("RespTimeDlg")) || Play.Until(() => Play.Shows("RespTimeDlg")), Play.Screen());
        }

        [Fact]
        public void LobbyRequestsAGameConnectsAndLoadsTheLevel()
        {
            Enter();
            Assert.True(Core.Game.Instance.NetGame.IsConnected);
            Assert.Equal("Tanker", Server("my").Name);
            Assert.Equal(2, Server("my").VehicleId);
        }

        [Fact]
        public void TankMovesFiresDiesAndRespawnsWithAShield()
        {
            Enter();
            Play.Do("touch MoveStick 0 1", "wait 0.5", "touch MoveStick 0 0", "touch AttackStick 0 1 1", "wait 0.3", "touch AttackStick 0 0", "click AltFire");
            Assert.True(Player.transform.position.z > 3 && Server("my").Pos[2] > 3, Player.transform.position.ToString());
            Assert.True(Server("npc").Hp < 350 - 40, Server("npc").Hp.ToString());
            Assert.Equal(2, Server("my").AltCount);
            Die();
            Assert.False(Play.Shows("Tank2"), string.Join("\n", Debug.Lines.Where(l => l.Contains("Exception"))));
            Play.Do("click Respawn");
            Assert.True(Play.Until(() => Play.Shows("Tank2") && Play.Shows("Interactor1")), Play.Screen());
            Assert.Equal(300, Server("my").Hp);
        }
    }
}
