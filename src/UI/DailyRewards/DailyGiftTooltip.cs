/*
 * Fills a gift tooltip with an icon, a name, a description and a position line, putting the
 * position number into the localized GIFT.ENTER_COUNT format string.
 */
using UI.DailyRewards;
using UnityEngine;
using UnityEngine.UI;

namespace UI.DailyRewards
{
	public class DailyGiftTooltip : MonoBehaviour
    {
        public UnityEngine.UI.Image m_icon;
        public UnityEngine.UI.Text m_name;
        public UnityEngine.UI.Text m_description;
        public UnityEngine.UI.Text m_position;

        public void FillData(Sprite icon, string name, string description, int position)
        {
            // The format string needs a {0} placeholder, so position 3 yields its text with 3 in
            // that place.
            var positionObl = LocalizedText.GetText("GIFT.ENTER_COUNT");

            m_icon.sprite = icon;
            m_name.text = name;
            m_description.text = description;
            m_position.text = string.Format(positionObl, position);
        }
    }
}
