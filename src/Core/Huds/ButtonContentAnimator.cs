/*
 * Presses a button's content down while the button is clicked: the content shrinks for a tenth
 * of a second and comes back.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Core.Huds
{
    [RequireComponent(typeof(Button))]
    public class ButtonContentAnimator : MonoBehaviour
    {
        void Start()
        {
            GetComponent<Button>().onClick.AddListener(() => StartCoroutine(Press()));
        }

        IEnumerator Press()
        {
            transform.localScale = new Vector3(0.9f, 0.9f, 0.9f);
            yield return new WaitForSeconds(0.1f);
            transform.localScale = Vector3.one;
        }
    }
}
