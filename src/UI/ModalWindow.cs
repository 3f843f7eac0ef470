/*
 * Fades a dialog in or out through its CanvasGroup alpha over m_showHideTime seconds, with input
 * blocked until the fade ends. A caller reuses one window per dialog: SetupDefaults clears old
 * button listeners and content and shows both buttons, the caller fills it, then calls Show. Close
 * fades out and deactivates the object.
 */
using UI.Extensions;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using UnityEngine.Events;

namespace UI
{
    public class ModalWindow : MonoBehaviour
    {
        public Text m_header;
        public Button m_okayButton;
        public Button m_noButton;
        public Transform m_contentContainer;

        public float m_showHideTime = 0.33f;

        CanvasGroup m_canvasGroup;

        void OnEnable()
        {
            // Cached here for Show and Close, which also need the object active for
            // StartCoroutine.
            m_canvasGroup = GetComponent<CanvasGroup>();
        }

        public void SetupDefaults()
        {
            // Delete all prev subscriptions
            m_okayButton.onClick.RemoveAllListeners();
            m_noButton.onClick.RemoveAllListeners();

            m_okayButton.gameObject.SetActive(true);
            m_noButton.gameObject.SetActive(true);

            // Clear container for windows, buttons etc
            m_contentContainer.ClearContainer();
        }

        public void Show()
        {
            m_canvasGroup.interactable = false;
            StartCoroutine(ShowHide(false));
        }

        public void Close()
        {
            m_canvasGroup.interactable = false;            
            StartCoroutine(ShowHide(true));
        }

        IEnumerator ShowHide(bool hide)
        {
            float time = m_showHideTime;
            m_canvasGroup.alpha = hide ? 1.0f : 0.0f;
            while (time > 0)
            {
                time = Mathf.Clamp(time, 0, m_showHideTime);
                // Time counts down; showing with 0.33 s total and 0.11 s left gives alpha about
                // 0.67.
                float t = Mathf.Clamp01(hide ? (time / m_showHideTime) : 1.0f - time / m_showHideTime);
                m_canvasGroup.alpha = Mathf.Lerp(0.0f, 1.0f, t);                
                time -= Time.smoothDeltaTime;
                yield return null;
            }

            // Sets the exact end alpha, since the loop stops at whatever step crossed zero.
            m_canvasGroup.alpha = hide ? 0.0f : 1.0f;
            m_canvasGroup.interactable = true;
            if (hide)
                gameObject.SetActive(false);
        }
    }
}
