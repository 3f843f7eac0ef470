/*
 * A blinking button that plays a Unity Ads rewarded video and claims its reward. The selection
 * screen sets Token from its start-ads response and enables the button once a rewardedVideo ad is
 * ready. Pressing the button sends the token to the server at once and shows the ad if one is
 * ready. The server's reply hides the button and stores the granted gold in Game.Instance.Gift,
 * which makes the selection screen show its gift button.
 */
using System.Collections;

using MMO.Client.Unity.Operations;
using MMO.Client.Unity.Reseption;
using Reseption;
using MMO.Common;

using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;

namespace UI
{
    [RequireComponent(typeof(Button))]
    public class ShowAdsBtn : MonoBehaviour
    {
        public Sprite m_animSprite;
        public string Token { get; set; }

        private bool m_bPressed;
        private static int s_iAdsShowCounter = 0;

        void Start()
        {
            GetComponent<Button>().onClick.AddListener(OnAddWatchRevardedVideo);
        }

        void OnDestroy()
        {
        }

        void OnEnable()
        {
            // Deactivating the object stops the blinking coroutine, so each enable starts one
            // fresh loop.
            StartCoroutine(AnimateBtn());
        }


        private IEnumerator AnimateBtn()
        {
           Image image = GetComponent<Image>();
            Sprite def = image.sprite;
            while (true)
            {
                yield return new WaitForSeconds(0.5f);
                image.sprite = m_animSprite;
                yield return new WaitForSeconds(0.5f);
                image.sprite = def;
            }
        }

        public void OnAddWatchRevardedVideo()
        {
            // The server request does not wait for the ad's result; the ad callback only records
            // analytics and hides the button.
            Cl2Rc_FinishRevardedAds.SendRequest(RcClient.Instance.Rc, Token, Rc_OnFinishRevardedAds);
            if (Advertisement.isSupported && Advertisement.IsReady("rewardedVideo"))
            {
                var options = new ShowOptions();
                options.resultCallback = sr =>
                {
                    if (sr == ShowResult.Finished)
                    {
                        GoogleAnalytics.Client.SendEventHit("Ads", "UnityAds", "Finished");
                        gameObject.SetActive(false);
                    }
                };
                GoogleAnalytics.Client.SendEventHit("Ads", "UnityAds", "Start");
                Advertisement.Show("rewardedVideo", options);
            }
        }

        private void Rc_OnFinishRevardedAds(IOperationHandler handler, EOpRet ret)
        {
            gameObject.SetActive(false);
            Cl2Rc_FinishRevardedAds.Handler h = handler as Cl2Rc_FinishRevardedAds.Handler;
            if (h.Response.m_bSuccess)
            {
                // The analytics value is the response's m_iGolds minus the current Golds; for
                // example, 150 and 100 record 50.
                GoogleAnalytics.Client.SendEventHit(
                    "Ads", 
                    "UnityAds",
                    "Gift",
                    h.Response.m_iGolds - RcClient.Instance.Rc.Golds);
                Debug.Log("Gift gold:" + h.Response.m_iGolds);
                Core.Game.Instance.Gift = h.Response.m_iGolds;
            }
        }
    }
}
