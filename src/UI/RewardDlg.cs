/*
 * A gift dialog. Pressing open fires the animator's open trigger, and a timed coroutine then swaps
 * the box for an effect, shows the gold gained, credits it and finally reveals the close button.
 * OnEnable restores the closed-box state so the dialog can be shown again.
 */
using UnityEngine;
using System.Collections;
using MMO.Client.Unity;
using MMO.Client.Unity.Reseption;
using UnityEngine.UI;

namespace UI
{
    public class RewardDlg : MonoBehaviour
    {
        public Animator m_giftAnimation;
        public Button m_openBtn;
        public Transform m_openEffect;
        public Text m_goldsCount;
        public Button m_closeDlgBtn;

        public void OnPressOpen()
        {
            m_openBtn.gameObject.SetActive(false);
            m_giftAnimation.SetTrigger("open");
            StartCoroutine(AnimateGiftOpen());
        }

        private IEnumerator AnimateGiftOpen()
        {
            yield return new WaitForSeconds(1.1f);
            m_giftAnimation.gameObject.SetActive(false);
            m_openEffect.gameObject.SetActive(true);

            // Gift is treated as the new gold total, so the amount shown is its difference from
            // the current golds. For example, a Gift of 150 with 100 golds shows 50.
            m_goldsCount.text = (Core.Game.Instance.Gift - Reseption.RcClient.Instance.Rc.Golds).ToString();

            yield return new WaitForSeconds(0.2f);
            Reseption.RcClient.Instance.Rc.Golds = Core.Game.Instance.Gift;
            // Cleared so that the same gift is not credited a second time.
            Core.Game.Instance.Gift = 0;

            yield return new WaitForSeconds(0.8f);
            m_closeDlgBtn.gameObject.SetActive(true);
        }

        void OnEnable()
        {
            m_giftAnimation.gameObject.SetActive(true);
            m_openEffect.gameObject.SetActive(false);
            m_closeDlgBtn.gameObject.SetActive(false);
            m_openBtn.gameObject.SetActive(true);
            m_giftAnimation.ResetTrigger("open");
        }

        // Update is called once per frame
        void Update()
        {

        }
    }
}
