/*
 * Shows the hangar's tank: the model of the chosen vehicle on the stand, or nothing for an empty
 * slot.
 */
using LevelObjects;
using UnityEngine;

namespace UI.Arsenal
{
    public class VehicleChanger : MonoBehaviour
    {
        public Transform m_stand;

        TankView m_view;

        public void ShowTank(int vehicleId)
        {
            HideTank();
            m_view = Factory.Instance.InstanceTankView(vehicleId, m_stand != null ? m_stand : transform);
            m_view.EnableParticles(false);
        }

        public void HideTank()
        {
            if (m_view != null)
                EntryPoint.AppEntry.DestroyGameObject(m_view.gameObject);
            m_view = null;
        }
    }
}
