/*
 * Shows the weekly XP standings: the top three names, the player's own place, a progress bar, and
 * a one-time dialog for last week's reward. Start polls until the client's WeekXpEvent exists, and
 * OnEnable asks the server for fresh data. Both paths end in UpdateData, which reads the shared
 * WeekXpEvent and clears its old-reward fields once it has shown them.
 */
#region

using System.Collections;
using System.Linq;
using MMO.Client.Unity;
using MMO.Client.Unity.Operations;
using MMO.Client.Unity.Reseption;
using Reseption;
using MMO.Common;
using UnityEngine;
using UnityEngine.UI;

#endregion

namespace UI
{
    public class WeekEventView : MonoBehaviour
    {
        public Text m_firstPlace;
        public Text m_secondPlace;
        public Text m_thirdPlace;
        public Text m_selfPosition;
        public Image m_progress;

        public Transform m_rewardDlg;
        public Text m_oldPlace;
        public Text m_oldRewardMoney;
        public Text m_oldRewardGolds;

        /// <summary>
        /// The last reward shown, with its sign as the currency: positive means golds and negative
        /// means money. It is credited when the reward dialog closes.
        /// </summary>
        private int iReward;


        private IEnumerator Start()
        {
            // The reward dialog stays hidden until UpdateData finds a pending reward.
            m_rewardDlg.gameObject.SetActive(false);
            yield return null;
            // Polls every 0.1 s because the event data may not have arrived yet, and UpdateData
            // reads it without a null check.
            while (true)
            {
                if (RcClient.Instance.Rc.WeekXpEvent == null)
                {
                    yield return new WaitForSeconds(0.1f);
                }
                else
                {
                    break;
                }
            }

            UpdateData();
        }

        public void OnPressCloseRewardDlg()
        {
            if (iReward != 0)
            {
                // Example: an iReward of -500 adds 500 to Money, and an iReward of 30 adds 30 to
                // Golds.
                if (iReward > 0)
                {
                    RcClient.Instance.Rc.Golds += iReward;
                }
                else
                {
                    RcClient.Instance.Rc.Money += -iReward;
                }
            }

            m_rewardDlg.gameObject.SetActive(false);
        }

        private void UpdateData()
        {
            if (gameObject == null)
            {
                return;
            }

            // Placeholders stay on any rank the list has no entry for; with only two players, the
            // third line stays as "3. ---".
            m_firstPlace.text = "1. ---";
            m_secondPlace.text = "2. ---";
            m_thirdPlace.text = "3. ---";
            int iIndex = 0;
            // TopPlayers is walked in reverse, so its last entry is shown as first place. The loop
            // stops after the third entry.
            foreach (
                var kv in RcClient.Instance.Rc.WeekXpEvent.TopPlayers.Reverse())
            {
                iIndex++;
                if (iIndex == 1)
                {
                    m_firstPlace.text = "1. " + kv.Value;
                }

                if (iIndex == 2)
                {
                    m_secondPlace.text = "2. " + kv.Value;
                }

                if (iIndex == 3)
                {
                    m_thirdPlace.text = "3. " + kv.Value;
                }

                if (iIndex > 2)
                {
                    break;
                }
            }

            // A position of zero or less means the player has no rank, and the label shows "---".
            if (RcClient.Instance.Rc.WeekXpEvent.SelfPosition > 0)
            {
                m_selfPosition.text = LocalizedText.GetText("LABLE_SELF_POSITION") + " " + 
                                      RcClient.Instance.Rc.WeekXpEvent.SelfPosition.ToString();
            }
            else
            {
                m_selfPosition.text = LocalizedText.GetText("LABLE_SELF_POSITION")  + " --- ";
            }

            // Example: 300 of 1200 XP gives a fill of 0.25.
            m_progress.fillAmount = (float) RcClient.Instance.Rc.WeekXpEvent.CurrXpCount /
                                    (float) RcClient.Instance.Rc.WeekXpEvent.MaxXpCount;

            // Zero means no reward is pending.
            if (RcClient.Instance.Rc.WeekXpEvent.OldReward != 0)
            {
                iReward = RcClient.Instance.Rc.WeekXpEvent.OldReward;
                m_oldRewardMoney.gameObject.SetActive(RcClient.Instance.Rc.WeekXpEvent.OldReward < 0);
                m_oldRewardGolds.gameObject.SetActive(RcClient.Instance.Rc.WeekXpEvent.OldReward > 0);
                if (RcClient.Instance.Rc.WeekXpEvent.OldReward > 0)
                {
                    m_oldRewardGolds.text = RcClient.Instance.Rc.WeekXpEvent.OldReward.ToString();
                }
                else
                {
                    m_oldRewardMoney.text = (-RcClient.Instance.Rc.WeekXpEvent.OldReward).ToString();
                }

                m_oldPlace.text = RcClient.Instance.Rc.WeekXpEvent.OldPosition.ToString();
                // Clearing these fields on the shared event makes the dialog appear only once,
                // even though both Start and OnEnable call UpdateData.
                RcClient.Instance.Rc.WeekXpEvent.OldReward = 0;
                RcClient.Instance.Rc.WeekXpEvent.OldPosition = 0;
                m_rewardDlg.gameObject.SetActive(true);
            }
        }

        void OnEnable()
        {
            Cl2Rc_GetWeekEventData.SendRequest(
                RcClient.Instance.Rc,
                (h, ret) =>
                {
                    // The response can arrive after this view has been destroyed, so the callback
                    // returns without touching its UI.
                    if (GameObjectUtils.IsNULL(this))
                    {
                        return;
                    }

                    UpdateData();
                });
        }
    }
}
