// The scenes the scripts load by name, built in code with the scripts' own components: the
// start screen ("Start"), the hangar ("MainHangar"), the matchmaking wait ("Lobby") and the
// level the reception server names. Only what a command or test reads or presses is set by
// hand; the rest comes from Wiring.Fill.
using Core;
using EntryPoint;
using UI;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    public static partial class Scenes
    {
        /// <summary>
        /// The start scene is registered here. The hangar and the match are registered by partial
        /// methods, and in C# a call to a partial method with no implementation is dropped.
        /// </summary>
        public static void Register()
        {
            Host.RegisterScene("Start", BuildStart);
            RegisterHangar();
            RegisterMatch();
        }

        /// <summary>The hangar scene ("MainHangar"), in Scenes.Hangar.cs.</summary>
        static partial void RegisterHangar();
        /// <summary>The lobby and the level scenes, in Scenes.Match.cs.</summary>
        static partial void RegisterMatch();

        /// <summary>The objects every scene has: the main camera, a canvas, and once per run the app entry and the UI manager.</summary>
        static Transform Common()
        {
            // The check keeps the once-per-run objects to the first scene built. AppEntry marks
            // itself DontDestroyOnLoad in Awake, so later scenes find it and skip this block.
            if (Object.FindObjectOfType<AppEntry>() == null)
            {
                new GameObject("AppEntry").AddComponent<AppEntry>();
                var ui = new GameObject("UIManager").AddComponent<UIManager>();
                // Fill runs first at depth 1. The lines after it overwrite the prefab fields with
                // objects made by AsPrefab or Wiring.Prefab, which Instantiate copies.
                Wiring.Fill(ui, 1);
                ui.m_modalWindowPrefab = ModalWindowPrefab();
                // The dialog keeper is an empty prefab object with no components.
                ui.m_modalKeeper = new GameObject("_DialogKeeper").AsPrefab();
                ui.m_proccessPrefab = Wiring.Prefab<ProcessView>("Process").gameObject;
                ui.m_lackOfGameCurrency = Wiring.Prefab<GameCurrencyInfo>("LackOfCurrency").gameObject;
                ui.m_upgradeNotification = Wiring.Prefab<UpgradeNotificationInfo>("UpgradeNotification").gameObject;
            }
            // Every scene gets its own camera, tagged MainCamera so Camera.main finds it, and a
            // new canvas whose transform is the parent for that scene's UI.
            var cam = new GameObject("Main Camera").AddComponent<Camera>();
            cam.tag = "MainCamera";
            return new GameObject("Canvas").AddComponent<Canvas>().transform;
        }

        static GameObject ModalWindowPrefab()
        {
            // The header, Ok and No fields are assigned before Fill, which leaves them as they are
            // and fills only the rest at depth 3. The header is an empty label under a "Title"
            // child.
            var w = new GameObject("ModalWindow").AsPrefab().AddComponent<ModalWindow>();
            w.gameObject.AddComponent<CanvasGroup>();
            w.gameObject.AddComponent<Button>();
            w.m_header = Wiring.Label(Wiring.Child(w.transform, "Title").transform, "header", "");
            w.m_okayButton = Wiring.Button(w.transform, "Ok", null);
            w.m_noButton = Wiring.Button(w.transform, "No", null);
            Wiring.Fill(w, 3);
            return w.gameObject;
        }

        /// <summary>
        /// The label starts with the key itself as its text, and LocalizedText gets the same key.
        /// </summary>
        static Text Localized(Transform parent, string name, string key)
        {
            var t = Wiring.Label(parent, name, key);
            t.gameObject.AddComponent<LocalizedText>().m_strKey = key;
            return t;
        }

        static void BuildStart()
        {
            var canvas = Common();
            var screen = Wiring.Add<StartScreen>(canvas, "StartScreen", 2);
            Localized(screen.m_enterForm, "PlayLabel", "START.PLAY");
            Wiring.Button(screen.m_enterForm, "Play", screen.OnPressLoginFromNative);
            Wiring.Button(screen.m_enterForm, "ShowLogin", screen.OnPressShowLoginFromPassword);
            // Login, password and save-password are moved under m_input, so showing or hiding the
            // login form carries them along.
            screen.m_login.transform.SetParent(screen.m_input, false);
            screen.m_password.transform.SetParent(screen.m_input, false);
            screen.m_savePassword.transform.SetParent(screen.m_input, false);
            Wiring.Button(screen.m_input, "Login", screen.OnPressLoginFromPassword);
            Wiring.Button(screen.m_input, "CloseLogin", screen.OnPressCloseLoginFromPassword);
            Wiring.Button(screen.m_startState, "Options", screen.ShowOptionsDlg);
            Wiring.Button(screen.m_startState, "Facebook", screen.OnOpenFB);
            Wiring.Button(screen.m_startState, "VK", screen.OnOpenVK);
            Wiring.Button(screen.m_startState, "Twitter", screen.OnOpenTW);
            Wiring.Button(screen.m_startState, "Instagram", screen.OnOpenInstagram);
            Wiring.Button(screen.m_startState, "Everyplay", screen.OnOpenEveryPlay);
            // The code names no registration view: the scene's own panel, shown and hidden by its buttons beside the handlers.
            var registration = Wiring.Child(screen.transform, "registration");
            // Each button runs the screen's handler and also shows or hides the registration
            // panel. Listeners run in the order they are added, so the handler runs first.
            Wiring.Button(screen.m_input, "Register", screen.OnPressOpenRegistration).onClick.AddListener(() => registration.SetActive(true));
            Wiring.Button(registration.transform, "CloseRegistration", screen.OnPressCloseRegistration).onClick.AddListener(() => registration.SetActive(false));
            // The panel starts hidden until Register is pressed.
            registration.SetActive(false);
            Wiring.Label(screen.m_internetConnectionError, "InternetErrorText", "No internet connection");
            Wiring.Button(screen.m_internetConnectionError, "CloseInternetError", screen.OnCloseInternetError);
            Wiring.Button(screen.m_connectingState, "Cancel", screen.OnPressCancelLogin);
            // The message text is moved under m_message, which is hidden below along with it.
            screen.m_messageText.transform.SetParent(screen.m_message, false);
            Wiring.Button(screen.m_message, "CloseMessage", screen.OnPressCloseMessage);
            Wiring.Label(screen.m_invalidLogin, "InvalidLoginText", "Wrong login or password");
            Wiring.Label(screen.m_loginFauled, "LoginFailedText", "Login failed: update the game");
            Wiring.Label(screen.m_connectFauledDlg, "ConnectFailedText", "No connection to the server");
            Wiring.Label(screen.m_connectingState, "ConnectingText", "Connecting...");
            Wiring.Button(screen.m_connectFauledDlg, "Retry", screen.OnPressRefrash);
            Wiring.Button(screen.m_loginFauled, "Update", screen.OnPressUpdate);
            screen.m_optionsDlgPref = OptionsPrefab().transform;
            // m_enterForm and m_startState are not in this list, so the start screen opens on
            // them. Every other state starts hidden.
            foreach (var hidden in new[] { screen.m_connectingState, screen.m_input, screen.m_message, screen.m_loginFauled, screen.m_connectFauledDlg,
                screen.m_invalidLogin, screen.m_errorGc, screen.m_errorPg, screen.m_login2Gc, screen.m_login2Pg, screen.m_login2Reseption, screen.m_internetConnectionError })
                hidden.gameObject.SetActive(false);
        }

        static OptionsDlg OptionsPrefab()
        {
            var dlg = Wiring.Prefab<OptionsDlg>("OptionsDlg", 2);
            // An option's index is its place in its list, for example OPTIONS.REGION.RU is index
            // 2. In GameSettings, sound and scenery value 0 means on, matching OPTIONS.ON coming
            // first, and render quality defaults to 2, the HIGH entry.
            Options(dlg.m_regionList, "OPTIONS.REGION.EU", "OPTIONS.REGION.DEV1", "OPTIONS.REGION.RU", "OPTIONS.REGION.DEV2");
            Options(dlg.m_renderQualityList, "OPTIONS.QUALITY.LOW", "OPTIONS.QUALITY.MEDIUM", "OPTIONS.QUALITY.HIGH");
            Options(dlg.m_soundList, "OPTIONS.ON", "OPTIONS.OFF");
            Options(dlg.m_enviromentList, "OPTIONS.ON", "OPTIONS.OFF");
            Wiring.Button(dlg.m_optionsDlg, "Apply", dlg.OnPressApply);
            Wiring.Button(dlg.m_optionsDlg, "CancelOptions", dlg.OnPressCancel);
            Wiring.Button(dlg.m_optionsDlg, "Controls", dlg.OnOpenControlsDlg);
            Wiring.Button(dlg.m_optionsDlg, "DevMode", dlg.OnEnableDevMove);
            Wiring.Button(dlg.m_optionsDlg, "English", () => LocalizedText.SelectLanguage(ELanguage.EN));
            Wiring.Button(dlg.m_optionsDlg, "Russian", () => LocalizedText.SelectLanguage(ELanguage.RU));
            Wiring.Button(dlg.m_optionsDlg, "Polish", () => LocalizedText.SelectLanguage(ELanguage.PL));
            // ChangeControlsMode saves the id under the ControlId preference and raises
            // OnChangeControlsMode. Ids 0 and 1 match the m_iId of the two panels added below.
            Wiring.Button(dlg.m_controlsDlg, "Joysticks", () => Game.Instance.ChangeControlsMode(0));
            Wiring.Button(dlg.m_controlsDlg, "Touch", () => Game.Instance.ChangeControlsMode(1));
            Wiring.Button(dlg.m_controlsDlg, "CloseControls", dlg.OnCloseControlsDlg);
            Wiring.Add<ControlsPanel>(dlg.m_controlsDlg, "JoysticksPanel").m_iId = 0;
            Wiring.Add<ControlsPanel>(dlg.m_controlsDlg, "TouchPanel").m_iId = 1;
            // Each panel is labelled with its own object name, JoysticksPanel or TouchPanel.
            foreach (var panel in dlg.m_controlsDlg.GetComponentsInChildren<ControlsPanel>())
                Wiring.Label(panel.transform, "Mode", panel.name);
            return dlg;
        }

        /// <summary>
        /// Keys are appended after any options the list already has. The LocalizedText added here
        /// gets no m_strKey.
        /// </summary>
        static void Options(Dropdown list, params string[] keys)
        {
            foreach (var k in keys)
                list.options.Add(new Dropdown.OptionData(k));
            list.gameObject.AddComponent<LocalizedText>();
        }
    }
}
