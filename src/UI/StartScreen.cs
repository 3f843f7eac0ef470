/*
 * Runs the start scene: it resolves the server address, checks the protocol version and a server
 * message, and logs the player in either with typed credentials or through the native game
 * service. Both login paths connect the RcClient if needed and send the Login request from the
 * CONNECTED branch of RcClient_OnChangeConnectState. On success the saved credentials are updated
 * and the MainHangar scene is loaded, at once if in-app billing is ready, otherwise when billing
 * initializes or three seconds pass. An error that forces a scene reload is carried across it in a
 * static field and shown by the next Start.
 */
using MMO.Client.Unity;
using MMO.Client.Unity.Operations;
using MMO.Client.Unity.Reseption;
using MMO.Common;
using MMO.Common.Operations;
using MMO.Common.Utils;
using System.Collections;
using GoogleAnalytics;
using UnityEngine;
using UnityEngine.CrashLog;
using UnityEngine.SocialPlatforms;
using UnityEngine.UI;
using Core;
using Reseption;

namespace UI
{
    public class StartScreen : MonoBehaviour
    {
        /// <summary>
        /// Stored in PlayerPrefs so it survives restarts and scene reloads; any positive stored
        /// value counts as true. AutoLoginCor consumes it once.
        /// </summary>
        public static bool AutoLogin
        {
            get { return PlayerPrefs.GetInt("AUTO_LOGIN", 0) > 0; }
            set { PlayerPrefs.SetInt("AUTO_LOGIN", value ? 1 : 0); }
        }

        public InputField m_login;
        public InputField m_password;
        public Transform m_startState;
        public Transform m_connectingState;
        public Transform m_loginFauled;
        public Transform m_optionsDlgPref;
        public Transform m_input;
        public Transform m_errorGc;
        public Transform m_errorPg;
        public Transform m_login2Pg;
        public Transform m_login2Gc;
        public Transform m_login2Reseption;
        public Transform m_invalidLogin;
        public Transform m_enterForm;
        public Transform m_message;
        public Text m_messageText;
        public Toggle m_savePassword;
        public Transform m_connectFauledDlg;
        public Transform m_internetConnectionError;
        /// <summary>
        /// The login source the next Login request reports; it also decides whether credentials are
        /// saved and whether an invalid-login reply reopens the input form.
        /// </summary>
        private MMO.Common.Operations.Login.ELoginFrom m_eLoginFrom;
        /// <summary>
        /// Set when login succeeded before billing was ready, so OnBilingInited knows to leave the
        /// scene.
        /// </summary>
        private bool m_bWaitBiling;
        private Utils.InAppBilling m_inapp;
        /// <summary>
        /// Login and hashed password sent with the Login request once the connection is up.
        /// </summary>
        private string m_strLogin;
        private string m_strPassword;
        /// <summary>
        /// Static so it outlives the scene reload started after a disconnect; Start shows the
        /// matching error once and resets it.
        /// </summary>
        private static EError s_error = EError.NO_ERROR;
        /// <summary>
        /// False while DeterminateIp runs; native login presses are ignored until it finishes,
        /// whether or not the lookup worked.
        /// </summary>
        private bool m_determinateIp = false;

        public void OnPressLoginFromNative()
        {
            if (!m_determinateIp)
                return;

            StartCoroutine(OnUMConnect());
        }

        public void OnCloseInternetError()
        {
            m_internetConnectionError.gameObject.SetActive(false);
        }

        /// <summary>
        /// Each yield waits one frame; with no network reachability it shows the connection error
        /// and stops before touching the login state.
        /// </summary>
        private IEnumerator OnUMConnect()
        {
            yield return null;
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                m_internetConnectionError.gameObject.SetActive(true);
                yield break;
            }
            yield return null;
            SetConnectingState(true);
            ConnectToServerFromNative();
        }

        public void OnPressShowLoginFromPassword()
        {
            m_input.gameObject.SetActive(true);
            m_enterForm.gameObject.SetActive(false);
        }

        public void OnPressCloseLoginFromPassword()
        {
            m_input.gameObject.SetActive(false);
            m_enterForm.gameObject.SetActive(true);
        }

        public void OnPressOpenRegistration()
        {
            m_input.gameObject.SetActive(false);
            m_enterForm.gameObject.SetActive(false);
        }

