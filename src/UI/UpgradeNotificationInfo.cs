/*
 * Fills an upgrade notice with the vehicle name from StaticDb and the upgrade type's icon and
 * localized name, and wires the close button to fade out the given ModalWindow.
 */
using UI.Arsenal;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class UpgradeNotificationInfo : MonoBehaviour
    {
        public Text m_tankName;
        public Image m_vehicleClass;
        public Image m_upgradeIcon;
        public Text m_upgradeName;

        public Button m_closeButton;

        /// <summary>
        /// Expected order is Armor, AttackPower, Tower, Speed, as GetUpgradeIcon indexes it.
        /// </summary>
        public Sprite[] m_upgradeSprites;

        ModalWindow m_modalWindow;
        public void Show( MMO.Common.Operations.EUpgradeType upgradeType, int vehicleId, ModalWindow window)
        {            
            var vehicle = StaticDb.Instance.vehicle[vehicleId];
            m_tankName.text = vehicle.name.Value;

            m_upgradeIcon.sprite = GetUpgradeIcon(upgradeType);
            m_upgradeName.text = UpgradesController.GetUpgradeName(upgradeType);

            // Stored so the close handler closes the window passed to the latest Show call.
            m_modalWindow = window;
            // Clearing first keeps repeated Show calls from stacking close handlers on one button.
            m_closeButton.onClick.RemoveAllListeners();
            m_closeButton.onClick.AddListener(() =>
                {
                    m_modalWindow.Close();
                });
        }

        Sprite GetUpgradeIcon(MMO.Common.Operations.EUpgradeType type)
        {
            switch (type)
            {
                case MMO.Common.Operations.EUpgradeType.Armor:
                    return m_upgradeSprites[0];
                case MMO.Common.Operations.EUpgradeType.AttackPower:
                    return m_upgradeSprites[1];
                case MMO.Common.Operations.EUpgradeType.Tower:
                    return m_upgradeSprites[2];
                case MMO.Common.Operations.EUpgradeType.Speed:
                    return m_upgradeSprites[3];
            }

            // Any other upgrade type gets no sprite.
            return null;
        }
    }
}
