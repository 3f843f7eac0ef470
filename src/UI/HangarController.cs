/*
 * Controls the hangar screen. It shows the vehicle in the selected slot and updates it on slot
 * changes from both the slot view and the Rc session. It also switches the layout between the main
 * view, the upgrade panel and the vehicle list. The selected slot index is saved in PlayerPrefs
 * and shared through static properties.
 */
using System.Collections;
using UI.Extensions;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
	public class HangarController : MonoBehaviour
	{
	    public UI.Arsenal.VehicleChanger m_vehicleChanger;
	    public VehicleSlotsView m_slots;
		public UI.Arsenal.UpgradesController m_upgradeController;
		public VehicleLevelListContoller m_vehicleLevelController;
        public Transform m_attackContainer;
        public Transform m_extraContainer;
		public Button m_upgradeButton;
        public Button m_changeSlotButton;
        public Button m_backButton;

        /// <summary>
        /// Stored under SelectedHangarSlot and clamped to 0..3 on write, so setting 5 stores 3 and
        /// setting -1 stores 0.
        /// </summary>
        public static int SelectedSlot
		{
			get { return PlayerPrefs.GetInt("SelectedHangarSlot", 0); }
			set { 
				value = Mathf.Clamp (value, 0, 3);
				PlayerPrefs.SetInt("SelectedHangarSlot", value); 
			}
		}
		/// <summary>
		/// Falls back to slot 0 when the saved index is not below the slot count, e.g. saved slot 3
		/// with two slots returns VehicleSlots[0].
		/// </summary>
		public static int CurrentVehicleId 
		{
			get { 
				if (SelectedSlot >= Reseption.RcClient.Instance.Rc.VehicleSlots.Count) {
					return Reseption.RcClient.Instance.Rc.VehicleSlots [0];
				}
				return Reseption.RcClient.Instance.Rc.VehicleSlots [SelectedSlot];
			}
		}


		void Start()
		{
			StartCoroutine(StartCor());
		}
        /// <summary>
        /// Unsubscribes only from the sources that are still present at teardown.
        /// </summary>
        void OnDestroy()
        {
            if (Reseption.RcClient.Instance != null)
            {
                Reseption.RcClient.Instance.Rc.OnSlotChanged -= OnChangedSlot;
            }
            if (m_slots != null)
            {
                m_slots.OnChangedSlot -= OnChangedSlot;
            }
        }

        /// <summary>
        /// The handlers are attached first, and the first vehicle is shown one frame later.
        /// </summary>
        IEnumerator StartCor()
		{
			m_slots.OnChangedSlot += OnChangedSlot;
			Reseption.RcClient.Instance.Rc.OnSlotChanged += OnChangedSlot;
            yield return null;
			SelectVehicle();			
		}

		void OnChangedSlot()
		{
			SelectVehicle();
		}

        /// <summary>
        /// Upgrade mode also hides the slot view, while the slot-change mode below keeps it
        /// visible.
        /// </summary>
        public void OnUpgradeButton()
        {
			m_slots.gameObject.SetActive(false);
            m_attackContainer.gameObject.SetActive(false);
            m_upgradeButton.gameObject.SetActive(false);
            m_changeSlotButton.gameObject.SetActive(false);
            m_extraContainer.gameObject.SetActive(false);
            m_backButton.gameObject.SetActive(true);
            m_upgradeController.gameObject.SetActive(true);
        }

		public void OnChangeSlotsButton()
		{
			m_attackContainer.gameObject.SetActive(false);
			m_upgradeButton.gameObject.SetActive(false);
			m_changeSlotButton.gameObject.SetActive(false);
			m_extraContainer.gameObject.SetActive(false);
			m_backButton.gameObject.SetActive(true);
			m_vehicleLevelController.gameObject.SetActive(true);
		}

        public void OnAttackButton()
        {
			
        }
		public void Back()
		{
			m_slots.gameObject.SetActive(true);
			m_attackContainer.gameObject.SetActive(true);
			m_upgradeButton.gameObject.SetActive(true);
			m_changeSlotButton.gameObject.SetActive(true);
			m_extraContainer.gameObject.SetActive(true);
			m_backButton.gameObject.SetActive(false);
			m_upgradeController.gameObject.SetActive(false);
			m_vehicleLevelController.gameObject.SetActive(false);
		}

        /// <summary>
        /// A negative vehicle id is handled as an empty slot: the tank is hidden and the upgrade
        /// button is disabled.
        /// </summary>
        void SelectVehicle()
		{
			var vehId = CurrentVehicleId;

			if (vehId >= 0)
			{
				m_vehicleChanger.ShowTank(vehId);
				m_upgradeButton.interactable = true;
			}
			else
			{
				m_vehicleChanger.HideTank();
				m_upgradeButton.interactable = false;
			}
		}

		public	void ChangeSlot()
		{
			SelectVehicle ();
			m_slots.UpdateSlots ();
		}
	}
}
