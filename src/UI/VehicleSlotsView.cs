/*
 * Manages the hangar's row of four slot cards. Start creates all four and hides the ones beyond
 * the buy slot. It shows the buy card at the first free index and a vehicle card for each owned
 * slot, then listens for slot changes. Clicking a vehicle or empty card stores that index in
 * HangarController.SelectedSlot, moves the selection marker and raises OnChangedSlot. Buying a
 * slot checks Money against the fixed price, sends a request and refreshes the cards when the
 * reply arrives.
 */
using Core;

using MMO.Client.Unity;
using MMO.Client.Unity.Operations;

using Reseption;

using Service;

using StaticData;

using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;


namespace UI
{
    public class VehicleSlotsView : MonoBehaviour
    {
        private const int c_slots = 4;
        private const int c_slotPrice = 200;

        public Transform m_slotsContainer;

        public GameObject m_slotPrefab;

        private VehicleSlotView[] m_slots;

        /// <summary>
        /// Raised after the player selects a slot, once HangarController.SelectedSlot and the
        /// markers are updated.
        /// </summary>
        public Action OnChangedSlot;

        void Awake() {


        }

        void Start()
        {
            var vehiclesSlots = RcClient.Instance.Rc.VehicleSlots;

            // For example, 1 owned slot gives 4 - 1 - 1 = 2 hidden slots; 3 or 4 owned give 0
            // after the clamp.
            int numberOfDeactivatedSlots = Mathf.Clamp( c_slots - vehiclesSlots.Count - 1, 0, c_slots );

            CreateSlots();
            DeactivateSlots( numberOfDeactivatedSlots );
            ActiveBuySlot( vehiclesSlots );
            ActiveVehicleSlots( vehiclesSlots );

            RcClient.Instance.Rc.OnSlotChanged += OnChangedSlotHandler;

        }

        void OnDestroy() {
            RcClient.Instance.Rc.OnSlotChanged -= OnChangedSlotHandler;
        }
        /// <summary>
        /// A refresh only shows slots and never hides any.
        /// </summary>
        private void OnChangedSlotHandler()
        {
            var vehiclesSlots = RcClient.Instance.Rc.VehicleSlots;
            ActiveBuySlot(vehiclesSlots);
            ActiveVehicleSlots(vehiclesSlots);
        }

        void CreateSlots()
        {
            m_slots = new VehicleSlotView[ c_slots ];

            for ( int i = 0; i < c_slots; i++ )
            {
                var slotObj = GameObject.Instantiate( m_slotPrefab );
                slotObj.transform.SetParent( m_slotsContainer, false );

                m_slots[ i ] = slotObj.GetComponent<VehicleSlotView>();

                m_slots[ i ].m_buyButton.onClick.RemoveAllListeners();
                // Every slot's buy button calls the same OnBuySlot, whichever slot was clicked.
                m_slots[ i ].m_buyButton.onClick.AddListener( OnBuySlot );
            }
        }

        /// <summary>
        /// Hides slots from the last one down. When given 0, the counter goes negative and never
        /// equals 0, so all four are hidden. The buy and vehicle calls that follow in Start show
        /// the needed ones again.
        /// </summary>
        void DeactivateSlots( int deactivatedSlots )
        {

            for ( int i = c_slots - 1; i >= 0; i-- )
            {
                m_slots[ i ].Hide();
                deactivatedSlots--;
                if ( deactivatedSlots == 0 )
                {
                    break;
                }
            }
        }

        void ActiveBuySlot( List<int> slots )
        {

            // With all slots owned there is no buy card, and the index c_slots would be out of
            // range.
            if ( slots.Count >= c_slots )
            {
                return;
            }

            // The buy card sits right after the owned slots: with 2 owned it is slot 2.
            var buySlot = slots.Count;

            m_slots[ buySlot ].Show();
            m_slots[ buySlot ].ShowBuy();
        }


        void ActiveVehicleSlots( List<int> slots )
        {
            for ( int i = 0; i < slots.Count; i++ )
            {
                int vehicleId = slots[i];

                // An id not found in the static data shows the slot as empty.
                vehicle vehicle = StaticDb.Instance.vehicle.ContainsKey(vehicleId) 
                                  ? StaticDb.Instance.vehicle[vehicleId] 
                                  : null;
                // Each closure captures its own copy, since i has moved on by the time a click
                // happens.
                int slotNumber = i;
                m_slots[i].Show();
                m_slots[i].ShowVehicle(vehicle);
                
                // The marker is only turned on here; selecting another slot turns the others off.
                if (HangarController.SelectedSlot == i)
                {
                    m_slots[i].m_selectContent.gameObject.SetActive(true);
                }

                var maskContentButton   = m_slots[i].m_vehicleContent.parent.GetComponent<Button>();
                var emptyContentButton  = m_slots[i].m_emptyContent.GetComponent<Button>();

                // This method runs again on each slot change and purchase, so old listeners are
                // removed to avoid duplicate calls.
                maskContentButton.onClick.RemoveAllListeners();
                emptyContentButton.onClick.RemoveAllListeners();

                Action selectSlot = () => {
                    HangarController.SelectedSlot = slotNumber;
                    foreach ( var slot in m_slots )
                    {
                        slot.m_selectContent.gameObject.SetActive( false );
                    }
                    
                    m_slots[slotNumber].m_selectContent.gameObject.SetActive( true );

                    if ( OnChangedSlot != null )
                    {
                        OnChangedSlot();
                    }
                };

                maskContentButton.onClick.AddListener(
                    () =>
                    {
                        selectSlot();
                        
                    }
                    );

                emptyContentButton.onClick.AddListener(
                    () =>
                    {
                        selectSlot();

                    }
                    );

                
                
            }
        }

        /// <summary>
        /// HangarController.SelectedSlot must lie in 0–3 or the array index throws.
        /// </summary>
        public void UpdateSlots() {
            foreach ( var slot in m_slots )
            {
                slot.m_selectContent.gameObject.SetActive(false);
            }


            m_slots[ HangarController.SelectedSlot ].m_selectContent.gameObject.SetActive( true );

        }

        public void OnBuySlot() {
            // Money is compared with c_slotPrice before anything is sent, so a short balance only
            // shows the lack-of-funds dialog.
            if ( RcClient.Instance.Rc.Money < c_slotPrice )
            {
                UIManager.Instance().ShowDialogOfLackCubes(c_slotPrice);
                return;
            }

            UIManager.Instance().ShowProcess();

            // The reply callback hides the progress indicator and refreshes the buy and vehicle
            // cards without checking ret.
            Cl2Rc_TryToBuySlot.SendRequest( 
                    RcClient.Instance.Rc,
                    StaticDb.Instance.set_type[ 1 ].name.Value,
                    ( handler, ret ) =>
                    {
                        UIManager.Instance().HideProcess();

                        var vehiclesSlots = RcClient.Instance.Rc.VehicleSlots;
                        ActiveBuySlot( vehiclesSlots );
                        ActiveVehicleSlots( vehiclesSlots );

                    }
                    );
        }
    }
}
