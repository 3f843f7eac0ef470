/*
 * One row of the tank upgrade screen for a single characteristic, showing level text, a name with
 * its value, and a bar filled from the upgrade manager's percentage for that value. One UpdateView
 * overload shows only the current value and hides the upgrade part. The other shows the upgrade
 * bar and a "+N" label. Both animate their bar from empty.
 */
using System.Collections;
using MMO.Client.Unity.Reseption;
using MMO.Common.Operations;
using UI.MiniMap;
using UnityEngine;
using UnityEngine.UI;

namespace UI.Arsenal
{
    public class CharacteristicView : MonoBehaviour
    {
        public Image m_currentValueImage;
        public Text m_levelText;
        public Text m_nameValueText;

        public Text m_updageValueText;
        public Image m_upgradeValueImage;

        const float m_fillTime = 0.33f;

        /// <summary>
        /// Both bars start empty and the upgrade widgets stay hidden until an UpdateView call sets
        /// them.
        /// </summary>
        void Awake()
        {
            if (m_upgradeValueImage != null)
            {
                m_upgradeValueImage.gameObject.SetActive(false);
                m_upgradeValueImage.fillAmount = 0f;
            }

            if (m_updageValueText != null)
            {
                m_updageValueText.gameObject.SetActive(false);
            }

            if (m_currentValueImage != null)
            {
                m_currentValueImage.fillAmount = 0f;
            }
        }

        public void UpdateView(int level, EUpgradeType upgradeType, int currentValue)
        {
            HideAdditiveInfo();

            m_levelText.text = level.ToString();

            float currentFilling = CalcUpgradeFill(upgradeType, currentValue);

            StartCoroutine(FillAnimation(m_currentValueImage, currentFilling));

            m_nameValueText.text = GetText(upgradeType, currentValue);
        }

        /// <summary>
        /// The upgrade bar is the current value's fill plus 0.05, clamped to 1: 0.6 gives 0.65, and
        /// 0.98 gives 1. additiveValue only changes the "+N" label, and the current bar is not
        /// touched here.
        /// </summary>
        public void UpdateView(int level, EUpgradeType upgradeType, int currentValue, int additiveValue)
        {
            m_upgradeValueImage.gameObject.SetActive(true);
            m_updageValueText.gameObject.SetActive(true);

            m_levelText.text = level.ToString();

            m_updageValueText.text = "+" + additiveValue;

            float additiveFilling = Mathf.Clamp01(CalcUpgradeFill(upgradeType, currentValue) + 0.05f);

            StartCoroutine(FillAnimation(m_upgradeValueImage, additiveFilling));

            m_nameValueText.text = GetText(upgradeType, currentValue);
        }

        public void HideAdditiveInfo()
        {
            if (m_upgradeValueImage != null)
                m_upgradeValueImage.gameObject.SetActive(false);

            if (m_updageValueText != null)
                m_updageValueText.gameObject.SetActive(false);
        }

        /// <summary>
        /// The percentage from the shared Rc's UpgradeManager becomes the bar's final fillAmount.
        /// </summary>
        private float CalcUpgradeFill(EUpgradeType upgradeType, int currentValue)
        {
            return Rc.Instance.UpgradeManager.CalcPercentageOfCharacteristic(upgradeType, currentValue);
        }

        /// <summary>
        /// Resets the bar to 0, then eases it toward finalValue with SmoothStep over m_fillTime
        /// (0.33 s), advancing by Time.smoothDeltaTime each frame until that time is used up, then
        /// sets finalValue.
        /// </summary>
        IEnumerator FillAnimation(Image progressImage, float finalValue)
        {
            progressImage.fillAmount = 0f;

            float m_time = 0f;
            while (m_time < m_fillTime)
            {
                progressImage.fillAmount = Mathf.SmoothStep(0f, finalValue, m_time / m_fillTime);
                m_time += Time.smoothDeltaTime;
                yield return null;
            }
            progressImage.fillAmount = finalValue;
        }

        private string GetText(EUpgradeType upgradeType, int currentValue)
        {
            return UpgradesController.GetUpgradeName(upgradeType) + " " + currentValue;
        }
    }
}