        public void OnPressCloseRegistration()
        {
            m_input.gameObject.SetActive(true);
            m_enterForm.gameObject.SetActive(false);
        }

        public void OnPressCloseMessage()
        {
            m_message.gameObject.SetActive(false);
        }

        public void OnOpenFB()
        {
            Application.OpenURL("https://www.facebook.com/examplegame/");
        }

        public void OnOpenVK()
        {
            Application.OpenURL("https://vk.com/examplegame");
        }

        public void OnOpenTW()
        {
            Application.OpenURL("https://twitter.com/ExampleGame");
        }

        public void OnOpenInstagram()
        {
            Application.OpenURL("https://www.instagram.com/examplegame/");
        }

        public void OnOpenEveryPlay()
        {
            if (Everyplay.IsSupported())
            {
                Everyplay.Show();
            }
            else
            {
                Application.OpenURL("https://everyplay.com/example-game/home");
            }
        }

        /// <summary>
        /// All login panels and the input form are hidden first, so at most one panel shows;
        /// SUCCESS leaves them all hidden.
        /// </summary>
        private void ChangeState(ELoginState state)
        {
            m_login2Gc.gameObject.SetActive(false);
            m_login2Pg.gameObject.SetActive(false);
            m_login2Reseption.gameObject.SetActive(false);
            m_input.gameObject.SetActive(false);

            switch (state)
            {
                case ELoginState.TO_GC:
                    m_login2Gc.gameObject.SetActive(true);
                    break;

                case ELoginState.TO_GP:
                    m_login2Pg.gameObject.SetActive(true);
                    break;

                case ELoginState.TO_RC:
                    m_login2Reseption.gameObject.SetActive(true);
                    break;

                case ELoginState.SUCCESS:
                    break;
            }

            return;
        }

        public void OnPressRefrash()
        {
            Application.LoadLevel(Application.loadedLevelName);
        }

        public void OnPressUpdate()
        {
            Application.OpenURL("https://play.google.com/store/apps/details?id=com.example.game");
        }

        /// <summary>
        /// The scene is reloaded only if the game service is not connected; in both cases the
        /// RcClient connection is dropped.
        /// </summary>
        public void OnPressCancelLogin()
        {
            if (UM_GameServiceManager.Instance.ConnectionSate != UM_ConnectionState.CONNECTED)
            {
                Application.LoadLevel(Application.loadedLevelName);
            }
            RcClient.Instance.Disconnect();
        }

        public void ShowOptionsDlg()
        {
            Transform t = Instantiate<Transform>(m_optionsDlgPref);
            t.SetParent(transform, false);
        }

        /// <summary>
        /// Error panels are cleared only when entering the connecting state; leaving it keeps any
        /// error visible.
        /// </summary>
        private void SetConnectingState(bool bConnecting)
        {
            if (bConnecting)
            {
                m_errorGc.gameObject.SetActive(false);
                m_errorPg.gameObject.SetActive(false);
            }

            m_startState.gameObject.SetActive(!bConnecting);
            m_connectingState.gameObject.SetActive(bConnecting);
        }

