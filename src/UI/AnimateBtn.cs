/*
 * Blinks a UI button by swapping its Image sprite with m_animSprite every 0.5 s, starting again
 * each time the object is enabled. The sprite present at that moment is used as the default.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class AnimateBtn : MonoBehaviour
    {
        public Sprite m_animSprite;

        void OnEnable()
        {
            StartCoroutine(StartAnimateBtn());
        }

        IEnumerator StartAnimateBtn()
        {
            var image = GetComponent<Image>();
            var def = image.sprite;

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
