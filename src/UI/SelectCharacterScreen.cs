#region

using System.Collections;
using MMO.Client.Unity;
using MMO.Client.Unity.Operations;
using MMO.Client.Unity.Reseption;
using Reseption;
using MMO.Common;
using MMO.Common.NetData;
using MMO.Common.Operations;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;
using Group = MMO.Client.Unity.Reseption.Group;

#endregion

namespace UI
{
    public class SelectCharacterScreen : MonoBehaviour
    {
        public Text m_playerName;
        public Text m_levelName;
        public Text m_xpValue;
        public Image m_xpFill;
        public RewardDlg m_rewardDlg;
        public Button m_giftBtn;
        public Button m_tryBuyBtn;
        public Transform m_optionsDlgPref;
        public Transform m_changeNameDlg;
        public ShowAdsBtn m_showAds;
        public BuyCoinsDlg m_buyGoldsDlgPref;
        public Social.SocialDlg m_social;
        public DailyRewards.DailyRewardsDlg m_dailyRewards;
        public Transform m_header;
        public MigrateWindow m_migrateWindow;
        private bool m_bShowOptions;
        private Transform m_optionsDlg;
        private Utils.InAppBilling m_inapp;
        private BuyCoinsDlg m_buyGoldsDlg;
        private int m_iSelectedVehicleId;

        public int SelectedVehicle
        {
            get { return m_iSelectedVehicleId; }
            set { m_iSelectedVehicleId = value; }
        }

        public void OnOpenChangeNameDlg()
        {
            m_changeNameDlg.gameObject.SetActive(true);
            m_rewardDlg.gameObject.SetActive(false);
        }

        public void OnCloseChangeNameDlg()
        {
            m_changeNameDlg.gameObject.SetActive(false);
            m_rewardDlg.gameObject.SetActive(false);
        }

        public void OnCloseBuyTankDlg()
        {
            m_rewardDlg.gameObject.SetActive(false);
        }

        public void OnShowOptionsDlg()
        {
            m_optionsDlg = Instantiate(m_optionsDlgPref);
            m_optionsDlg.SetParent(transform, false);
            m_bShowOptions = true;
        }

        public void OnOpenRewardDlg()
        {
            m_rewardDlg.gameObject.SetActive(true);
        }

        public void OnCloseRewardDlg()
        {
            m_rewardDlg.gameObject.SetActive(false);
        }

        public void OnOpenBuyTankDlg()
        {
            m_rewardDlg.gameObject.SetActive(false);
        }

        public void OnPressShowSocialBtn()
        {
            m_rewardDlg.gameObject.SetActive(false);
            m_header.gameObject.SetActive(false);
            m_social.gameObject.SetActive(true);
        }

        public void OnPressBackSocialBtn()
        {
            m_rewardDlg.gameObject.SetActive(false);
            m_header.gameObject.SetActive(true);
            m_social.gameObject.SetActive(false);
        }

        public void OnPressShowDailyRewardsBtn()
        {
            m_dailyRewards.gameObject.SetActive(true);
        }

        public void OnPressCloseDailyRewardsBtn()
        {
            m_dailyRewards.gameObject.SetActive(false);
        }

        public void OnPressStartReady()
        {
            if (RcClient.Instance.Rc.Group != null)
            {
                Lobby.SelectedVehicle = SelectedVehicle;
                foreach (MMO.Client.Unity.Reseption.Group.MemberInfo member in RcClient.Instance.Rc.Group.Members)
                {
                    if (member != null && member.accountId == RcClient.Instance.Rc.AccountId)
                    {
                        if (member.ready)
                        {
                            Cl2Rc_GroupAction.SendRequest(
                                RcClient.Instance.Rc,
                                EGroupAction.CancelMatchmaking,
                                null);
                        }
                        else
                        {
                            Cl2Rc_GroupAction.SendRequest(
                                RcClient.Instance.Rc,
                                EGroupAction.Matchmaking,
                                null);
                        }
                    }
                }

                PlayerPrefs.SetInt("selected", SelectedVehicle);
                PlayerPrefs.Save();
            }
        }

        public void OnChangeGroupState(Rc2Cl_ChangeGroupState data)
        {
            if (data.m_state == (int) EGroupState.Start)
            {
                GoogleAnalytics.Client.SendEventHit(
                    "StartLobby",
                    StaticDb.Instance.vehicle[SelectedVehicle].name,
                    StaticDb.Instance.vehicle[SelectedVehicle].name);
                Application.LoadLevel("Lobby");
            }
        }

