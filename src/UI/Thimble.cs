/*
 * Raises onClick when a mouse press lands on this object's collider.
 */
using UnityEngine;
using UnityEngine.Events;

namespace UI
{
    public class Thimble : MonoBehaviour
    {
        public UnityEvent onClick;

        public void OnMouseDown()
        {
            onClick.Invoke();
        }
    }
}
