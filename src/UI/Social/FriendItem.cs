/*
 * One row of the friend list: the friend's name and the button that asks to remove the friend.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UI.Social
{
    public class FriendItem : MonoBehaviour
    {
        public Text m_name;
        public Button m_removeButton;
    }
}