        /// <summary>
        /// Runs as a coroutine: the address lookup is awaited before billing, saved credentials and
        /// event subscriptions are set up, so native login stays blocked until then.
        /// </summary>
        IEnumerator Start()
        {
            RcClient.Instance.Settings.onServerAddressChanged += OnServerAddressChanged;
            m_savePassword.isOn = PlayerPrefs.GetInt("savepassw", 0) == 1;
            Application.targetFrameRate = 25;

            CrashReporting.Init("YOUR_CRASH_REPORTING_PROJECT_ID", Application.version, SystemInfo.deviceUniqueIdentifier.ToString());
            m_determinateIp = false;
            yield return StartCoroutine(DeterminateIp());

            m_inapp = Utils.InAppBilling.Instance;
            if (!m_inapp.Inited)
            {
                m_inapp.Init();
                m_inapp.OnInitComplite += OnBilingInited;
            }

            // At most one error panel is shown, and s_error is reset so a later plain reload shows
            // none.
            if (s_error == EError.GC_DISCONNECT)
                m_errorGc.gameObject.SetActive(true);
            else if (s_error == EError.PG_DISCONNECT)
                m_errorPg.gameObject.SetActive(true);
            s_error = EError.NO_ERROR;

            m_login.text = PlayerPrefs.GetString("login_v2", string.Empty);
            // The saved password is restored only when the save toggle was on at the last
            // successful login.
            if (m_savePassword.isOn)
            {
                m_password.text = PlayerPrefs.GetString("password_v2", string.Empty);
            }

            // These panels are hidden before CheckVersion starts, so a failure it reports stays
            // visible.
            m_loginFauled.gameObject.SetActive(false);
            m_connectFauledDlg.gameObject.SetActive(false);
            // Every handler added here is removed in OnDestroy, since the client and the game
            // service outlive this scene object.
            RcClient.Instance.OnChangeConnectState += RcClient_OnChangeConnectState;
            m_invalidLogin.gameObject.SetActive(false);

            UM_GameServiceManager.OnPlayerConnected += UM_OnPlayerConnected;
            UM_GameServiceManager.OnPlayerDisconnected += UM_OnPlayerDisconnected;

            StartCoroutine(CheckVersion());
            StartCoroutine(CheckMessage());

            GameSettings.ApplySound();
            GameSettings.ApplyRenderQuality();

            UM_AdManager.Init();
            UM_AdManager.LoadInterstitialAd();

            StartCoroutine(AutoLoginCor());
        }

        /// <summary>
        /// A new address invalidates the resolved one, and native login is blocked again until the
        /// lookup finishes.
        /// </summary>
        private void OnServerAddressChanged()
        {
            m_determinateIp = false;
            StartCoroutine(DeterminateIp());
        }

        private IEnumerator AutoLoginCor()
        {
            // Cleared before logging in, so a flag set once triggers a single automatic login.
            if (!AutoLogin)
                yield break;

            AutoLogin = false;
            yield return new WaitForSeconds(0.03f); //bug: press inner ui element on next frame
            OnPressLoginFromNative();
        }

        private IEnumerator CheckVersion()
        {
            // The reply text must equal PROTOCOL_ID exactly; a request error shows the
            // connection-failed dialog and a mismatch shows m_loginFauled.
            WWW www = new WWW("http://backend.example/rest/10/versionex.php?v=" + MMO.Common.Operations.Login.PROTOCOL_ID);
            while (!www.isDone)
            {
                yield return www;
            }
            if (www.error != null)
            {
                GoogleAnalytics.Client.SendEventHit("Error", "WWW", www.error, -1, false);
                m_connectFauledDlg.gameObject.SetActive(true);
            }
            else if (MMO.Common.Operations.Login.PROTOCOL_ID != www.text)
            {
                GoogleAnalytics.Client.SendEventHit("Error", "PROTOCOL", MMO.Common.Operations.Login.PROTOCOL_ID, -1, false);
                m_loginFauled.gameObject.SetActive(true);
            }

            www.Dispose();
        }

        private IEnumerator DeterminateIp()
        {
            // Only a stored region value of 2, which is also the default when nothing is stored,
            // asks the router for an address; any other value keeps the current address and
            // unblocks login at once.
            bool isRu = PlayerPrefs.GetInt("OptionsDlg" + GameSettings.PlayerPrefs_Region, 2) == 2;
            if (!isRu)
            {
                m_determinateIp = true;
                yield break;
            }

            WWW www = new WWW("http://backend.example/rest/10/router.php?v=" + MMO.Common.Operations.Login.PROTOCOL_ID);
            while (!www.isDone)
                yield return www;

            if (www.error == null)
            {
                Debug.Log("Resolved ip: " + www.text);
                string serverAddress = www.text;
                // The port is appended only if the returned text lacks it, so a reply that already
                // contains ":5040" is used as is.
                string serverPort = ":5040";
                if (!serverAddress.Contains(serverPort)) serverAddress += serverPort;
                RcClient.Instance.Settings.ServerAddress = serverAddress;
                // The resolved address is stored under the GameSettings.PlayerPrefs_Region key
                // itself, not the "OptionsDlg"-prefixed key read above.
                PlayerPrefs.SetString(GameSettings.PlayerPrefs_Region, serverAddress);
                PlayerPrefs.Save();
            }

            // Reached on error too, so a failed lookup keeps the previous address but still
            // unblocks login.
            m_determinateIp = true;
            www.Dispose();
        }

