/*
 * Shows the player's name, current level name and experience progress toward the next level, all
 * computed once in Start.
 */
using MMO.Client.Unity;
using Core;

using UnityEngine;
using UnityEngine.UI;
using MMO.Client.Unity.Operations;

namespace UI
{
    public class InfoBar : MonoBehaviour
    {
        public Text m_playerName;
        public Text m_levelName;
        public Text m_xpValue;

        public Image m_xpFill;
        void Start()
        {
            m_playerName.text = Game.Instance.LocalizeString( MMO.Client.Unity.Reseption.Rc.Instance.UserName, false );
            UpdateXpView();
        }

        void UpdateXpView()
        {
            // Keeps the key of the last levelup entry visited whose threshold the player's Xp
            // reaches, starting from key 1.
            long number = 1;
            foreach ( var levelupSource in StaticDb.Instance.levelup )
            {
                if ( MMO.Client.Unity.Reseption.Rc.Instance.Xp >= levelupSource.Value.xp.Value )
                {
                    number = levelupSource.Key;
                }
            }

            int prevXp = StaticDb.Instance.levelup[number].xp.Value;
            // With no next level, neededXp stays equal to prevXp, and the bar shows full.
            int neededXp = StaticDb.Instance.levelup[number].xp.Value;

            StaticData.levelup storeLevelup;
            if ( StaticDb.Instance.levelup.TryGetValue( number + 1, out storeLevelup ) )
            {
                neededXp = storeLevelup.xp.Value;
            }
            
            int xp = MMO.Client.Unity.Reseption.Rc.Instance.Xp;
            // Xp is capped at the next threshold for display. With thresholds 100 and 250 and Xp
            // 160, the text reads "160 / 250" and the fill is (160 - 100) / 150 = 0.4.
            xp = xp >= neededXp ? neededXp : xp;
            m_xpValue.text = xp.ToString() + " / " + neededXp.ToString();

            m_xpFill.fillAmount = neededXp > prevXp ? (float)(xp - prevXp) / (float)(neededXp - prevXp) : 1f;

            m_levelName.text = StaticDb.Instance.levelup[number].name.Value;
        }


    }
}
