/*
 * Fills the weekly experience event window each time it opens, using WeekXpEvent from the Rc
 * session. It shows the player's own position, name, experience and reward, the overall progress
 * toward the event's experience target, and up to five leaderboard rows. Any missing value is
 * shown as "--".
 */
using UnityEngine;
using UnityEngine.UI;
using Core;
using System.Linq;
using System;

namespace UI
{
   public class WeekEventDlg : MonoBehaviour
    {
        public Text m_selfName;
        public Text m_selfPos;
        public Text m_selfXp;
        public Text m_selfRevard;
        public Text m_name1;
        public Text m_name2;
        public Text m_name3;
        public Text m_name4;
        public Text m_name5;
        public Text m_xp1;
        public Text m_xp2;
        public Text m_xp3;
        public Text m_xp4;
        public Text m_xp5;
        public Text m_progress;
        public Image m_progressView;
        public Image m_money;
        public Image m_coin;

        public void OnPressExit()
        {
            gameObject.SetActive(false);
        }

        /// <summary>
        /// Both reward icons are hidden first, so that only the one chosen below by the sign of the
        /// reward is shown.
        /// </summary>
        private void OnEnable()
        {
            m_money.gameObject.SetActive(false);
            m_coin.gameObject.SetActive(false);

            // A position of zero or less means the player is unranked; any other position gets a
            // trailing dot, e.g. 4 gives "4.".
            if (Reseption.RcClient.Instance.Rc.WeekXpEvent.SelfPosition > 0)
            {
                m_selfPos.text = Reseption.RcClient.Instance.Rc.WeekXpEvent.SelfPosition.ToString() + ".";
            }
            else
            {
                m_selfPos.text = "--";
            }

            m_selfName.text = Game.Instance.LocalizeString(Reseption.RcClient.Instance.Rc.UserName);
            // The reward is shown without its sign, and the sign picks the icon instead: -500
            // shows "500" with the money icon, while 500 or 0 shows the coin icon.
            m_selfRevard.text = Math.Abs(Reseption.RcClient.Instance.Rc.WeekXpEvent.SelfReward).ToString();
            if (Reseption.RcClient.Instance.Rc.WeekXpEvent.SelfXp > 0)
            { 
                m_selfXp.text = Reseption.RcClient.Instance.Rc.WeekXpEvent.SelfXp.ToString();
            }
            else
            {
                m_selfXp.text = "--";
            }
            if (Reseption.RcClient.Instance.Rc.WeekXpEvent.SelfReward < 0)
            {
                m_money.gameObject.SetActive(true);
            }
            else
            {
                m_coin.gameObject.SetActive(true);
            }

            m_progress.text = Reseption.RcClient.Instance.Rc.WeekXpEvent.CurrXpCount.ToString() + " / " + Reseption.RcClient.Instance.Rc.WeekXpEvent.MaxXpCount.ToString();
            // The float casts keep the ratio fractional, so 250 of 1000 gives a fill of 0.25
            // instead of an integer 0.
            m_progressView.fillAmount = (float)Reseption.RcClient.Instance.Rc.WeekXpEvent.CurrXpCount / (float)Reseption.RcClient.Instance.Rc.WeekXpEvent.MaxXpCount;

            // All five rows are reset first, so a row with no leaderboard entry shows "--" instead
            // of text left from an earlier opening.
            m_name1.text = "--";
            m_xp1.text = "--";
            m_name2.text = "--";
            m_xp2.text = "--";
            m_name3.text = "--";
            m_xp3.text = "--";
            m_name4.text = "--";
            m_xp4.text = "--";
            m_name5.text = "--";
            m_xp5.text = "--";
            
            var index = 0;
            // Each TopPlayers pair holds experience as Key and a name as Value. The pairs are read
            // in reverse order into rows 1 to 5, and any entry past the fifth is ignored.
            foreach (var pair in Reseption.RcClient.Instance.Rc.WeekXpEvent.TopPlayers.Reverse())
            {
                index++;
                if (index == 1)
                {
                    m_name1.text = Game.Instance.LocalizeString(pair.Value);
                    m_xp1.text = pair.Key.ToString();
                }
                if (index == 2)
                {
                    m_name2.text = Game.Instance.LocalizeString(pair.Value);
                    m_xp2.text = pair.Key.ToString();
                }
                if (index == 3)
                {
                    m_name3.text = Game.Instance.LocalizeString(pair.Value);
                    m_xp3.text = pair.Key.ToString();
                }
                if (index == 4)
                {
                    m_name4.text = Game.Instance.LocalizeString(pair.Value);
                    m_xp4.text = pair.Key.ToString();
                }
                if (index == 5)
                {
                    m_name5.text = Game.Instance.LocalizeString(pair.Value);
                    m_xp5.text = pair.Key.ToString();
                }
            }
        }
    }
}
