/*
 * A scene-persistent singleton that opens modal dialogs and a waiting indicator on the scene's
 * Canvas. Dialog windows are pooled under a keeper object: AllocateModalWindow reuses the first
 * inactive ModalWindow or instantiates a new one. ShowDialog then fills that window with a content
 * prefab, a header and buttons, and returns the content's component. The currency-lack dialogs and
 * the upgrade notice are all built on ShowDialog. When a hangar-type scene loads, the manager
 * refreshes its cached canvas and keeper, forces upgrade completion, shows any pending upgrade
 * result, and subscribes to later completions.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

using UnityEngine.SceneManagement;

using UI.Extensions;

namespace UI
{
	public class UIManager:MonoBehaviour
	{
		public GameObject m_modalWindowPrefab;
		public GameObject m_modalKeeper;

        public GameObject m_lackOfGameCurrency;

		public GameObject m_upgradeNotification;

        public GameObject m_proccessPrefab;

		private Canvas m_canvas;

		private Transform m_dialogKeeper;

		private static UIManager s_manager = null;

		// Game Instance Singleton
		public static UIManager Instance()
		{
			// Unity's bool conversion treats a destroyed manager as missing, so the scene search
			// runs again after destruction.
			if (!s_manager)
			{
				s_manager = FindObjectOfType(typeof (UIManager)) as UIManager;
				if (!s_manager)
					Debug.LogError("There needs to be one active UIManager script on a GameObject in your scene.");
			}

			return s_manager;
		} 

		private Canvas Canvas
		{
			get
			{
				// The cached canvas is reassigned in OnLevelWasLoaded, because `??` compares
				// against plain null rather than Unity's destroyed-object check.
				return m_canvas ?? (m_canvas = FindObjectOfType<Canvas>());
			}
		}

		private Transform DialogKeeper
		{
			get
			{
				if (m_dialogKeeper == null)
				{
					m_dialogKeeper = Canvas.transform.Find("_DialogKeeper");

					if (m_dialogKeeper == null)
					{
						var keeper = Instantiate(m_modalKeeper);
						keeper.transform.SetParent(Canvas.transform, false);
						m_dialogKeeper = keeper.transform;
					}
				}

				// Moving the keeper to the last sibling on every access makes dialogs draw above
				// the canvas's other children.
				m_dialogKeeper.SetAsLastSibling();

				return m_dialogKeeper;
			}
		}

		/// <summary>
		/// The screen is searched for on every access and never cached.
		/// </summary>
		private SelectCharacterScreen SelectCharacterScreen
		{
			get
			{
				return FindObjectOfType<SelectCharacterScreen>();
			}
		}

		public void ShowDialogOfLackCoins(int needCount)
		{
			// The Back button gets no callback, so it only closes the window.
			GameCurrencyInfo modal = ShowDialog<GameCurrencyInfo>(m_lackOfGameCurrency, LocalizedText.GetText("MODAL.LACK_OF_COINS"),
				LocalizedText.GetText("GETMONEY.BUTTON.BUY_COINS"), () => 
				{
					SelectCharacterScreen.OnPressShowBuyCoinsDlg();
				},
				LocalizedText.GetText("BUTTON.BACK"), null);

			// The first argument is true here and false in the cubes variant below.
			modal.Show(true, needCount);
		}

		public void ShowDialogOfLackCubes(int needCount)
		{
			GameCurrencyInfo modal = ShowDialog<GameCurrencyInfo>(m_lackOfGameCurrency, LocalizedText.GetText("MODAL.LACK_OF_MONEY"),
				LocalizedText.GetText("GETMONEY.BUTTON.BUY_CUBES"), () => 
				{
					SelectCharacterScreen.OnPressShowBuyGoldsDlg();
				},
				LocalizedText.GetText("BUTTON.BACK"), null);

			modal.Show(false, needCount);
		}

		/// <summary>
		/// This overload hides both buttons and hands the window to the callback so the caller can
		/// close it itself; the callback runs before the content exists and must not be null.
		/// </summary>
		public T ShowDialog<T>(GameObject contentPrefab, string header, Action<ModalWindow> modalWindowRefCallback)
		{
			ModalWindow modalWindow = AllocateModalWindow();
			modalWindow.SetupDefaults();
			modalWindowRefCallback(modalWindow);

			GameObject content = Instantiate(contentPrefab);
			content.transform.SetParent(modalWindow.m_contentContainer, false);
			modalWindow.m_okayButton.gameObject.SetActive(false);
			modalWindow.m_noButton.gameObject.SetActive(false);
			modalWindow.m_header.text = header;
			modalWindow.Show();

			return content.GetComponent<T>();
		}

		public T ShowDialog<T>(GameObject contentPrefab, string header, string okayText, Action okayCallback, string closeText, Action closeCallback)
		{
			ModalWindow modalWindow = AllocateModalWindow();
			modalWindow.SetupDefaults();

			GameObject content = Instantiate(contentPrefab);
			content.transform.SetParent(modalWindow.m_contentContainer, false);
			modalWindow.m_header.text = header;
			modalWindow.m_okayButton.GetComponentInChildren<Text>().text = okayText;
			modalWindow.m_noButton.GetComponentInChildren<Text>().text = closeText;
			// Each button closes the window first and then runs its optional callback.
			modalWindow.m_okayButton.onClick.AddListener(() =>
			{
					modalWindow.Close();
					if (okayCallback != null)
						okayCallback();
			});
			modalWindow.m_noButton.onClick.AddListener(() =>
			{
					modalWindow.Close();
					if (closeCallback != null)
						closeCallback();
			});

            modalWindow.Show();

			return content.GetComponent<T>();
		}

		private ModalWindow AllocateModalWindow()
		{
			ModalWindow avaliableWndow = null;
			// The lambda records the first inactive window and returns true on that match.
			DialogKeeper.ForEach<ModalWindow>((window) =>
			{
				if (!window.gameObject.activeSelf)
				{
					avaliableWndow = window;
					return true;
				}
				return false;
			});

			if (avaliableWndow != null)
			{
				avaliableWndow.gameObject.SetActive(true);
				// A reused window is moved last so it draws over any dialogs that are already
				// open.
				avaliableWndow.transform.SetAsLastSibling();
				return avaliableWndow;
			}

			GameObject modalBase = Instantiate(m_modalWindowPrefab);
			modalBase.transform.SetParent(DialogKeeper, false);
			return modalBase.GetComponent<ModalWindow>();
		}

		public void CloseCurrentModalWindow()
		{
			ModalWindow currentWindow = null;
			// Returning false on every window visits them all, so the last active window visited
			// is the one closed; at least one window must be open, or Close is called on null.
			DialogKeeper.ForEach<ModalWindow>((window) =>
			{
				if (window.gameObject.activeSelf)
				{
					currentWindow = window;
				}

				return false;
			});

			currentWindow.Close();
		}

		void Awake()
		{
			// The manager survives scene loads, which is why OnLevelWasLoaded refreshes its
			// per-scene references.
			DontDestroyOnLoad(gameObject);
		}

		void OnDestroy()
		{
			Reseption.RcClient.Instance.Rc.OnFihishUpgrade -= CheckForUpgrades;
		}

		void OnLevelWasLoaded(int level)
		{
			// Unsubscribing first prevents double subscription on repeated loads, and leaves the
			// manager unsubscribed in non-hangar scenes.
			Reseption.RcClient.Instance.Rc.OnFihishUpgrade -= CheckForUpgrades;

			var activeScene = SceneManager.GetActiveScene();
			if (activeScene.name != "SelectCharacter" && activeScene.name != "Hangar" && activeScene.name != "MainHangar")
				return;

			m_canvas = FindObjectOfType<Canvas>();
			// Clearing the keeper makes the next access find or create one under the new canvas.
			m_dialogKeeper = null;

			Reseption.RcClient.Instance.Rc.UpgradeManager.ForceFinishUpgrade = true;
			CheckForUpgrades();
			Reseption.RcClient.Instance.Rc.OnFihishUpgrade += CheckForUpgrades;
		}

		private void CheckForUpgrades()
		{
			if (Reseption.RcClient.Instance.Rc.LastUpgradeInfo != null)
			{
				// The info dictionary must hold "upgrade" as a byte and "vehicle_id" as an int, or
				// these unboxing casts throw.
				var upgradType = (MMO.Common.Operations.EUpgradeType) (byte) Reseption.RcClient.Instance.Rc.LastUpgradeInfo["upgrade"];
				int vehicleId = (int) Reseption.RcClient.Instance.Rc.LastUpgradeInfo["vehicle_id"];

				ShowUpgradeNotification(upgradType, vehicleId);

				// Clearing the info stops the same upgrade from being shown again on the next
				// check.
				Reseption.RcClient.Instance.Rc.LastUpgradeInfo = null;
			}
		}

		private void ShowUpgradeNotification(MMO.Common.Operations.EUpgradeType upgradeType, int vehicleId)
		{
			// ShowDialog invokes the callback synchronously, so windowRef is set before modal.Show
			// receives it.
			ModalWindow windowRef = null;
			UpgradeNotificationInfo modal = ShowDialog<UpgradeNotificationInfo>(m_upgradeNotification, LocalizedText.GetText("MODAL.VEHICLE_UPGRADE.DONE"), (modalWindow) =>
			{
				windowRef = modalWindow;
			});

			modal.Show(upgradeType, vehicleId, windowRef);
		}

        public void ShowProcess()
        {
            // The lookup takes inactive objects too, so the view hidden by HideProcess is shown
            // again and a prefab instance is added only the first time.
            var processView = Canvas.GetComponentInChildren<ProcessView>(true);

            if (processView != null)
            {
                processView.gameObject.SetActive(true);
                processView.transform.SetAsLastSibling();
                return;
            }

            var keeper = Instantiate(m_proccessPrefab);
            keeper.transform.SetParent(Canvas.transform, false);
            keeper.transform.SetAsLastSibling();
        }

        public void HideProcess()
        {
            // Only the first active ProcessView found is hidden.
            var processView = FindObjectOfType<ProcessView>();

            if (processView != null)
            {
                processView.gameObject.SetActive(false);
            }
        }
	}
}
