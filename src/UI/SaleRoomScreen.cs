/*
 * A scene that presents one sale vehicle, taken from Rc.Instance.SalesInfo, with its model and
 * money price. Buying first checks both the money price and the gold price against the player's
 * balances. If either falls short, it opens the currency purchase dialog inside this screen.
 * Otherwise it sends the purchase with the sale token and loads the hangar scene when the server
 * replies.
 */
using MMO.Client.Unity;
using MMO.Client.Unity.Reseption;
using UnityEngine;
using UnityEngine.UI;
using MMO.Client.Unity.Operations;
using MMO.Common.Operations;
using MMO.Common;

namespace UI
{
    public class SaleRoomScreen : MonoBehaviour
    {
        public Transform m_tankPivot;
        public Text m_price;
		public Transform m_buyMoneyDlgPref;

        private SalesInfo m_saleInfo;
        private LevelObjects.TankView m_view;
        
        public void OnPressExit()
        {
            Application.LoadLevel("MainHangar");
        }

        public void OnPressBuy()
        {
			GoogleAnalytics.Client.SendEventHit("SaleRoom", "PressBuy", "PressBuy", -1);
			if(StaticDb.Instance.vehicle[m_saleInfo.vehicleId].money_price.Value > Reseption.RcClient.Instance.Rc.Money || StaticDb.Instance.vehicle[m_saleInfo.vehicleId].gold_price.Value > Reseption.RcClient.Instance.Rc.Golds)
			{
				var dlg = Instantiate(m_buyMoneyDlgPref);
				dlg.SetParent(transform, false);
				return;
			}
            // The hangar is loaded on any reply, whether or not the purchase succeeded.
            Reseption.RcClient.Instance.Rc.TryBuyVehicle(m_saleInfo.vehicleId, string.Empty, string.Empty, m_saleInfo.token, (IOperationHandler handler, EOpRet retCode) =>
            {
                var response = (MMO.Client.Unity.Operations.TryBuyVehicle.Handler)handler;

                if (response.Response.m_bSuccess)
                {
                }
                
				Application.LoadLevel("MainHangar");
            });
        }

        void OnDestroy()
        {

        }

        void Start()
        {
            // The sale info is read once and cleared from the shared instance, so this screen
            // consumes it.
            m_saleInfo = MMO.Client.Unity.Reseption.Rc.Instance.SalesInfo;
            MMO.Client.Unity.Reseption.Rc.Instance.SalesInfo = null;

            // Without pending sale info, a fixed vehicle id is shown with an empty token.
            if (m_saleInfo == null)
            {
                m_saleInfo = new SalesInfo();
                m_saleInfo.token = string.Empty;
                m_saleInfo.vehicleId = 42;
            }

            m_view = LevelObjects.Factory.Instance.InstanceTankView(m_saleInfo.vehicleId, m_tankPivot);
            m_view.EnableParticles(false);

            // Only the money price is displayed, although the buy check also compares the gold
            // price.
            m_price.text = StaticDb.Instance.vehicle[m_saleInfo.vehicleId].money_price.Value.ToString();
        }
    }
}
