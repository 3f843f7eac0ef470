/*
 * Drives the daily login reward calendar. On enable it waits until the Rc session has bonuses,
 * then builds one DailyGiftView per bonus and marks the ones already taken. It then shows either a
 * countdown to the next claim, or the claim button with the next gift highlighted. A claim sends a
 * request to the server, and the result handler marks the claimed cell, closes the dialog through
 * the select-character screen and shows a reward tooltip. LastPickedGift, Bonuses and
 * AvaliablePickupGiftTime on Rc are the shared state read throughout.
 */
using System;
using System.Collections;
using System.Linq;
using UI.DailyRewards;
using UI.Extensions;
using UI.Tooltip;
using UnityEngine;
using UnityEngine.UI;
using Utils;

namespace UI.DailyRewards
{
	public class DailyRewardsDlg : MonoBehaviour
	{
	    public GameObject m_dailyGiftViewPrefab;
	    public GameObject m_textTooltipPrefab;
	    public GameObject m_giftRewardTooltipPrefab;
		public Transform m_giftsContainer;
	    public UI.Tooltip.Tooltip m_Tooltip;
	    public Transform m_dialogBody;
        public Transform m_timerContainer;
		public Button m_getGiftButton;
	    public Text m_nextCombination;
        public Text m_nextGiftTimer;
        public Transform m_process;
        public Sprite[] m_giftIcons;

		/// <summary>
		/// Cached on each enable and read by every other method.
		/// </summary>
		private MMO.Client.Unity.Reseption.Rc m_rc;

        /// <summary>
        /// Created on the first successful pickup and reused after that.
        /// </summary>
        private UI.Tooltip.Tooltip m_rewardTooltip;

		/// <summary>
		/// The progress indicator stays on until FillView runs, and the claim button stays hidden
		/// while bonuses have not arrived.
		/// </summary>
		private void OnEnable()
		{
			m_process.gameObject.SetActive(true);
			m_rc = Reseption.RcClient.Instance.Rc;
			if (m_rc.Bonuses == null)
			{
				m_getGiftButton.gameObject.SetActive(false);

				StartCoroutine(
					WaitForUpdateBonuses()
				);

				return;
			}

			FillView();
		}
		/// <summary>
		/// Checks once per frame until bonuses appear, then builds the view.
		/// </summary>
		private IEnumerator WaitForUpdateBonuses()
		{
			while (m_rc.Bonuses == null)
			{
				yield return null;
			}
			FillView();
		}

		/// <summary>
		/// Rebuilds the grid from scratch, so it can run again after a cooldown rejection. Cells
		/// whose index is below LastPickedGift show as taken, e.g. LastPickedGift 3 marks days 1 to
		/// 3.
		/// </summary>
		private void FillView()
		{
			m_process.gameObject.SetActive(false);
			m_giftsContainer.ClearContainer();
            FitBonuses();
			m_giftsContainer.FillContainer<MMO.Common.Operations.DailyBonus, DailyGiftView>(m_rc.Bonuses, m_dailyGiftViewPrefab, (bonus, view, i) => {
                var position = i + 1;
				// Each bonus's gift is looked up in Gifts by gift_id to get its type, name and
				// description.
				var gift = m_rc.Gifts.Find(g => g.id == bonus.gift_id);
				view.FillData(this, gift.type, bonus.count, gift.name, gift.description, position, (i < m_rc.LastPickedGift));
			});

		    var now = DateTime.UtcNow;
		    // The reload label shows the days left in the current UTC month, e.g. 30 - 10 = 20 on
		    // the 10th of a 30-day month.
		    m_nextCombination.text = string.Format(
                LocalizedText.GetText("GIFT.DAILY_BONUS.RELOAD"),
                DateTime.DaysInMonth(now.Year, now.Month) - now.Day
            );

		    // When every bonus has been picked there is nothing left to claim, so neither the
		    // button nor the timer is shown.
		    if (m_rc.LastPickedGift == m_rc.Bonuses.Count)
		    {
                m_getGiftButton.gameObject.SetActive(false);
                m_timerContainer.gameObject.SetActive(false);
                return;
		    }
            CheckForCooldown();
        }

        /// <summary>
        /// Sizes square grid cells so that five fit across the container: a width of 600 with
        /// padding 10 on each side and spacing 5 gives (600 - 20 - 4*5) / 5 = 112.
        /// </summary>
        private void FitBonuses()
        {
            var rTransform = m_giftsContainer.GetComponent<RectTransform>();
            var grid = m_giftsContainer.GetComponent<GridLayoutGroup>();

            var totalWidth = rTransform.rect.width;
            var count = 5;

            var width = (totalWidth - grid.padding.left - grid.padding.right - (count - 1) * grid.spacing.x) / count;
            grid.cellSize = new Vector2(width, width);
        }

