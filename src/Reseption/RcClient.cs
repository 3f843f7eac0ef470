/*
 * Holds the client connection to the reseption server. A single lazily created instance owns the
 * game settings, the Rc object and a UDP Photon peer. It relays connect and disconnect
 * notifications to one OnChangeConnectState delegate. OnUpdate is the only place this class calls
 * Rc.Update, and any disconnect sends the player to the Start scene.
 */
using System;
using Core;
using ExitGames.Client.Photon;
using MMO.Client.Unity;
using MMO.Client.Unity.Reseption;
using UnityEngine;

namespace Reseption
{
    public class RcClient : IRcListener
    {
        private readonly GameSettings m_settings = new GameSettings();

        private Rc m_rc;
        private Peer m_peer;

        public Action<ERcConnectState> OnChangeConnectState;

        private static RcClient s_rc;

        /// <summary>
        /// The first access builds the instance and runs Init, so the settings, Rc and peer exist
        /// before any other member is used.
        /// </summary>
        public static RcClient Instance
        {
            get
            {
                if (s_rc == null)
                {
                    s_rc = new RcClient();
                    s_rc.Init();
                }

                return s_rc;
            }
        }

        public ERcConnectState ConnectState { get { return m_rc.ConnectState; } }
        public Rc Rc { get { return m_rc; } }
        public GameSettings Settings { get { return m_settings; } }

        /// <summary>
        /// The server address is read from PlayerPrefs under GameSettings.PlayerPrefs_Region, with
        /// a built-in default when nothing is stored. Rc receives this object, as an IRcListener,
        /// together with the settings.
        /// </summary>
        public void Init()
        {
            m_settings.ServerAddress = PlayerPrefs.GetString(GameSettings.PlayerPrefs_Region, "game.example:5040");
            m_rc = new Rc(this, m_settings);
            m_peer = new Peer(m_rc, ConnectionProtocol.Udp, true);
        }

        public void OnUpdate()
        {
            m_rc.Update();
        }

        public bool Connect()
        {
            Debug.Log(String.Format("Start connecting to <{0}>", m_settings.ServerAddress));
            bool bRes = m_rc.Init(m_peer);
            // The delegate is raised as soon as Rc.Init returns, with whatever state Rc reports at
            // that moment.
            if (OnChangeConnectState != null)
                OnChangeConnectState(ConnectState);
            return bRes;
        }

        public void OnConnect()
        {
            Debug.Log("Connected to reseption.");
            if (OnChangeConnectState != null)
                OnChangeConnectState(ConnectState);
        }

        public void Disconnect()
        {
            m_peer.Disconnect();
        }

        public void OnDisconnect(StatusCode returnCode)
        {
            Debug.Log("Disconnect from reseption. Code:" + returnCode.ToString());
            if (OnChangeConnectState != null)
                OnChangeConnectState(ConnectState);
            // After listeners are notified, any disconnect loads the Start scene.
            Application.LoadLevel("Start");
        }

        public void OnLogining(int iAccountId, string strToken)
        {

        }
    }
}