        private IEnumerator CheckMessage()
        {
            WWW www = new WWW("http://backend.example/rest/10/message");
            while (!www.isDone)
            {
                yield return www;
            }
            // A reply of zero or one characters shows nothing; anything longer is displayed as the
            // message text.
            if (www.text.Length > 1)
            {
                m_message.gameObject.SetActive(true);
                m_messageText.text = www.text;
            }

            www.Dispose();
        }

        private void UM_OnPlayerConnected()
        {
            Debug.Log("UM-Player Connected");
            ConnectToServerFromNative();
        }

        /// <summary>
        /// If the client is already connected the handler is called directly so the Login request
        /// goes out at once; otherwise it is sent when the client raises CONNECTED.
        /// </summary>
        private void ConnectToServerFromNative()
        {
            ChangeState(ELoginState.TO_RC);

            if (RcClient.Instance.ConnectState != ERcConnectState.CONNECTED)
            {
                RcClient.Instance.Connect();
            }
            else
            {
                RcClient_OnChangeConnectState(ERcConnectState.CONNECTED);
            }
        }

        /// <summary>
        /// Stores the typed login and the Hash() result of the password for the Login request; the
        /// typed password stays in the input field for saving on success.
        /// </summary>
        public void OnPressLoginFromPassword()
        {
            GoogleAnalytics.Client.SendEventHit("Start", "LoginFromPassword", "On Press LoginFromPassword", -1, false);
            m_eLoginFrom = MMO.Common.Operations.Login.ELoginFrom.eLoginFrom_Password;
            m_strLogin = m_login.text;
            m_strPassword = m_password.text.Hash();
            ChangeState(ELoginState.TO_RC);

            if (RcClient.Instance.ConnectState != ERcConnectState.CONNECTED)
            {
                RcClient.Instance.Connect();
            }
            else
            {
                RcClient_OnChangeConnectState(ERcConnectState.CONNECTED);
            }
        }

        /// <summary>
        /// The error is recorded before reloading so the new Start shows m_errorPg.
        /// </summary>
        private void UM_OnPlayerDisconnected()
        {
            Debug.Log("UM-Player Disconnected");
            s_error = EError.PG_DISCONNECT;
            Application.LoadLevel(Application.loadedLevelName);
        }

        void OnDestroy()
        {
            UM_GameServiceManager.OnPlayerConnected -= UM_OnPlayerConnected;
            UM_GameServiceManager.OnPlayerDisconnected -= UM_OnPlayerDisconnected;
            // m_inapp stays null if the object is destroyed before Start gets past the address
            // lookup.
            if (m_inapp != null)
                m_inapp.OnInitComplite -= OnBilingInited;
            RcClient.Instance.OnChangeConnectState -= RcClient_OnChangeConnectState;
            RcClient.Instance.Settings.onServerAddressChanged -= OnServerAddressChanged;
        }

        private void RcClient_OnChangeConnectState(ERcConnectState state)
        {
            switch (state)
            {
                case ERcConnectState.CONNECTED:
                    {
                        GoogleAnalytics.Client.SendEventHit("Start", "StartLogin", "StartLogin", -1, false);
                        SetConnectingState(true);
                        // The device description joins model, memory size and operating system
                        // with "|", giving for example "Model|2048|OS".
                        MMO.Client.Unity.Operations.Login.SendRequest(RcClient.Instance.Rc
                            , RcClient.Instance.Rc.Guid
                            , m_strLogin
                            , m_strPassword
                            , SystemInfo.deviceUniqueIdentifier
                            , SystemInfo.deviceModel + "|" + SystemInfo.systemMemorySize + "|" + SystemInfo.operatingSystem
                            , m_eLoginFrom
                            , Login_Response);
                    }
                    break;
                // A dropped connection returns to the start panel, while CONNECTING shows the
                // progress panel.
                case ERcConnectState.DISCONNECTED:
                    SetConnectingState(false);
                    break;
                case ERcConnectState.CONNECTING:
                    SetConnectingState(true);
                    break;
            }
        }

