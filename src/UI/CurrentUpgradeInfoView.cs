/*
 * Panel for the upgrade in progress. Show fills in the tank name, upgrade icon and name, starts a
 * once-per-second countdown of the remaining seconds, and binds the button to the given callback.
 * When the countdown runs out, it closes the modal window that was passed in.
 */
using System;
using System.Collections;
using Utils;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class CurrentUpgradeInfoView : MonoBehaviour
    {
        public Text m_tankName;
        public Image m_vehicleClass;

        public Image m_upgradeIcon;
        public Text m_upgradeName;
        public Text m_timeLeft;

        public Button m_toCurrentUprgadeButton;

        private ModalWindow m_modalWindow;

        public void Show(String name, Sprite vehicleClass, Sprite upgrade, String upgradeName, int timeLeft, ModalWindow window, Action buttonCallback)
        {
            m_tankName.text = name;
            m_upgradeIcon.sprite = upgrade;
            m_upgradeName.text = upgradeName;
            m_timeLeft.text = TimeUtils.Time2Str(timeLeft);

            m_modalWindow = window;
            // The countdown of an earlier Show call stops first.
            StopAllCoroutines();
            StartCoroutine(Countdown(timeLeft));

            // Clearing first keeps callbacks from earlier Show calls from also firing.
            m_toCurrentUprgadeButton.onClick.RemoveAllListeners();
            m_toCurrentUprgadeButton.onClick.AddListener(() => { buttonCallback(); });
        }

        IEnumerator Countdown(int timeLeft)
        {
            int time = timeLeft;
            // Counts down through 0 inclusive, so timeLeft 3 shows 3, 2, 1, 0 and closes the
            // window about 4 s later.
            while (time >= 0)
            {
                m_timeLeft.text = TimeUtils.Time2Str(time);
                time--;

                yield return new WaitForSeconds(1f);
            }
            m_modalWindow.Close();
        }
    }
}
