/*
 * Holds the two text fields KillList fills in for one kill entry.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class KillListElement : MonoBehaviour
    {
        public Text m_killer;

        public Text m_target;
    }
}
