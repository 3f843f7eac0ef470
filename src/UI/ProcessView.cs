/*
 * Animated waiting label. On enable it shows the localized wait text cut at its first dot, then
 * appends a dot every m_animationSpeed seconds and restores the bare text after m_pointsCount
 * dots.
 */
using UnityEngine;
using System.Collections;
using UI.Extensions;
using UnityEngine.UI;

namespace UI
{
    public class ProcessView : MonoBehaviour
    {
        public Text m_text;

        public float m_animationSpeed = 0.25f;

        public int m_pointsCount = 3;

        private string m_rawText;

        void OnEnable()
        {
            m_rawText = LocalizedText.GetText("LABLE.WAIT");
            int dotIndex = m_rawText.IndexOf(".", System.StringComparison.Ordinal);
            // Cutting at the first dot strips any trailing dots from the localized text, so
            // "Wait..." becomes "Wait" and the animation supplies its own dots.
            if (dotIndex >= 0)
                m_rawText = m_rawText.Remove(dotIndex);
            m_text.text = m_rawText;
            StartCoroutine(AnimateText());
        }

        IEnumerator AnimateText()
        {
            int points = 0;
            while (true)
            {
                yield return new WaitForSeconds(m_animationSpeed);
                points++;
                m_text.text += ".";

                // With three points, the label shows "Wait", "Wait.", "Wait.." and then "Wait"
                // again, since the third dot is replaced in the same tick.
                if (points >= m_pointsCount)
                {
                    points = 0;
                    m_text.text = m_rawText;
                }
            }
        }
    }
}
