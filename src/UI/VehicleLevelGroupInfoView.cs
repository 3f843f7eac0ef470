/*
 * Displays one vehicle card in the garage level list, with its icon, name, level label, price and
 * a marker for vehicles placed in the player's slots. SetData fills the card from the static
 * vehicle record. It turns the marker on when the vehicle id appears in the player's vehicle
 * slots. It shows the price unless an owned item refers to this vehicle. The list controller may
 * then call ShowLikeNextGroup or ShowLikeLockedGroup, which change the card's normal look; both
 * read m_data, so SetData has to come first.
 */
using Reseption;
using StaticData;
using UI.Extensions;
using UnityEngine.UI;
using UnityEngine;
using System.Linq;
using System;

namespace UI
{
    public class VehicleLevelGroupInfoView : UIView<vehicle>
    {
        /// <summary>
        /// Only ever switched on here, so its hidden state comes from the prefab.
        /// </summary>
        public Transform m_selectedContent;

        public Transform m_normalContainer;
        public Transform m_lockedContainer;

        public Transform m_priceContent;

        public Transform m_coinsIcon;
        public Transform m_moneyIcon;

        public Text m_priceText;

        public Text m_normalNameText;
        public Text m_normalLevelText;

        public Transform m_lockedLevelContainer;
        public Text m_lockedLevelText;

        public Image m_classIcon;
        public Image m_infoIcon;
        public Image m_vehicleIcon;

        public Text m_lockedNameText;

        public Button m_infoButton;

        public Material m_grayScaleEffect;

        /// <summary>
        /// base.SetData stores the record in m_data, which every helper below reads.
        /// </summary>
        public override void SetData(vehicle data)
        {
            base.SetData(data);
            
            CheckSelected();

            m_vehicleIcon.sprite = LevelObjects.Factory.Instance.GetVehicleSprite(m_data);
            m_normalNameText.text = m_data.name.Value;
            m_normalLevelText.text = LevelText();

            CheckForPrice();
        }

        /// <summary>
        /// The vehicle counts as owned when any of the player's items has a non-null vehicle_id
        /// equal to this vehicle's id; items without a vehicle_id are skipped.
        /// </summary>
        private void CheckForPrice()
        {
            bool isBuyed = false;
            foreach (var item in Reseption.RcClient.Instance.Rc.Items)
            {
                if ( item.vehicle_id.IsNull )
                {
                    continue;
                }

                if (item.vehicle_id.Value == m_data.id.Value)
                {
                    isBuyed = true;
                    break;
                }
            }
            if ( isBuyed )
            {
                m_priceContent.gameObject.SetActive(false);
                
            }
            else
            {
                // The larger price decides the currency shown. For example, gold 300 and money 0
                // shows the coins icon and "300", while gold 0 and money 500 shows the money icon
                // and "500"; equal prices take the money branch.
                bool isCoins = m_data.gold_price.Value > m_data.money_price.Value;
                if (isCoins)
                {
                    m_coinsIcon.gameObject.SetActive(true);
                    m_moneyIcon.gameObject.SetActive(false);
                    m_priceText.text = m_data.gold_price.Value.ToString();
                }
                else
                {
                    m_coinsIcon.gameObject.SetActive(false);
                    m_moneyIcon.gameObject.SetActive(true);
                    m_priceText.text = m_data.money_price.Value.ToString();
                }
            }
            
        }

        /// <summary>
        /// The card stays in the normal container but turns grey. Removing the info button
        /// listeners means clicking it no longer opens the info dialog.
        /// </summary>
        public void ShowLikeNextGroup()
        {
            m_priceContent.gameObject.SetActive(false);

            m_lockedLevelContainer.gameObject.SetActive(true);
            m_lockedLevelText.text = LevelText();

            m_infoButton.onClick.RemoveAllListeners();

            m_classIcon.material = m_grayScaleEffect;
            m_infoIcon.material = m_grayScaleEffect;
            m_vehicleIcon.material = m_grayScaleEffect;
            
        }

        /// <summary>
        /// This switches to the locked container and copies the name there; the info button
        /// listeners and icon materials are left as they were.
        /// </summary>
        public void ShowLikeLockedGroup()
        {
            m_priceContent.gameObject.SetActive(false);

            m_normalContainer.gameObject.SetActive(false);
            m_lockedContainer.gameObject.SetActive(true);
            
            m_lockedLevelContainer.gameObject.SetActive(true);
            m_lockedLevelText.text = LevelText();

            m_lockedNameText.text = m_data.name.Value;
        }

        private void CheckSelected()
        {
            // VehicleSlots holds vehicle ids, so the card is marked when any slot holds this
            // vehicle.
            if ( RcClient.Instance.Rc.VehicleSlots.Any( vehicleSlot => vehicleSlot == m_data.id.Value ) )
            {
                m_selectedContent.gameObject.SetActive(true);
            }
        }

        private string LevelText()
        {
            // For example, level 3 gives "3 " followed by the localized level label in upper case.
            return m_data.level.Value.ToString() + " " + LocalizedText.GetText("LABLE.VEHICLE_LIST.LEVEL").ToUpper();
        }

        
    }
}
