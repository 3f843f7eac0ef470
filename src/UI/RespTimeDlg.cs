/*
 * The respawn dialog, shown while the player waits to respawn. It counts down a timer, shows the
 * player's money, and lets the player request a respawn. When more than one vehicle slot is
 * filled, it lists those vehicles so the player can switch between them. SlotMapper turns a
 * position in that compact list back into the index in the full VehicleSlots list, which is the
 * form HangarController.SelectedSlot uses. Choosing a vehicle or respawning disables the respawn
 * button until the server replies.
 */
using System.Linq;
using UI.Extensions;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using MMO.Common.Utils;
using MMO.Client.Unity;
using MMO.Client.Unity.Reseption;
using MMO.Client.Unity.Operations;
using MMO.Common.Operations;
using MMO.Common;
using UnityEngine.UI;

namespace UI
{
    public class RespTimeDlg : MonoBehaviour
    {
        public Text m_text;
        public Text m_moneyText;
        public Button m_respawnButton;
        public Transform m_vehiclesContainer;
        public GameObject m_slotPrefab;

        /// <summary>
        /// Built on first use and kept for the life of this component, so it reflects VehicleSlots
        /// as they were at that moment.
        /// </summary>
        private Dictionary<int, int> m_slotMapper = null;

        private int Money { get { return Reseption.RcClient.Instance.Rc.Money; } }

        /// <summary>
        /// Any positive balance enables the respawn button; a zero or negative balance leaves it
        /// disabled.
        /// </summary>
        private bool HasEnoughtMoney { get { return Money > 0; } }

        private Dictionary<int, int> SlotMapper
        {
            get
            {
                if (m_slotMapper == null)
                {
                    m_slotMapper = new Dictionary<int, int>();
                    int counter = 0;
                    // Example: VehicleSlots {5, 0, 7} gives the map {0→0, 1→2}. Empty slots (0 or
                    // less) are skipped, so list positions stay contiguous.
                    for (int i = 0; i < Reseption.RcClient.Instance.Rc.VehicleSlots.Count; i++)
                    {
                        if (Reseption.RcClient.Instance.Rc.VehicleSlots[i] > 0)
                        {
                            m_slotMapper.Add(counter, i);
                            counter++;
                        }
                    }
                }

                return m_slotMapper;
            }
        }

        private void OnEnable()
        {
            m_moneyText.text = Money.ToString();
            m_respawnButton.interactable = HasEnoughtMoney;
            ShowVehicleSlots();
        }

        private void ShowVehicleSlots()
        {
            var validSlots = Reseption.RcClient.Instance.Rc.VehicleSlots.Where(vehicleSlot => vehicleSlot > 0).ToList();

            // With one filled slot or none there is nothing to choose, so the list is hidden and
            // its contents are left as they were.
            m_vehiclesContainer.gameObject.SetActive(validSlots.Count > 1);

            if (validSlots.Count > 1)
            {
                m_vehiclesContainer.ClearContainer();

                m_vehiclesContainer.FillContainer(validSlots, m_slotPrefab, (int vehicleId, VehicleRespawnSlot view, int index) =>
                {
                    view.SetData(StaticDb.Instance.vehicle[vehicleId]);
                    // Copied so that each button's listener passes its own list position.
                    var slotIndex = index;
                    // Highlights the entry whose full-list index equals the currently selected
                    // slot.
                    view.m_selectedContent.gameObject.SetActive(RemapSlot(index) == HangarController.SelectedSlot);
                    view.m_slotButton.onClick.AddListener(() => OnChangeVehicle(slotIndex));
                });
            }
        }

        private void OnChangeVehicle(int slotIndex)
        {
            // Stores the full-list index, not the list position that was clicked.
            HangarController.SelectedSlot = RemapSlot(slotIndex);
            m_vehiclesContainer.ForEach<VehicleRespawnSlot>((VehicleRespawnSlot slot, int index) =>
            {
                slot.m_selectedContent.gameObject.SetActive(index == slotIndex);
            });

            // The button stays disabled until the server answers the change request, and the
            // callback re-enables it, whatever the result, if there is money enough.
            m_respawnButton.interactable = false;
            MMO.Client.Unity.Operations.Cl2Sv_TryToChangeVehicle.SendRequest(Core.Game.Instance.NetGame, HangarController.CurrentVehicleId, (IOperationHandler handler, EOpRet ret) =>
            {
                m_respawnButton.interactable = HasEnoughtMoney;
            });
        }

        public void ShowTimer(int iCount)
        {
            StartCoroutine(AnimateTimer(iCount));
        }

        /// <summary>
        /// Example: an iCount of 3 shows 3, 2 and 1 one second apart, then hides the dialog. An
        /// iCount of 0 or less still shows its value for one second before hiding.
        /// </summary>
        private IEnumerator AnimateTimer(int iCount)
        {
            while (true)
            {
                m_text.text = iCount.ToString();
                yield return new WaitForSeconds(1);
                iCount--;
                if (iCount <= 0)
                {
                    break;
                }
            }

            gameObject.SetActive(false);
        }

        // Update is called once per frame
        void Update()
        {
        }

        public void OnRespawn()
        {
            m_respawnButton.interactable = false;
            // On the server's reply, whatever its result, the dialog is hidden.
            MMO.Client.Unity.Operations.Cl2Sv_TryToRespawn.SendRequest(Core.Game.Instance.NetGame, (IOperationHandler handler, EOpRet result) =>
            {
                StopCoroutine("AnimateTimer");
                gameObject.SetActive(false);
            });
        }

        /// <summary>
        /// Throws KeyNotFoundException for a position beyond the number of filled slots.
        /// </summary>
        private int RemapSlot(int slotIndex)
        {
            return SlotMapper[slotIndex];
        }
    }
}
