/*
 * Fills a vehicle card from static vehicle data and the player's owned items, then chooses between
 * a buy button and a load-into-slot button. SetData fills the labels and the four characteristic
 * bars, using the owned item's upgrade levels when one exists, and ends with CheckForPrice. Owned
 * vehicles show the load button only when no slot holds them yet. Unowned ones show a price in the
 * currency with the larger price, enabled only at a sufficient player level. OnBuyVehicle checks
 * the balance before sending a purchase request, and OnChangeSlot sends the vehicle to the
 * selected hangar slot. Both show a process indicator and close the current modal window on reply,
 * a purchase only on success.
 */
using MMO.Client.Unity.Operations;
using MMO.Client.Unity.Reseption;
using System.Linq;
using UI;
using UI.Arsenal;
using UnityEngine;
using UnityEngine.UI;
using MMO.Common.Operations;
using GoogleAnalytics;

namespace UI
{
    public class VehicleInfoView : UIView<StaticData.vehicle>
    {
        public Image m_classIcon;
        public Text m_nameText;
        public Text m_levelText;
        public Image m_vehicleIcon;
        public Text m_descriptionText;

        public CharacteristicView m_armor;
        public CharacteristicView m_damage;
        public CharacteristicView m_attackSpeed;
        public CharacteristicView m_velocity;

        public Button m_priceButton;
        public Button m_loadButton;
        public Image m_coinsIcon;
        public Image m_cubesIcon;
        public Text m_priceText;
        /// <summary>
        /// Starts at key 1 and takes the key of the last levelup entry, in enumeration order, whose
        /// xp threshold the player's Xp reaches, then parses that entry's name as the level.
        /// Entries keyed 1, 2, 3 at 0, 100, 250 xp with Xp 180 give key 2.
        /// </summary>
        private int PlayerLevel
        {
            get
            {
                // Player level always from XP
                long iCurrLevel = 1;
                foreach( var levelUpData in StaticDb.Instance.levelup )
                {
                    if (Reseption.RcClient.Instance.Rc.Xp >= levelUpData.Value.xp.Value)
                        iCurrLevel = levelUpData.Key;
                }

                return int.Parse(StaticDb.Instance.levelup[iCurrLevel].name.Value);
            }
        }

        public override void SetData(StaticData.vehicle data)
        {
            base.SetData(data);

            // Null when the player owns no item for this vehicle.
            var item = Reseption.RcClient.Instance.Rc.Items.FirstOrDefault(i => i.vehicle_id.Value == data.id.Value);

            string strLvl = LocalizedText.GetText("LABLE.VEHICLE_LIST.LEVEL");
            m_levelText.text = data.level.Value.ToString() + " " + strLvl.ToLower();
            m_nameText.text = data.name.Value;
            m_vehicleIcon.sprite = LevelObjects.Factory.Instance.GetVehicleSprite(data);

            if (item == null)
            {
                m_armor.UpdateView(0, EUpgradeType.Armor, data.hardness.Value);
                m_damage.UpdateView(0, EUpgradeType.AttackPower, data.damage.Value);
                m_attackSpeed.UpdateView(0, EUpgradeType.Tower, data.attackspeed.Value);
                m_velocity.UpdateView(0, EUpgradeType.Speed, data.speed.Value);
            }
            else
            {
                // Negative stored upgrade values map to their magnitude minus one, so -3 shows
                // level 2; non-negative values pass as they are.
                m_armor.UpdateView(item.upgrade_armor.Value < 0 ? Mathf.Abs(item.upgrade_armor.Value) - 1 : item.upgrade_armor.Value, EUpgradeType.Armor, data.hardness.Value);
                m_damage.UpdateView(item.upgrade_gun.Value < 0 ? Mathf.Abs(item.upgrade_gun.Value) - 1 : item.upgrade_gun.Value, EUpgradeType.AttackPower, data.damage.Value);
                m_attackSpeed.UpdateView(item.upgrade_tower.Value < 0 ? Mathf.Abs(item.upgrade_tower.Value) - 1 : item.upgrade_tower.Value, EUpgradeType.Tower, data.attackspeed.Value);
                m_velocity.UpdateView(item.upgrade_engine.Value < 0 ? Mathf.Abs(item.upgrade_engine.Value) - 1 : item.upgrade_engine.Value, EUpgradeType.Speed, data.speed.Value);
            }

            // The role parameters compare this vehicle with the one in the selected hangar slot.
            var roleParams = GetComponentInChildren<TankRoleParamsView>();
            if (roleParams != null)
            {
                roleParams.CurrVehicle = data;
                roleParams.DiffVehicle = HangarController.CurrentVehicleId > 0 ? StaticDb.Instance.vehicle[HangarController.CurrentVehicleId] : data;
                roleParams.UpdateView();
            }

            CheckForPrice();
        }

