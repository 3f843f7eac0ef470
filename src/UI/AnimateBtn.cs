/*
 * Blinks a UI button by swapping its Image sprite with m_animSprite every 0.5 s, starting again
 * each time the object is enabled. The sprite present the first time is kept as the default.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class AnimateBtn : MonoBehaviour
    {
        public Sprite m_animSprite;
        private Sprite m_defSprite;

        void OnEnable()
        {
            StartCoroutine(StartAnimateBtn());
        }

        IEnumerator StartAnimateBtn()
        {
            var image = GetComponent<Image>();
            if (m_defSprite == null)
                m_defSprite = image.sprite;
            var def = m_defSprite;

            while (true)
            {
                yield return new WaitForSeconds(0.5f);
                image.sprite = m_animSprite;
                yield return new WaitForSeconds(0.5f);
                image.sprite = def;
            }
        }
    }
}