        public void OnPressStartBtn()
        {
            Lobby.SelectedVehicle = SelectedVehicle;
            if (RcClient.Instance.Rc.Group == null)
            {
                PlayerPrefs.SetInt("selected", SelectedVehicle);
                PlayerPrefs.Save();

                GoogleAnalytics.Client.SendEventHit(
                    "StartLobby",
                    StaticDb.Instance.vehicle[SelectedVehicle].name,
                    StaticDb.Instance.vehicle[SelectedVehicle].name);
                Application.LoadLevel("Lobby");
            }
            else
            {
                bool bMaster = false;
                MMO.Client.Unity.Reseption.Group.MemberInfo[] vMembers = RcClient.Instance.Rc.Group.Members;
                if (vMembers[0].accountId == RcClient.Instance.Rc.AccountId)
                {
                    bMaster = true;
                }

                if (!bMaster)
                {
                    return;
                }

                int iGroupMemebers = 0;
                bool bWait = false;
                foreach (MMO.Client.Unity.Reseption.Group.MemberInfo member in vMembers)
                {
                    if (member == null)
                    {
                        continue;
                    }

                    if (member.ready)
                    {
                        bWait = true;
                    }

                    iGroupMemebers++;
                }

                if (bWait)
                {
                    GoogleAnalytics.Client.SendEventHit("StartLobbyGroup", "Count", "Count", iGroupMemebers);
                    Cl2Rc_GroupAction.SendRequest(
                        RcClient.Instance.Rc,
                        EGroupAction.StartMatchmaking,
                        null);
                }
            }
        }

        public void OnPressShowAchievements()
        {
            if (!UM_GameServiceManager.Instance.IsConnected)
            {
                UM_GameServiceManager.Instance.Connect();
            }

            UM_GameServiceManager.Instance.ShowAchievementsUI();
        }

        public void OnChangePlayerName()
        {
            m_playerName.text = Core.Game.Instance.LocalizeString(Rc.Instance.UserName);
        }

        public void OnPressShowBuyGoldsDlg()
        {
            ShowBuyDlg(false);
        }

        public void OnPressShowBuyCoinsDlg()
        {
            ShowBuyDlg(true);
        }

        private void ShowBuyDlg(bool coins)
        {
            if (m_buyGoldsDlg == null)
            {
                m_buyGoldsDlg = Instantiate(m_buyGoldsDlgPref);
                m_buyGoldsDlg.transform.SetParent(transform, false);
            }

            m_buyGoldsDlg.gameObject.SetActive(true);

            if (coins)
            {
                m_buyGoldsDlg.OnPressBuyGold();
            }
            else
            {
                m_buyGoldsDlg.OnPressBuyMoney();
            }
        }

        private IEnumerator Start()
        {
            RcClient.Instance.Rc.OnChangeGroupState += OnChangeGroupState;
            if (RcClient.Instance.Rc.Group != null)
            {
                Cl2Rc_GroupAction.SendRequest(
                    RcClient.Instance.Rc,
                    EGroupAction.CancelMatchmaking,
                    null);
            }

            RcClient.Instance.Rc.OnMigrateAccount += OnMigrateAccount;
            EGamePlatfrom eGamePlatfrom = EGamePlatfrom.eGP_None;
#if UNITY_ANDROID && !UNITY_EDITOR
			eGamePlatfrom = EGamePlatfrom.eGP_Ganes_API;
#else
#if UNITY_IPHONE
            eGamePlatfrom = EGamePlatfrom.eGP_GameCenter;
#endif
#endif
            StartCoroutine(MigrationWork(eGamePlatfrom));

            System.GC.Collect();
            Application.targetFrameRate = 50;
            if (Advertisement.isSupported && !Advertisement.isInitialized)
            {
                Advertisement.Initialize("YOUR_UNITY_ADS_GAME_ID");
            }

            m_playerName.text = Core.Game.Instance.LocalizeString(Rc.Instance.UserName);
            m_showAds.gameObject.SetActive(false);

            Debug.Log("Start Rewarded Ads");

            Cl2Rc_StartRevardedAds.SendRequest(RcClient.Instance.Rc, Rc_OnStartRevardedAds);

            LevelObjects.Factory.Instance.Cleanup();
            AsyncOperation unloader = Resources.UnloadUnusedAssets();
            while (!unloader.isDone)
            {
                yield return null;
            }

            System.GC.Collect();
            UpdateXpView();

            yield return new WaitForSeconds(2);
            m_inapp = Utils.InAppBilling.Instance;
            m_inapp.ComplitePurchase("android.test.purchased");
            m_inapp.ComplitePurchase("cube.smallbox");
            m_inapp.ComplitePurchase("cube.mediumbox");
            m_inapp.ComplitePurchase("cube.bigbox");
        }

