/*
 * Shows four vehicle stats (hardness, speed, attack speed and damage) as filled bars with values
 * for CurrVehicle, and overlays the difference from DiffVehicle. UpdateView reads both properties,
 * so both must be set before it is called; it scales each value by a fixed maximum and passes the
 * compared vehicle's scaled value and the signed difference to UpdateDiff.
 */
using MMO.Common;
using UnityEngine;
using UnityEngine.UI;


namespace UI
{
    public class TankRoleParamsView : MonoBehaviour
    {
        public StaticData.vehicle CurrVehicle { get; set; }
        public StaticData.vehicle DiffVehicle { get; set; }

        public Image m_rpHpFill;
        public Image m_rpHpFillAdd;
        public Image m_rpHpFillSub;
        public Text m_rpHpValue;
        public Text m_rpHpValueAdd;
        
        public Image m_rpSpeedFill;
        public Image m_rpSpeedFillAdd;
        public Image m_rpSpeedFillSub;
        public Text m_rpSpeedValue;
        public Text m_rpSpeedValueAdd;

        public Image m_rpAttackSpeedFill;
        public Image m_rpAttackSpeedFillAdd;
        public Image m_rpAttackSpeedFillSub;
        public Text m_rpAttackSpeedValue;
        public Text m_rpAttackSpeedValueAdd;

        public Image m_rpDamageFill;
        public Image m_rpDamageFillAdd;
        public Image m_rpDamageFillSub;
        public Text m_rpDamageValue;
        public Text m_rpDamageValueAdd;

        // Use this for initialization
        private void Start()
        {

        }

        /// <summary>
        /// fNormVal is the compared vehicle's value scaled by the stat maximum; a positive
        /// difference shows the sub overlay filled to 1 - fNormVal with a green "+" label, a
        /// negative one shows the add overlay filled to fNormVal with a red "-" label, and zero
        /// hides all three. Example: hardness 1200 against 1000 gives iVal 200, fNormVal 0.5, sub
        /// fill 0.5 and "+200".
        /// </summary>
        void UpdateDiff(Image fillAdd, Image fillSub, Text addText, float fNormVal, int iVal)
        {
            if (iVal > 0)
            {
                fillAdd.gameObject.SetActive(false);
                fillSub.gameObject.SetActive(true);
                addText.gameObject.SetActive(true);
                fillSub.fillAmount = 1-fNormVal;
                addText.text = "+" + iVal.ToString();
                addText.color = Color.green;
            }
            else if (iVal < 0)
            {
                fillAdd.gameObject.SetActive(true);
                fillSub.gameObject.SetActive(false);
                addText.gameObject.SetActive(true);
                fillAdd.fillAmount = fNormVal;
                addText.text = "-" + (-iVal).ToString();
                addText.color = Color.red;
            }
            else
            {
                fillAdd.gameObject.SetActive(false);
                fillSub.gameObject.SetActive(false);
                addText.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Bars scale hardness by 2000, damage by 200 and speed and attack speed by 100;
        /// Image.fillAmount is clamped to 0..1, so a larger value shows a full bar while its label
        /// still shows the number.
        /// </summary>
        public void UpdateView()
        {
            //set curr
            m_rpHpFill.fillAmount = (float)CurrVehicle.hardness.Value / 2000f;
            m_rpHpValue.text = CurrVehicle.hardness.Value.ToString();
            m_rpDamageFill.fillAmount = (float)CurrVehicle.damage.Value / 200f;
            m_rpDamageValue.text = CurrVehicle.damage.Value.ToString();
            m_rpSpeedFill.fillAmount = (float)CurrVehicle.speed.Value / 100f;
            m_rpSpeedValue.text = CurrVehicle.speed.Value.ToString();
            m_rpAttackSpeedFill.fillAmount = (float)CurrVehicle.attackspeed.Value / 100f;
            m_rpAttackSpeedValue.text = CurrVehicle.attackspeed.Value.ToString();

            // Differences are current minus compared, so a higher current value gives a positive
            // difference.
            int iDiffDef = CurrVehicle.hardness.Value - DiffVehicle.hardness.Value;
            int iDiffSpeed = CurrVehicle.speed.Value - DiffVehicle.speed.Value;
            int iDiffAs = CurrVehicle.attackspeed.Value - DiffVehicle.attackspeed.Value;
            int iDiffDamage = CurrVehicle.damage.Value - DiffVehicle.damage.Value;

            UpdateDiff(m_rpHpFillAdd, m_rpHpFillSub, m_rpHpValueAdd, (float)DiffVehicle.hardness.Value / 2000f , iDiffDef);
            UpdateDiff(m_rpSpeedFillAdd, m_rpSpeedFillSub, m_rpSpeedValueAdd, (float)DiffVehicle.speed.Value / 100f, iDiffSpeed);
            UpdateDiff(m_rpAttackSpeedFillAdd, m_rpAttackSpeedFillSub, m_rpAttackSpeedValueAdd, (float)DiffVehicle.attackspeed.Value / 100f, iDiffAs);
            UpdateDiff(m_rpDamageFillAdd, m_rpDamageFillSub, m_rpDamageValueAdd, (float)DiffVehicle.damage.Value / 200, iDiffDamage);
        }

    }
}