        /// <summary>
        /// isTimeToPlay is true while the current UTC time is still before the next allowed pickup.
        /// In that case the countdown runs; otherwise the button shows and the next gift is
        /// highlighted.
        /// </summary>
        private void CheckForCooldown()
        {
            var nowUtc = DateTime.UtcNow;
            var avaliablePickupDate = m_rc.AvaliablePickupGiftTime;
            var isTimeToPlay = nowUtc < avaliablePickupDate;

            m_getGiftButton.gameObject.SetActive(!isTimeToPlay);
            m_timerContainer.gameObject.SetActive(isTimeToPlay);
            
            if (isTimeToPlay)
            {
                StartCoroutine(UpdateGiftCooldown());
            }
            else
            {
                StartCoroutine(SelectCurrentGift());
            }
        }

	    /// <summary>
	    /// Refreshes the countdown text once a second until the pickup time passes, then switches
	    /// to the claim button and highlights the next gift.
	    /// </summary>
	    private IEnumerator UpdateGiftCooldown()
	    {
            var deltaTime = m_rc.AvaliablePickupGiftTime - DateTime.UtcNow;
            m_nextGiftTimer.text = TimeUtils.TimeSpanToFormatString(deltaTime, true);
            

            while (DateTime.UtcNow < m_rc.AvaliablePickupGiftTime)
            {
                yield return new WaitForSeconds(1f);
                deltaTime = m_rc.AvaliablePickupGiftTime - DateTime.UtcNow;
                m_nextGiftTimer.text = TimeUtils.TimeSpanToFormatString(deltaTime, true);
            }

            m_getGiftButton.gameObject.SetActive(true);
            m_timerContainer.gameObject.SetActive(false);
            StartCoroutine(SelectCurrentGift());
        }

        /// <summary>
        /// Highlights the cell at index LastPickedGift, the first one not yet taken. It is skipped
        /// when every gift is taken, because that index would be past the last child.
        /// </summary>
        private IEnumerator SelectCurrentGift()
	    {
	        if (m_rc.LastPickedGift == m_rc.Bonuses.Count)
	        {
	            yield break;
	        }

	        yield return null;
            var giftView = m_giftsContainer.GetChild(m_rc.LastPickedGift).GetComponent<DailyGiftView>();
            giftView.Selected = true;
	    }
        
        /// <summary>
        /// The progress indicator stays on until OnPickupResult arrives.
        /// </summary>
        public void OnTryPickupGift()
	    {
	        m_process.gameObject.SetActive(true);
            MMO.Client.Unity.Operations.Cl2Rc_TryToPickupDailyBonus.SendRequest(m_rc, OnPickupResult);
	    }

        private void OnPickupResult(MMO.Common.IOperationHandler opHandler, MMO.Common.EOpRet opResult)
        {
            m_process.gameObject.SetActive(false);
            var op = (MMO.Client.Unity.Operations.Cl2Rc_TryToPickupDailyBonus.Handler)opHandler;
            var operationResult = op.Response.m_result;
            // A cooldown rejection rebuilds the whole view from the current Rc state.
            if (operationResult == MMO.Common.Operations.EPickupDailyResult.CooldownNotExpired)
            {
                FillView();
                return;
            }

            // Complete hides the claim button and the timer text and leaves the grid unchanged.
            if (operationResult == MMO.Common.Operations.EPickupDailyResult.Complete)
            {
                m_getGiftButton.gameObject.SetActive(false);
                m_nextGiftTimer.gameObject.SetActive(false);
                return;
            }

            // Any other result is handled as a successful claim, and the cell at LastPickedGift -
            // 1 is marked taken.
            var giftView = m_giftsContainer.GetChild(m_rc.LastPickedGift - 1).GetComponent<DailyGiftView>();
            giftView.Taken = true;

            var selectScreen = transform.root.GetComponent<SelectCharacterScreen>();
            selectScreen.OnPressCloseDailyRewardsBtn();

            if (m_rewardTooltip == null)
            {
                m_rewardTooltip = Instantiate(m_giftRewardTooltipPrefab).GetComponent<UI.Tooltip.Tooltip>();
                m_rewardTooltip.transform.SetParent(selectScreen.transform, false);
            }

            var content = m_rewardTooltip.GetContent<DailyRewardTooltip>();

            // The count is parsed back from the cell's text, which FillData set with
            // count.ToString().
            content.FillData(giftView.m_icon.sprite, int.Parse(giftView.m_count.text));
            UI.Tooltip.Tooltip.Show(m_rewardTooltip);
        }

        public void OnShowInfoTooltip()
        {
            m_Tooltip.FillTooltip(m_textTooltipPrefab);
            UI.Tooltip.Tooltip.Show(m_Tooltip);
        }

        /// <summary>
        /// Matches an icon whose sprite name equals the gift type, and returns null when none
        /// matches.
        /// </summary>
        public Sprite FindGiftSprite(string giftType)
        {
            return m_giftIcons.FirstOrDefault(icon => icon.name == giftType);
        }
    }
}
