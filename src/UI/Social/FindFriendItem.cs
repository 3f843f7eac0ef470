/*
 * One row of the friend search results: the player's name, with the account id that a press on
 * the row opens.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UI.Social
{
    public class FindFriendItem : MonoBehaviour
    {
        public Text m_name;

        public int AccId { get; set; }
    }
}
