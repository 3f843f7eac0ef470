/*
 * Shows one hangar slot card in one of three states: a buy offer, a vehicle, or an empty slot.
 * Show and Hide change only the CanvasGroup alpha that Awake looks up, so the object itself stays
 * active.
 */
using MMO.Client.Unity.Operations;

using Reseption;

using Service;

using StaticData;


using UI.Extensions;

using UnityEngine;
using UnityEngine.UI;


namespace UI
{
    public class VehicleSlotView : MonoBehaviour
    {
        public Transform m_buyContent;
        public Transform m_vehicleContent;
        public Transform m_emptyContent;
        public Transform m_selectContent;

        public Button m_buyButton;

        public GameObject m_vehicleInfoView;

        private CanvasGroup m_canvasGroup;

        /// <summary>
        /// A CanvasGroup on the same object is needed before Show or Hide is called.
        /// </summary>
        void Awake()
        {
            m_canvasGroup = GetComponent<CanvasGroup>();
        }

        public void Show()
        {
            m_canvasGroup.alpha = 1;
        }

        public void Hide()
        {
            m_canvasGroup.alpha = 0;
        }

        public void ShowBuy()
        {
            m_buyContent.gameObject.SetActive(true);
            // The parent of m_vehicleContent is the object toggled for the vehicle state; its
            // Button is used by VehicleSlotsView.
            m_vehicleContent.parent.gameObject.SetActive(false);
            m_emptyContent.gameObject.SetActive(false);
        }

        public void ShowVehicle( vehicle vehicle )
        {
            // A null vehicle, such as an id missing from the static data, shows the empty state.
            if ( vehicle == null ) {
                m_emptyContent.gameObject.SetActive(true);
                m_buyContent.gameObject.SetActive(false);
                m_vehicleContent.parent.gameObject.SetActive(false);
                return;
            }

            m_emptyContent.gameObject.SetActive(false);
            m_buyContent.gameObject.SetActive(false);
            m_vehicleContent.parent.gameObject.SetActive(true);

            // The previous short view is removed before a new one is added, so repeated calls
            // leave one view.
            m_vehicleContent.transform.ClearContainer();
			m_vehicleContent.transform.AddToContainer<vehicle, VehicleInfoShortView>(vehicle, m_vehicleInfoView, ( vehicleData, view ) => {
                view.SetData( vehicleData );
            } );

        }
    }
}
