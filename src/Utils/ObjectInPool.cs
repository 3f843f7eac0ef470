/*
 * Marks an object that is reused rather than destroyed: SetNoUse hides it after the delay, and a
 * hidden one is free to be taken again.
 */
using System.Collections;
using UnityEngine;

namespace Utils
{
    public class ObjectInPool : MonoBehaviour
    {
        public bool InUse { get { return gameObject.activeSelf; } }

        public void SetNoUse(float delay)
        {
            if (delay <= 0f)
                gameObject.SetActive(false);
            else
                StartCoroutine(Hide(delay));
        }

        IEnumerator Hide(float delay)
        {
            yield return new WaitForSeconds(delay);
            gameObject.SetActive(false);
        }
    }
}
