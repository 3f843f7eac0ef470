/*
 * One cell of the daily gift calendar: FillData shows the gift's icon, count and day number, marks
 * the cell taken or selected, and stores the localized name and description so the cell's button
 * can open the parent dialog's shared tooltip with them.
 */
using System;
using UI.Tooltip;
using UnityEngine;
using UnityEngine.UI;

namespace UI.DailyRewards
{
	public class DailyGiftView : MonoBehaviour
	{
        public Button m_showTooltipButton;
		public Image m_icon;
		public Text m_count;
		public Text m_position;
		public Transform m_takenOverlayContainer;
		public GameObject m_tooltipPrefab;
		/// <summary>
		/// Setting true shows the taken overlay; the property has no getter.
		/// </summary>
		public bool Taken
		{
			set {
				m_takenOverlayContainer.gameObject.SetActive(value);
			}
		}

        /// <summary>
        /// A selected cell gets a yellow background on its own Image, and any other cell gets
        /// white.
        /// </summary>
        public bool Selected
        {
            set {
                var background = GetComponent<Image>();
                background.color = value ? Color.yellow : Color.white;
            }
        }

	    private DailyRewardsDlg Parent { get; set; }

        private string Type { get; set; }
	    private string Name { get; set; }
        private string Description { get; set; }
        private int Position { get; set; }

        public void FillData(
			DailyRewardsDlg dlg,
			string giftType,
			int count,
	        string name,
			string description,
			int position,
			bool taken,
            bool selected = false
		)
		{
            Parent = dlg;
			m_icon.sprite = dlg.FindGiftSprite(giftType);
			m_count.text = count.ToString();
			m_position.text = position.ToString();
			Taken = taken;
		    Selected = selected;
		    Type = giftType;
		    // The tooltip title is the localized gift name followed by the count, e.g. name "Gold"
		    // and count 50 give "Gold 50".
		    Name = string.Format("{0} {1}", LocalizedText.GetText(name), count);
		    Description = LocalizedText.GetText(description);
		    Position = position;
            // The click handler reads this view's stored properties, so it shows the values from
            // the latest FillData call; the handler of an earlier call is removed first.
            m_showTooltipButton.onClick.RemoveAllListeners();
            m_showTooltipButton.onClick.AddListener(() => {
                dlg.m_Tooltip.gameObject.SetActive(true);
                var tooltip = dlg.m_Tooltip.FillTooltip<DailyGiftTooltip>(m_tooltipPrefab);
                tooltip.FillData(Parent.FindGiftSprite(Type), Name, Description, Position);
                dlg.m_Tooltip.Show();
            });
        }
	}
}
