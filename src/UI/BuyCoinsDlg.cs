/*
 * A currency shop dialog with two tabs. One tab sells money through in-app store SKUs, and the
 * other buys golds through a server request after checking the player's money. The parameterless
 * OnPressBuyMoney and OnPressBuyGold show one tab together with the button for switching to the
 * other. OnEnable fetches InAppBilling and its prices for the three SKUs, and OnPressBuyMoney(int)
 * uses that same instance, so the dialog must have been enabled first.
 */
using UnityEngine;
using MMO.Client.Unity.Reseption;
using MMO.Common;
using MMO.Common.Operations;
using MMO.Client.Unity.Operations;
using MMO.Client.Unity;
using UnityEngine.UI;
using Utils;

namespace UI {
	public class BuyCoinsDlg : MonoBehaviour 
	{
		public Text m_smallPrice;
		public Text m_mediumPrice;
		public Text m_bigPrice;

		public Transform m_buyMoneyDlg;
		public Transform m_buyGoldsDlg;

		public Transform m_buyMoneyBtn;
		public Transform m_buyGoldsBtn;

		private int m_iCount;
		private InAppBilling m_inapp;

		public void OnPressExit()
		{
			gameObject.SetActive (false);
		}
		public void OnPressBuyMoney()
		{
			m_buyMoneyDlg.gameObject.SetActive (true);
			m_buyGoldsDlg.gameObject.SetActive (false);

			m_buyMoneyBtn.gameObject.SetActive (false);
			m_buyGoldsBtn.gameObject.SetActive (true);
		}
		public void OnPressBuyGold()
		{
			m_buyMoneyDlg.gameObject.SetActive (false);
			m_buyGoldsDlg.gameObject.SetActive (true);

			m_buyMoneyBtn.gameObject.SetActive (true);
			m_buyGoldsBtn.gameObject.SetActive (false);
		}

		public void OnPressBuyGold(int iCount)
		{
			GoogleAnalytics.Client.SendEventHit("InApp", "TryBuyCoins", "TryBuyCoins", iCount);

			// Each known pack needs a minimum amount of money (for example, 2500 golds needs at
			// least 250), otherwise the money tab opens instead. Any other count skips these
			// checks.
			if(iCount == 2500 && Reseption.RcClient.Instance.Rc.Money < 250)
			{
				OnPressBuyMoney();
				return;
			}

			if(iCount == 7500 && Reseption.RcClient.Instance.Rc.Money < 650)
			{
				OnPressBuyMoney();
				return;
			}

			if(iCount == 25000 && Reseption.RcClient.Instance.Rc.Money < 2000)
			{
				OnPressBuyMoney();
				return;
			}

			// The gold tab is hidden before the request, and the whole dialog closes only on a
			// successful reply.
			m_buyGoldsDlg.gameObject.SetActive (false);
            Rc.Instance.TryBuyGold(iCount, (IOperationHandler handler, EOpRet retCode) =>
            {
                var response = (MMO.Client.Unity.Operations.Cl2Sv_BuyGolds.Handler)handler;
                if (response.Response.m_bSuccess)
                {
                    gameObject.SetActive(false);
                }
            });
		}

		public void OnPressBuyMoney(int iCount)
		{
			GoogleAnalytics.Client.SendEventHit("InApp", "TryBuyBoxes", "TryBuyBoxes", iCount);
			// Counts 1200 and 2500 map to the medium and big SKU; any other count falls back to
			// the small one.
			string sku = "cube.smallbox";
			if(iCount == 1200) sku = "cube.mediumbox";
			if(iCount == 2500) sku = "cube.bigbox";
			// A count of 888 is logged but returns before any purchase.
			if(iCount == 888) return;
			m_iCount = iCount;

			m_inapp.TryBuy(sku);
			// The dialog closes right after the store purchase starts, without waiting for its
			// outcome.
			gameObject.SetActive(false);
		}

		// Use this for initialization
		void OnEnable () 
		{
			m_inapp = InAppBilling.Instance;
			m_smallPrice.text = m_inapp.GetPriceStr("cube.smallbox");
			m_mediumPrice.text = m_inapp.GetPriceStr("cube.mediumbox");
			m_bigPrice.text = m_inapp.GetPriceStr("cube.bigbox");
		}
	}
}