        /// <summary>
        /// Acts only if login already succeeded and is waiting; otherwise billing readiness is
        /// checked at login time.
        /// </summary>
        private void OnBilingInited(bool bInited)
        {
            if (m_bWaitBiling)
            {
                Application.LoadLevel("MainHangar");
                gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Leaves for MainHangar after 3 seconds even if billing has not finished initializing.
        /// </summary>
        private IEnumerator WaitingBilingDelay()
        {
            yield return new WaitForSeconds(3f);
            GoogleAnalytics.Client.SendEventHit("Start", "MainHangar", "MainHangar", -1, false);
            Application.LoadLevel("MainHangar");
            gameObject.SetActive(false);
        }

        private void Login_Response(MMO.Common.IOperationHandler handler, MMO.Common.EOpRet retCode)
        {
            MMO.Client.Unity.Operations.Login.Handler oper = handler as MMO.Client.Unity.Operations.Login.Handler;
            // Success needs both an OK return code and a success login type; anything else takes
            // the failure branch.
            if (retCode == EOpRet.eOR_OK && oper.Response.m_eLoginType == ELoginType.eLoginResultType_Succes)
            {
                GoogleAnalytics.Client.SendEventHit("Start", "LoginSuccess", "LoginSuccess", -1, false);
                Debug.Log("Login SUCCESS");

                m_loginFauled.gameObject.SetActive(false);
                // Credentials are saved only for the password and GPlayUserDoesNotExist login
                // sources; the password is kept only when the toggle is on and blanked otherwise.
                if (m_eLoginFrom == MMO.Common.Operations.Login.ELoginFrom.eLoginFrom_Password ||
                    m_eLoginFrom == MMO.Common.Operations.Login.ELoginFrom.eLoginFrom_GPlayUserDoesNotExist)
                {
                    PlayerPrefs.SetString("login_v2", m_login.text);
                    if (m_savePassword.isOn)
                    {
                        PlayerPrefs.SetString("password_v2", m_password.text);
                    }
                    else
                    {
                        PlayerPrefs.SetString("password_v2", string.Empty);
                    }
                    PlayerPrefs.SetInt("savepassw", m_savePassword.isOn ? 1 : 0);
                    PlayerPrefs.Save();
                }

                // With billing ready the hangar loads now; otherwise whichever comes first,
                // OnBilingInited or the 3-second delay, loads it.
                if (m_inapp.Inited)
                {
                    GoogleAnalytics.Client.SendEventHit("Start", "MainHangar", "MainHangar", -1, false);
                    Application.LoadLevel("MainHangar");
                    gameObject.SetActive(false);
                }
                else
                {
                    GoogleAnalytics.Client.SendEventHit("Start", "LoginSuccess.WaitBilling", "LoginSuccess.WaitBilling", -1, false);
                    Debug.Log("Login SUCCESS - wait billing");
                    StartCoroutine(WaitingBilingDelay());
                    m_bWaitBiling = true;
                }

                // Sent on every successful login, whichever way the hangar is reached.
                Cl2Rc_GetDailyBonus.SendRequest(RcClient.Instance.Rc, null);
            }
            else
            {
                GoogleAnalytics.Client.SendEventHit("Start", "LoginFauled", retCode.ToString(), -1, false);
                Debug.Log("Login FAULED, code:" + retCode.ToString());
                // An invalid login reopens the input form with its error only for password logins,
                // and other sources just return to the start panel; failure types other than the
                // two handled leave the panels as they are.
                if (oper.Response.m_eLoginType == ELoginType.eLoginResultType_IvalidLogin)
                {
                    if (m_eLoginFrom == MMO.Common.Operations.Login.ELoginFrom.eLoginFrom_Password)
                    {
                        m_input.gameObject.SetActive(true);
                        m_invalidLogin.gameObject.SetActive(true);
                    }

                    SetConnectingState(false);
                }
                else if (oper.Response.m_eLoginType == ELoginType.eLoginResultType_LoginFault)
                {
                    SetConnectingState(false);
                    m_loginFauled.gameObject.SetActive(true);
                }
            }
        }

        /// <summary>
        /// Escape quits the application and Tab toggles the typed-login form.
        /// </summary>
        void Update()
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                Application.Quit();
            }

            if (Input.GetKeyDown(KeyCode.Tab))
            {
                m_input.gameObject.SetActive(!m_input.gameObject.activeInHierarchy);
            }
        }
    }
}
