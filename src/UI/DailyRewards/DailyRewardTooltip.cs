/*
 * Shows the reward just received as its icon and count, and leaves the count blank for a single
 * item when hideWhenOne is set.
 */
using UI.DailyRewards;
using UnityEngine;
using UnityEngine.UI;

namespace UI.DailyRewards
{
    public class DailyRewardTooltip : MonoBehaviour
    {
        public Image m_icon;
        public Text m_count;

        public void FillData(Sprite icon, int count, bool hideWhenOne = false)
        {
            m_icon.sprite = icon;
            m_count.text = (count == 1 && hideWhenOne) ? string.Empty : count.ToString();
        }
    }
}