        void CheckForPrice()
        {
            // True when any owned item with a vehicle id refers to this vehicle.
            var bOwned = Reseption.RcClient.Instance.Rc.Items.Where(item => !item.vehicle_id.IsNull).Any(item => item.vehicle_id.Value == m_data.id.Value);
            if (bOwned)
            {
                // VehicleSlots holds vehicle ids; a vehicle already in a slot shows neither
                // button.
                var bInSlot = Reseption.RcClient.Instance.Rc.VehicleSlots.Any(vehicleSlot => vehicleSlot == m_data.id.Value);

                m_priceButton.gameObject.SetActive(false);
                m_loadButton.gameObject.SetActive(!bInSlot);
            }
            else
            {
                m_loadButton.gameObject.SetActive(false);
                m_priceButton.gameObject.SetActive(true);
                // Buying needs a player level at least equal to the vehicle's level.
                m_priceButton.interactable = PlayerLevel >= m_data.level.Value;

                // The larger price picks the currency: gold 500 and money 0 selects coins, and
                // equal prices fall to cubes.
                bool bCoinsAvailable = m_data.gold_price.Value > m_data.money_price.Value;
                if (bCoinsAvailable)
                {
                    m_coinsIcon.gameObject.SetActive(true);
                    m_cubesIcon.gameObject.SetActive(false);

                    m_priceText.text = m_data.gold_price.Value.ToString();
                }
                else
                {
                    m_coinsIcon.gameObject.SetActive(false);
                    m_cubesIcon.gameObject.SetActive(true);

                    m_priceText.text = m_data.money_price.Value.ToString();
                }
            }           
        }

        /// <summary>
        /// Operation for buying new vehicle
        /// </summary>
        public void OnBuyVehicle()
        {
            // Same currency rule as CheckForPrice, so the charged currency matches the one
            // displayed.
            bool bBuyForCoins = m_data.gold_price.Value > m_data.money_price.Value;
            if (bBuyForCoins)
            {
                if (m_data.gold_price.Value > Reseption.RcClient.Instance.Rc.Golds)
                {
                    UIManager.Instance().ShowDialogOfLackCoins(m_data.gold_price.Value);
                    return;
                }
            }
            else
            {
                if (m_data.money_price.Value > Reseption.RcClient.Instance.Rc.Money)
                {
                    UIManager.Instance().ShowDialogOfLackCubes(m_data.money_price.Value);
                    return;
                }
            }

            UIManager.Instance().ShowProcess();

            Reseption.RcClient.Instance.Rc.TryBuyVehicle(m_data.id.Value, string.Empty, string.Empty, string.Empty,
            (handler, retCode) =>
             {
                 var response = handler as MMO.Client.Unity.Operations.TryBuyVehicle.Handler;

                 // Any reply hides the indicator; only a successful one records the analytics event
                 // and closes the window.
                 UIManager.Instance().HideProcess();
                 if (response.Response.m_bSuccess)
                 {
                     GoogleAnalytics.Client.SendEventHit("BuyTank", m_data.name.Value, string.Empty, -1, false);

                     UIManager.Instance().CloseCurrentModalWindow();
                 }
             });
        }

        public void OnChangeSlot()
        {
            UIManager.Instance().ShowProcess();

            Cl2Rc_TryToChangeSlot.SendRequest(Reseption.RcClient.Instance.Rc, m_data.id.Value, HangarController.SelectedSlot + 1,
            (handler, ret) =>
            {
                // Any reply, whatever its result, hides the indicator and closes the window.
                UIManager.Instance().HideProcess();
                UIManager.Instance().CloseCurrentModalWindow();

            });
        }        

    }
}
