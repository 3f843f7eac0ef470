/*
 * Runs the matchmaking wait screen. Start records the start time, subscribes to the join reply and
 * connection result, and sends a game request with the current hangar vehicle id. The join reply
 * stores the level name and starts the game connection to the given host. A successful connection
 * then loads that level, and Update shows the elapsed wait as mm:ss.
 */
using UnityEngine;
using Core;

using MMO.Client.Unity;

using UnityEngine.UI;
using Reseption;
using MMO.Client.Unity.Operations;
using System;
using MMO.Common;

namespace UI
{
    public class Lobby : MonoBehaviour
    {
        public Text m_findGameTimer;
        public static int SelectedVehicle { get; set; }
        /// <summary>
        /// Set by OnRequestJoinGame; Game_OnConnectingResult loads it, so the join reply has to
        /// arrive before the connection result.
        /// </summary>
        string m_strLevelName;

        System.DateTime m_startTime;
        void Start()
        {
            m_startTime = System.DateTime.Now;
            RcClient.Instance.Rc.OnRequestJoinGame += OnRequestJoinGame;
            Game.Instance.OnConnectingResult += Game_OnConnectingResult;
            GameRequest.SendRequest(RcClient.Instance.Rc, HangarController.CurrentVehicleId, null);
        }
        public void OnCancelRequest()
        {
        }

        void OnDestroy()
        {
            Game.Instance.OnConnectingResult -= Game_OnConnectingResult;
            RcClient.Instance.Rc.OnRequestJoinGame -= OnRequestJoinGame;
        }

        void Game_OnConnectingResult(bool bIsConnected)
        {
            Debug.Log("Game_OnConnectingResult LOAD_LEVEL:" + m_strLevelName);
            if (bIsConnected)
            {
                Application.LoadLevel(m_strLevelName);
            }
        }

        void OnRequestJoinGame(string host, string level)
        {
            Debug.Log("OnRequestJoinGame LEVEL:" + level);
            m_strLevelName = level;

            GameSettings setting = new GameSettings();
            setting.ServerAddress = host;
            setting.ApplicationName = "MMO";

            // Game.Init starts the connection whose result arrives in Game_OnConnectingResult.
            Game.Instance.Init(setting);
        }

        /// <summary>
        /// For example, 75 seconds gives Minutes 1 and Seconds 15, shown as "01:15".
        /// TimeSpan.Minutes is the 0–59 part, so 61 minutes also shows "01".
        /// </summary>
        void Update() {
            var timeSpan = System.DateTime.Now - m_startTime;

            if ( timeSpan.Minutes == 0 )
            {
                m_findGameTimer.text = "00";
            }
            else if ( timeSpan.Minutes < 10 )
            {
                m_findGameTimer.text = "0" + timeSpan.Minutes.ToString();
            }
            else
            {
                m_findGameTimer.text = timeSpan.Minutes.ToString();
            }

            if ( timeSpan.Seconds < 10 )
            {
                m_findGameTimer.text += ":0" + timeSpan.Seconds.ToString();
            }
            else
            {
                m_findGameTimer.text += ":" + timeSpan.Seconds.ToString();
            }
           
           
        }
    }
}
