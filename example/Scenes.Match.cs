// The match scenes: "Lobby", the wait for a game, and the level the reception server names
// ("Level1"): the rules with the two bases and their hp bars, the player's tank, the joysticks,
// the HUD (hp bar, weapon slots, kill feed, scoreboard, minimap, respawn dialog), team signs,
// a lighting area and a turning radar. The level's Factory binds views (and bullets, from a pool)
// to the match's items as the game server reports them.
using System.Linq;
using LevelObjects;
using MMO.Client.Unity.Items;
using MMO.Client.Unity.World.Objects;
using Rules;
using UI;
using UI.MiniMap;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    public static partial class Scenes
    {
        /// <summary>
        /// Pairs each scene name with the builder that Host runs when that scene is loaded;
        /// "Level1" is the name the reception server gives the level.
        /// </summary>
        static partial void RegisterMatch()
        {
            Host.RegisterScene("Lobby", BuildLobby);
            Host.RegisterScene("Level1", BuildLevel);
        }

        static void BuildLobby()
        {
            var canvas = Common();
            // The lobby holds only the waiting text, which `show` prints while a game is being
            // found.
            var lobby = Wiring.Add<Lobby>(canvas, "Lobby", 1);
            Wiring.Label(lobby.transform, "FindGameText", "Looking for a game...");
        }

        static void BuildLevel()
        {
            var canvas = Common();
            Camera.main.gameObject.AddComponent<GameCamera>();
            // The rules object sits at the scene root; Base1 at z = -10 and Base2 at z = 50 put
            // the two bases 60 units apart along z.
            var rules = Wiring.Child(null, "Rules").AddComponent<DestroyBase>();
            rules.m_redFlag = Base("Base1", new Vector3(0, 0, -10));
            rules.m_blueFlag = Base("Base2", new Vector3(0, 0, 50));
            // The red flag's bar is the enemy's and the blue flag's bar is the player's own.
            // Program.Describe prints an Image as "[bar]" only while its fillAmount is under 1, so
            // these bars show up in `show` once they drop below full.
            rules.m_redFlagHpView = Wiring.Add<Image>(canvas, "EnemyBaseHp");
            rules.m_blueFlagHpView = Wiring.Add<Image>(canvas, "OwnBaseHp");
            rules.m_miniMap = Wiring.Child(canvas, "MiniMap").AddComponent<View>();
            // One marker prefab per ETileType name, such as "PlayerMarker" or "BaseMarker", each
            // with an Image to draw; the array follows Enum.GetNames order, which sorts by the
            // members' values.
            rules.m_miniMap.m_arPrefabs = System.Enum.GetNames(typeof(ETileType)).Select(n =>
            {
                var marker = Wiring.Prefab<RectTransform>(n + "Marker");
                marker.gameObject.AddComponent<Image>();
                return marker;
            }).ToArray();
            Wiring.Fill(rules.m_miniMap, 1);
            Wiring.Fill(rules, 1);
            // Gives the base-attack sound object a fixed name of its own.
            rules.m_audioBaseAttaked.name = "BaseAlarm";

            var player = Wiring.Child(null, "Player").AddComponent<Player>();
            player.tag = "Player";
            player.gameObject.AddComponent<Rigidbody>();
            player.gameObject.AddComponent<AudioSource>();
            player.m_explosionEffect = Wiring.Prefab<Transform>("Explosion");
            player.m_laserPrefab = Wiring.Prefab<Transform>("Laser");
            // Both pivots sit 20 units up and 15 units off the origin on opposite sides of z,
            // pitched 50 degrees; team 2's pivot is turned 180 degrees so that it looks the other
            // way along the field.
            player.m_cameraPivotTeam1 = Pivot("CameraPivot1", new Vector3(0, 20, -15), 0);
            player.m_cameraPivotTeam2 = Pivot("CameraPivot2", new Vector3(0, 20, 15), 180);
            // The player's marker follows it on the minimap; the bases' markers stay put.
            Marker(player.gameObject, ETileType.Player, true);

            // The `touch` command finds these joysticks by their object names, MoveStick and
            // AttackStick; m_name is a separate internal label.
            Wiring.Add<Utils.Joystick.Joystick>(canvas, "MoveStick").m_name = "move";
            Wiring.Add<Utils.Joystick.Joystick>(canvas, "AttackStick").m_name = "attack";
            Wiring.Add<LocalPlayerHpBar>(canvas, "HpBar", 1);
            Wiring.Add<LocalPlayerWeaponSlot>(canvas, "MainWeapon", 1).m_type = EWeaponType.MAIN;
            var alt = Wiring.Add<LocalPlayerWeaponSlot>(canvas, "AltWeapon", 1);
            alt.m_type = EWeaponType.ALT;
            // `click AltFire` fires the alternate weapon through the slot's OnActivate.
            Wiring.Button(alt.transform, "AltFire", alt.OnActivate);
            Wiring.Add<KillList>(canvas, "KillList", 0).m_cellPref = Wiring.Prefab<KillListElement>("Kill", 1);

            // The scoreboard starts inactive and is opened by the Scores button. Program.Print
            // skips inactive children and any subtree whose CanvasGroup alpha is 0, so `show`
            // lists the rows only while the scoreboard is shown.
            var scores = Wiring.Child(canvas, "TeamList").AddComponent<TeamListDlg>();
            scores.m_group = scores.gameObject.AddComponent<CanvasGroup>();
            scores.m_elementPref = Wiring.Prefab<InGameTeamListElement>("TeamRow", 1);
            Wiring.Fill(scores, 1);
            Wiring.Button(canvas, "Scores", () => scores.Show(true));
            Wiring.Button(scores.transform, "CloseScores", () => scores.Show(false));
            scores.gameObject.SetActive(false);

            // The respawn dialog starts hidden. Each vehicle slot copy has a ChangeVehicle button
            // and a "selected" label; Gunner's second slot appears here as a second copy.
            var resp = Wiring.Child(canvas, "RespTimeDlg").AddComponent<RespTimeDlg>();
            var slot = Wiring.Prefab<VehicleRespawnSlot>("VehicleSlot", 1);
            slot.m_slotButton.name = "ChangeVehicle";
            Wiring.Label(slot.m_selectedContent, "Selected", "selected");
            resp.m_slotPrefab = slot.gameObject;
            Wiring.Fill(resp, 1);
            // The respawn button is wired and named only after Wiring.Fill, the step that precedes
            // the first use of m_respawnButton.
            resp.m_respawnButton.onClick.AddListener(resp.OnRespawn);
            resp.m_respawnButton.name = "Respawn";
            resp.gameObject.SetActive(false);

            foreach (var team in new[] { 1, 2 })
            {
                // Each team gets a sign that is set to be visible to that team's own side
                // (m_bVisibleIfFriend).
                var sign = Wiring.Label(canvas, "Team" + team + "Sign", "allied base " + team).gameObject.AddComponent<TeamVisibleChange>();
                sign.m_iTeamId = team;
                sign.m_bVisibleIfFriend = true;
            }
            // An orange light area of radius 15 at z = 10, between the bases, with a change time
            // of 1.
            var area = Wiring.Child(null, "LightingArea").AddComponent<LightingArea>();
            area.transform.position = new Vector3(0, 0, 10);
            area.m_fRadius = 15;
            area.m_color = new Color(1, 0.5f, 0.2f);
            area.m_fChangeTime = 1;
            // The radar is a child of Base2 and turns at a constant yangle of 90.
            var radar = Wiring.Child(rules.m_blueFlag.transform, "Radar").AddComponent<Utils.ConstRotation>();
            radar.yangle = 90;
            Wiring.Child(null, "RadarCamera").AddComponent<Camera>().gameObject.AddComponent<RadarCamera>();

            // The factory gets the player, scoreboard, canvas and label prefab, so it can bind the
            // match items' views to them.
            var items = Wiring.Child(null, "Factory").AddComponent<Factory>();
            items.m_player = player;
            items.m_scores = scores;
            items.m_canvas = canvas;
            items.m_lablePrefab = Wiring.Prefab<ObjectLable>("ObjectLable", 1);
        }

        /// <summary>
        /// A base is a Destroyable with a 6 by 4 by 6 box collider child tagged "Base", plus a
        /// minimap marker that does not follow it.
        /// </summary>
        static Destroyable Base(string name, Vector3 position)
        {
            var b = Wiring.Child(null, name).AddComponent<Destroyable>();
            b.transform.position = position;
            var body = Wiring.Child(b.transform, "BaseBody").AddComponent<BoxCollider>();
            body.size = new Vector3(6, 4, 6);
            body.tag = "Base";
            Marker(b.gameObject, ETileType.Base, false);
            return b;
        }

        static Transform Pivot(string name, Vector3 offset, float yaw)
        {
            var t = Wiring.Child(null, name).transform;
            t.position = offset;
            // The pitch is fixed at 50 degrees; only the yaw varies between the two teams.
            t.rotation = Quaternion.Euler(50, yaw, 0);
            return t;
        }

        /// <summary>
        /// Every marker is white; `moves` sets whether its minimap position keeps updating.
        /// </summary>
        static void Marker(GameObject go, ETileType type, bool moves)
        {
            var e = go.AddComponent<SimpleElement>();
            e.m_eType = type;
            e.m_color = Color.white;
            e.m_updatePos = moves;
        }
    }
}
