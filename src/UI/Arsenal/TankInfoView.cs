/*
 * Fills the tank info panel from a vehicle record and an item record: name, a localized level
 * label, and one CharacteristicView per stat. Armor comes from hardness, damage from the gun
 * upgrade, attack speed from the tower upgrade, and speed from the engine upgrade.
 */
using StaticData;
using UI;
using UI.MiniMap;
using UnityEngine;
using UnityEngine.UI;

namespace UI.Arsenal
{
    public class TankInfoView : MonoBehaviour
    {
        public Text m_tankName;
        public Text m_tankLevel;
        public Image m_tankClass;

        public CharacteristicView m_armor;
        public CharacteristicView m_damage;
        public CharacteristicView m_attackSpeed;
        public CharacteristicView m_velocity;

        public void UpdateView(vehicle vehicle, item item)
        {
            m_tankName.text = vehicle.name.Value;
            m_tankLevel.text = LocalizedText.GetText("LABLE.LEVEL") + " " + vehicle.level.Value;

            // Upgrade values below zero are shown as their absolute value minus one: -3 shows 2,
            // -1 shows 0, and 4 stays 4.
            m_armor.UpdateView((item.upgrade_armor.Value < 0 ? Mathf.Abs(item.upgrade_armor.Value) - 1 : item.upgrade_armor.Value),
                       MMO.Common.Operations.EUpgradeType.Armor,
                       vehicle.hardness.Value);

            m_damage.UpdateView((item.upgrade_gun.Value < 0 ? Mathf.Abs(item.upgrade_gun.Value) - 1 : item.upgrade_gun.Value),
                      MMO.Common.Operations.EUpgradeType.Damage,
                      vehicle.damage.Value);

            m_attackSpeed.UpdateView((item.upgrade_tower.Value < 0 ? Mathf.Abs(item.upgrade_tower.Value) - 1 : item.upgrade_tower.Value),
                         MMO.Common.Operations.EUpgradeType.AttackSpeed,
                         vehicle.attackspeed.Value);
            m_velocity.UpdateView((item.upgrade_engine.Value < 0 ? Mathf.Abs(item.upgrade_engine.Value) - 1 : item.upgrade_engine.Value),
                       MMO.Common.Operations.EUpgradeType.Speed,
                       vehicle.speed.Value);
        }
    }
}
