/*
 * Shows a vehicle's name, level label and sprite.
 */
using StaticData;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class VehicleInfoShortView : UIView<vehicle>
    {
        public Text m_name;
        public Text m_level;
        public Image m_vehicle;
        public Image m_class;

        /// <summary>
        /// The level reads as the number followed by the lowercased localized label, e.g. level 5
        /// with the label "Level" gives "5 level".
        /// </summary>
        public override void SetData(vehicle data)
        {
            base.SetData(data);

            this.SafeSetData(m_name, (nameText) => {
                nameText.text = data.name.Value;
            });

            this.SafeSetData(m_level, (levelText) => {
                var levelString = LocalizedText.GetText("LABLE.VEHICLE_LIST.LEVEL");
                levelText.text = data.level.Value.ToString() + " " + levelString.ToLower();
            });

            m_vehicle.sprite = LevelObjects.Factory.Instance.GetVehicleSprite(data);
        }
    }
}
