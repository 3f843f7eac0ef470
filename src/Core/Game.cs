/*
 * The match as the client sees it: the connection to the game server, the rules of the loaded
 * level, a pending gift, and the events the HUD listens to. One instance lives for the program.
 */
using System;
using MMO.Client.Unity;
using UI;
using UnityEngine;

namespace Core
{
    public class Game
    {
        static Game s_instance;

        public static Game Instance
        {
            get { return s_instance ?? (s_instance = new Game()); }
        }

        public Rules.GameRules Rules { get; set; }
        public NetGame NetGame { get; private set; }
        /// <summary>The gold total the server sent after a rewarded ad, until the gift dialog opens it.</summary>
        public int Gift { get; set; }

        public Action<bool> OnConnectingResult;
        public Action<string, string> GameRules_OnKill;
        public Action<int> OnChangeControlsMode;

        /// <summary>Connects to the game server that the settings name; OnConnectingResult tells the outcome.</summary>
        public void Init(GameSettings settings)
        {
            if (NetGame != null)
                NetGame.Disconnect();
            NetGame = new NetGame(this, settings);
            NetGame.Connect();
        }

        public void FireConnectingResult(bool bConnected)
        {
            if (OnConnectingResult != null)
                OnConnectingResult(bConnected);
        }

        public void FireKill(string killer, string target)
        {
            if (GameRules_OnKill != null)
                GameRules_OnKill(killer, target);
        }

        public void ChangeControlsMode(int iId)
        {
            PlayerPrefs.SetInt(GameSettings.PlayerPrefs_ControlId, iId);
            if (OnChangeControlsMode != null)
                OnChangeControlsMode(iId);
        }

        /// <summary>Shows the respawn dialog of the level with the server's respawn delay.</summary>
        public void OnDeathLocalPlayer()
        {
            var dlg = Resources.FindObjectsOfTypeAll<RespTimeDlg>();
            if (dlg.Length > 0)
            {
                dlg[0].gameObject.SetActive(true);
                dlg[0].ShowTimer(NetGame != null ? NetGame.RespawnDelay : 5);
            }
        }

        /// <summary>Names of computer players are text keys; a player's own name stays as it is.</summary>
        public string LocalizeString(string name, bool isAi = false)
        {
            return isAi ? LocalizedText.GetText(name) : name;
        }

        /// <summary>The name of the last level whose experience threshold xp reaches.</summary>
        public string Xp2LevelName(int xp)
        {
            long number = 1;
            foreach (var levelup in StaticDb.Instance.levelup)
                if (xp >= levelup.Value.xp.Value)
                    number = levelup.Key;
            return StaticDb.Instance.levelup[number].name.Value;
        }
    }
}
