/*
 * Drives one weapon button on the battle HUD. m_type picks the main or alternate weapon, whose
 * ammo count, icon and cooldown are refreshed every frame. OnActivate triggers the alternate
 * attack whatever m_type is set to.
 */
using UnityEngine;
using Core;
using UnityEngine.UI;
using MMO.Client.Unity.Items;

namespace UI
{
    public class LocalPlayerWeaponSlot : MonoBehaviour
    {
        public Text          m_bulletsCount;

        public Image         m_icon;
        public Image         m_cooldown;

        public EWeaponType  m_type;

        void Start()
        {
        }

        public void OnActivate()
        {
            if (Game.Instance.Rules.LocalPlayer != null)
            {
                Game.Instance.Rules.LocalPlayer.TryAltAttack();
            }
        }

        void Update()
        {
            if (m_type == EWeaponType.MAIN && Game.Instance.Rules.LocalPlayer != null)
            {
                // The local player's Item is used as MyItem to read its weapons.
                var item = Game.Instance.Rules.LocalPlayer.Item as MyItem;
                
                // A MaxBulletsCount of 0 or less shows no number.
                if (item.CurrWeapon.MaxBulletsCount > 0)
                {
                    m_bulletsCount.text = item.CurrWeapon.CurrBulletsCount.ToString();
                }
                else
                {
                    m_bulletsCount.text = string.Empty;
                }

                m_icon.sprite = LevelObjects.Factory.Instance.GetWeaponSprite(item.CurrWeapon.Id);
                // The fill is inverted: a CooldownProgress of 0.25 shows 0.75.
                m_cooldown.fillAmount = 1 - item.CurrWeapon.CooldownProgress;
            }
            else if (m_type == EWeaponType.ALT && Game.Instance.Rules.LocalPlayer != null)
            {
                var item = Game.Instance.Rules.LocalPlayer.Item as MyItem;
                
                // Without an alternate weapon, the icon and count are hidden while the cooldown
                // image keeps its last fill.
                if (item.AltWeapon == null)
                {
                    m_icon.gameObject.SetActive(false);
                    m_bulletsCount.gameObject.SetActive(false);

                    return;
                }
                
                if (item.AltWeapon.MaxBulletsCount > 0)
                {
                    m_bulletsCount.text = item.AltWeapon.CurrBulletsCount.ToString();
                }
                else
                {
                    m_bulletsCount.text = string.Empty;
                }

                // These are shown again each frame so the slot reappears once an alternate weapon
                // is present.
                m_icon.gameObject.SetActive(true);
                m_bulletsCount.gameObject.SetActive(true);

                m_icon.sprite = LevelObjects.Factory.Instance.GetWeaponSprite(item.AltWeapon.Id);
                m_cooldown.fillAmount = 1 - item.AltWeapon.CooldownProgress;
            }

        }
    }
}
