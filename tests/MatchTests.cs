/*
 * End-to-end match tests that log in from the start screen, enter the first level and then drive
 * the tank with the same text commands a player would use. Each check reads both the client scene
 * and the server-side items that Server finds by kind. Enter restarts the scene each time, so one
 * test can call it several times for separate scenarios. Die only waits for the respawn dialog, so
 * callers use that dialog as the sign that their tank was destroyed.
 */
using System.Linq;
using Example;
using LevelObjects;
using Npc;
using Servers;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class MatchTests
    {
        /// <summary>
        /// Takes the first item of the given kind in the game server's current game. First throws
        /// when there is none, so a lookup made before the level has loaded fails the test at once.
        /// </summary>
        static GameServer.Item Server(string kind) => Program.Game.Current.Items.First(i => i.Kind == kind);
        /// <summary>
        /// Finds the first active Player component in the scene, which the movement checks read as
        /// the local tank.
        /// </summary>
        static Player Player => Object.FindObjectOfType<Player>();

        /// <summary>
        /// Logs in and goes through the hangar into Level1. The final wait passes only once an
        /// object named Tank plus the server's vehicle id and an object named ObjectLable both
        /// exist. For the default account, whose VehicleId is 2, that object is Tank2.
        /// </summary>
        static void Enter(string login = "tanker", string password = "secret")
        {
            Play.Start();
            Play.Do("click ShowLogin", "type login " + login, "type password " + password, "click Login", "until MainHangar", "click Battle", "until Level1");
            Assert.True(Play.Until(() => Play.Shows("Tank" + Server("my").VehicleId) && Play.Shows("ObjectLable")), Play.Screen());
        }

        static void Die()
        {
            // Nothing here destroys the tank. It only waits, within Play.Until's limit, for
            // RespTimeDlg to appear, and the screen dump becomes the failure message.
            Assert.True(Play.Until(() => Play.Shows("RespTimeDlg")), Play.Screen());
        }

        [Fact]
        public void LobbyRequestsAGameConnectsAndLoadsTheLevel()
        {
            Enter();
            // Entering the level must have opened the game-server connection, and the server item
            // must carry the account's display name and vehicle.
            Assert.True(Core.Game.Instance.NetGame.IsConnected);
            Assert.Equal("Tanker", Server("my").Name);
            Assert.Equal(2, Server("my").VehicleId);
        }

        [Fact]
        public void TankMovesFiresDiesAndRespawnsWithAShield()
        {
            Enter();
            // Drives forward for half a second, fires the main weapon for 0.3 seconds with the
            // attack stick, then releases both sticks and fires the alternate weapon once.
            Play.Do("touch MoveStick 0 1", "wait 0.5", "touch MoveStick 0 0", "touch AttackStick 0 1 1", "wait 0.3", "touch AttackStick 0 0", "click AltFire");
            // Index 2 of Pos is z, so the move must have reached the server as well as the client
            // transform.
            Assert.True(Player.transform.position.z > 3 && Server("my").Pos[2] > 3, Player.transform.position.ToString());
            Assert.True(Camera.main.transform.position.z > -12, "camera follows");
            // The npc must have lost more than 40 of its 350 hp, which means its hp is below 310.
            Assert.True(Server("npc").Hp < 350 - 40, Server("npc").Hp.ToString());
            Assert.Equal(2, Server("my").AltCount);
            Die();
            // While the respawn dialog is shown, the own tank object Tank2 is gone.
            Assert.False(Play.Shows("Tank2"));
            Play.Do("click Respawn");
            // Respawn brings back Tank2 together with an object named Interactor1, and the server
            // hp is back to 300.
            Assert.True(Play.Until(() => Play.Shows("Tank2") && Play.Shows("Interactor1")), Play.Screen());
            Assert.Equal(300, Server("my").Hp);
        }

        [Fact]
        public void RespawnDialogCountsDownSwitchesVehicleAndRespawns()
        {
            Enter("gunner", "gunner");
            Die();
            // Regex on the screen dump: a single-digit countdown from 1 to 5, followed by a money
            // text of 100.
            Assert.Matches("text \"[1-5]\"\\s+moneyText \"100\"", Play.Screen());
            // Clicking ChangeVehicle before Respawn makes the new tank Tank3, with server
            // VehicleId 3, and the dialog must have closed.
            Play.Do("click ChangeVehicle", "click Respawn");
            Assert.True(Play.Until(() => Play.Shows("Tank3") && !Play.Shows("RespTimeDlg")), Play.Screen());
            Assert.Equal(3, Server("my").VehicleId);
            Assert.Single(Player.GetComponents<BoxCollider>());
        }

        [Fact]
        public void ComputerTankGoesIdleLooksAndAttacks()
        {
            Enter();
            // First waits for the npc to move, then for it to stand still while the player's hp
            // drops below 300.
            Assert.True(Play.Until(() => Server("npc").Moving), "idle");
            Assert.True(Play.Until(() => Server("my").Hp < 300 && !Server("npc").Moving), Play.Screen());

            // On a hill it still sees the tank below and keeps hitting it until it is dead.
            Enter();
            var npc = Object.FindObjectOfType<ForeignPlayer>();
            // Places the npc item at height 5 and z 35, turned to 180 degrees, above the player.
            npc.Item.Teleport(new Vector3(0, 5, 35), 180);
            Assert.True(Play.Until(() => Server("npc").Moving), "idle");
            Assert.True(Play.Until(() => npc.CurrentState == NpcStates.Attack && !Server("npc").Moving), Play.Screen());
            bool idle = false;
            // idle latches true if any polled frame sees the Idle state. The wait ends when the
            // player's hp reaches 0, and Assert.False then requires that Idle never occurred.
            Assert.True(Play.Until(() => (idle |= npc.CurrentState == NpcStates.Idle) || Server("my").Hp == 0), Play.Screen());
            Assert.False(idle);

            // Of several tanks it aims at the nearest one it can see: the one on a hill, not a farther
            // one, nor the ally that hides a nearer one.
            Enter();
            // Adds four tanks: team 1 raised to y 3 at (10, 25), team 1 at (-10, 20), team 2 at
            // (3, 33) and team 1 at (6, 31). The npc must then turn to within one degree of 135.
            Tank(1, 10, 3, 25);
            Tank(1, -10, 0.25f, 20);
            Tank(2, 3, 0.25f, 33);
            Tank(1, 6, 0.25f, 31);
            Assert.True(Play.Until(() => System.Math.Abs(Server("npc").Rot - 135) < 1), Server("npc").Rot.ToString());

            // A tank that has turned and driven off the line to the base is still chosen when it looks again.
            Enter();
            npc = Object.FindObjectOfType<ForeignPlayer>();
            // Steers sideways for half a second so the tank leaves its line; the npc must go back
            // to Looking and then attack along the fresh bearing.
            Play.Do("touch MoveStick 1 0", "wait 0.5", "touch MoveStick 0 0");
            Assert.True(Play.Until(() => npc.CurrentState == NpcStates.Looking), Play.Screen());
            Assert.True(Play.Until(() => npc.CurrentState == NpcStates.Attack && System.Math.Abs(Server("npc").Rot - Bearing(Server("npc").Pos, Server("my").Pos)) < 1), Server("npc").Rot.ToString());
        }

        /// <summary>
        /// Heading in degrees as atan2 of the x difference over the z difference, so 0 is +z and 90
        /// is +x. For example, (0,0,0) to (1,0,1) gives 45, and to (-1,0,0) gives -90. The range is
        /// -180 to 180, and it is compared with Rot as is.
        /// </summary>
        static double Bearing(float[] from, float[] to) => System.Math.Atan2(to[0] - from[0], to[2] - from[2]) * 180 / System.Math.PI;

        /// <summary>
        /// Builds a foreign tank item on the current net game with id 100 plus the truncated x, so
        /// the four tanks above get ids 110, 90, 103 and 106. Its view is tagged Player, has a
        /// 2-unit box collider and is attached to the item.
        /// </summary>
        static void Tank(int team, float x, float y, float z)
        {
            var item = new MMO.Client.Unity.Items.ForeignItem(Core.Game.Instance.NetGame, 100 + (int)x, "Tank", false) { Position = new Vector3(x, y, z) };
            item.Property["team"] = team;
            var view = new GameObject("Tank").AddComponent<ForeignPlayer>();
            view.tag = "Player";
            view.gameObject.AddComponent<BoxCollider>().size = new Vector3(2, 2, 2);
            view.AttachTo(item);
        }

        [Fact]
        public void LeavingAStateClearsItsTargetButNotTheOneChosenSince()
        {
            var machine = new NpcStateMachine(null);
            machine.RegisterState((byte)NpcStates.Looking, new Chooser(machine));
            machine.RegisterState((byte)NpcStates.Attack, new NpcAttack(machine));
            machine.ChangeState((byte)NpcStates.Attack);
            machine.ChangeState((byte)NpcStates.Looking);
            // The target is set only after Attack has been left, so returning to Attack must not
            // clear it.
            machine.m_target = new GameObject("Target").transform;
            machine.ChangeState((byte)NpcStates.Attack);
            Assert.NotNull(machine.m_target);
        }

        /// <summary>
        /// State with an empty Update, registered as Looking so the test sets the target by hand.
        /// </summary>
        class Chooser : NpcState
        {
            public Chooser(NpcStateMachine m) : base(m) { }
            public override void Update() { }
        }

        [Fact]
        public void OwnBaseUnderFireSoundsTheAlarmAndTeamSignsFollowTheTeam()
        {
            Enter();
            Assert.True(Play.Shows("Team1Sign") && !Play.Shows("Team2Sign"));
            Die();
            var rules = Object.FindObjectOfType<Rules.DestroyBase>();
            // After the tank dies, the blue flag's hp bar must drop below full while the
            // base-attacked sound plays, and the server base must be below 1000 hp.
            Assert.True(Play.Until(() => rules.m_blueFlagHpView.fillAmount < 1 && rules.m_audioBaseAttaked.isPlaying), Play.Screen());
            Assert.True(Server("base").Hp < 1000);
        }

        [Fact]
        public void HudShowsHpPlatesWeaponsKillsScoresAndMinimap()
        {
            Enter();
            // Each weapon slot's cooldown image fills above 0 while the weapon reloads and returns
            // to exactly 0.
            var main = Program.Find<UI.LocalPlayerWeaponSlot>("MainWeapon").m_cooldown;
            // Touches the attack stick directly with a Vector4 rather than through a text command.
            Program.Find<Utils.Joystick.Joystick>("AttackStick").Touch(new Vector4(0, 1, 1, 0));
            Assert.True(Play.Until(() => main.fillAmount > 0), "main weapon reloads");
            Play.Do("touch AttackStick 0 0 0");
            Assert.True(Play.Until(() => main.fillAmount == 0), Play.Screen());
            var alt = Program.Find<UI.LocalPlayerWeaponSlot>("AltWeapon").m_cooldown;
            Program.Find<Button>("AltFire").Press();
            Assert.True(Play.Until(() => alt.fillAmount > 0), "alt weapon reloads");
            Assert.True(Play.Until(() => alt.fillAmount == 0), Play.Screen());
            Assert.Contains("bulletsCount \"2\"", Play.Screen());
            Assert.True(Object.FindObjectOfType<UI.ObjectLable>().m_hpProgress.fillAmount < 1);
            Assert.True(Play.Shows("PlayerMarker") && Play.Shows("EnemyMarker") && Play.Shows("BaseMarker"));
            Die();
            // The screen dump must show the progress bar at 0 after the death.
            Assert.Contains("progress [bar] 0\n", Play.Screen());
            Assert.Matches("killer \"Новичок\"\\s+target \"Tanker\"", Play.Screen());
            Play.Do("click Scores");
            Assert.Matches("myTeamList\\s+TeamRow\\s+name \"Tanker\"\\s+kills \"0\"\\s+death \"1\"", Play.Screen());
            // Shown again while the hide still fades: the board comes back fully.
            var scores = Object.FindObjectOfType<UI.TeamListDlg>();
            Play.Do("wait 0.5");
            // Hides the board and shows it again 0.2 seconds later, mid-fade. After one more
            // second it must be active with alpha exactly 1.
            scores.Show(false);
            Play.Do("wait 0.2");
            scores.Show(true);
            Play.Do("wait 1");
            Assert.True(scores.gameObject.activeSelf && scores.m_group.alpha == 1f, scores.m_group.alpha.ToString());
        }

        [Fact]
        public void ShieldStopsEnemyBulletsLightingAreaTintsAndRadarTurns()
        {
            Enter();
            var radar = Object.FindObjectOfType<Utils.ConstRotation>().transform;
            float yaw = radar.localRotation.eulerAngles.y;
            // Waits until the level lighting sets the ambient ground green to 0.5 and the radar
            // has turned away from its starting yaw.
            Assert.True(Play.Until(() => RenderSettings.ambientGroundColor.g == 0.5f && radar.localRotation.eulerAngles.y != yaw), RenderSettings.ambientGroundColor.ToString());
            Die();
            Play.Do("click Respawn");
            var game = Core.Game.Instance.NetGame;
            // After the respawn, some team-2 bullet still listed in the net game's items must have
            // been deactivated while the server hp stayed at 300.
            Assert.True(Play.Until(() => Resources.FindObjectsOfTypeAll<Bullet>().Any(b => !b.gameObject.activeSelf && b.Item != null && b.Item.Team == 2 && game.Items.Contains(b.Item))));
            Assert.Equal(300, Server("my").Hp);
        }
    }
}
