/*
 * One entry in the respawn dialog's vehicle list. SetData stores the vehicle through the base view
 * and shows its factory sprite; the dialog wires the button and the selection marker.
 */
using StaticData;
using LevelObjects;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class VehicleRespawnSlot : UIView<vehicle>
    {
        public Image m_classIcon;
        public Image m_vehicleIcon;
        public Button m_slotButton;
        public Transform m_selectedContent;

        public override void SetData(vehicle data)
        {
            base.SetData(data);
            m_vehicleIcon.sprite = Factory.Instance.GetVehicleSprite(data);
        }
    }
}