        private IEnumerator MigrationWork(EGamePlatfrom eGamePlatfrom)
        {
            float time = 3f;
            while (true)
            {
                if (time < 0)
                {
                    Cl2Rc_TryMigrate.SendRequest(
                        RcClient.Instance.Rc,
                        EGamePlatfrom.eGP_None,
                        string.Empty,
#if !UNITY_WP8 || UNITY_EDITOR
                        SystemInfo.deviceUniqueIdentifier,
#else
					WP8Plugin.WP8Helper.DeviceIdentifier,
#endif
                        null);
                    yield break;
                }

                if (UM_GameServiceManager.Instance.Player != null)
                {
                    break;
                }

                time -= Time.deltaTime;
                yield return null;
            }

            Cl2Rc_TryMigrate.SendRequest(
                RcClient.Instance.Rc,
                eGamePlatfrom,
                UM_GameServiceManager.Instance.Player.PlayerId,
#if !UNITY_WP8 || UNITY_EDITOR
                SystemInfo.deviceUniqueIdentifier,
#else
					WP8Plugin.WP8Helper.DeviceIdentifier,
#endif
                null);
        }

        private void OnMigrateAccount(MMO.Common.Utils.Table data)
        {
            string guid = (string) data["guid"];
            if (RcClient.Instance.Rc.Guid == guid)
            {
                RcClient.Instance.Rc.CanMigrate = false;
                return;
            }

            if (!RcClient.Instance.Rc.CanMigrate)
            {
                return;
            }

            m_migrateWindow.Init(data);
            m_migrateWindow.gameObject.SetActive(true);
        }

        private void OnDestroy()
        {
            RcClient.Instance.Rc.OnChangeGroupState -= OnChangeGroupState;
            RcClient.Instance.Rc.OnMigrateAccount -= OnMigrateAccount;
        }

        private void UpdateXpView()
        {
            long idx = 1;
            foreach (var kv in StaticDb.Instance.levelup)
            {
                if (Rc.Instance.Xp >= kv.Value.xp)
                {
                    idx = kv.Key;
                }
            }

            int iBegin = StaticDb.Instance.levelup[idx].xp;
            int iEnd = StaticDb.Instance.levelup[idx].xp;
            StaticData.levelup data;
            if (StaticDb.Instance.levelup.TryGetValue(idx + 1, out data))
            {
                iEnd = data.xp;
            }

            int iCurrent = Rc.Instance.Xp;
            iCurrent = iCurrent >= iEnd ? iEnd : iCurrent;

            m_xpValue.text = iCurrent + " / " + iEnd;
            m_xpFill.fillAmount = iEnd > iBegin ? (float) (iCurrent - iBegin) / (iEnd - iBegin) : 1f;
            m_levelName.text = StaticDb.Instance.levelup[idx].name;
        }

        private void Rc_OnStartRevardedAds(IOperationHandler handler, EOpRet ret)
        {
            if (gameObject == null)
            {
                return;
            }

            Debug.Log("Ads is here!");
            if (handler is Cl2Rc_StartRevardedAds.Handler)
            {
                Cl2Rc_StartRevardedAds.Handler h = (Cl2Rc_StartRevardedAds.Handler) handler;
                Debug.Log("Ads's result: " + h.Response.m_bSuccess + " !");
                if (h.Response.m_bSuccess)
                {
                    StartCoroutine(WaitAds(h.Response.m_token));
                }
            }
        }

        private IEnumerator WaitAds(string token)
        {
            yield return new  WaitForSeconds(0.1f);
            while (true)
            {
                Debug.Log("Advertisement.isSupported: " + Advertisement.isSupported);
                Debug.Log("rewardedVideo: " + Advertisement.IsReady("rewardedVideo"));
                if (Advertisement.isSupported && Advertisement.IsReady("rewardedVideo"))
                {
                    m_showAds.Token = token;
                    m_showAds.gameObject.SetActive(true);
                    break;
                }

                yield return new WaitForSeconds(1);
            }
        }

        private void Update()
        {
            if (m_bShowOptions && m_optionsDlg == null)
            {
                m_bShowOptions = false;
            }

            m_giftBtn.gameObject.SetActive(Core.Game.Instance.Gift > 0);
        }
    }
}
