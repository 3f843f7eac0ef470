/*
 * Shows one currency with its icon and the player's balance from Rc against a needed amount after
 * a slash; coins show Golds, otherwise cubes show Money.
 */
using MMO.Client.Unity.Reseption;
using UI.Arsenal;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class GameCurrencyInfo : MonoBehaviour
    {
        public Image m_currencyIcon;
        public Text m_nowCount;
        public Text m_needCount;

        public Sprite m_coinsSprite;
        public Sprite m_cubesSprite;

        public void Show(bool coins, int needCount)
        {
            m_currencyIcon.sprite = coins ? m_coinsSprite : m_cubesSprite;
            m_nowCount.text = coins ? Rc.Instance.Golds.ToString() : Rc.Instance.Money.ToString();
            m_needCount.text = " / " + needCount;
        }
    }
}
