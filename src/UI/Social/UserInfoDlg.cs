/*
 * Shows another user's name, online state and level, with a wait indicator while the data loads
 * and a button that sends a friend request.
 */
using UnityEngine;
using UnityEngine.UI;
using MMO.Client.Unity.Reseption;
using MMO.Client.Unity.Operations;
using MMO.Common;
using MMO.Common.Operations;
using Reseption;

namespace UI.Social
{
    public class UserInfoDlg : MonoBehaviour
    {
        public Text m_name;
        public Text m_online;
        public Text m_level;
        public Transform m_wait;
        public Transform m_complite;
        public Transform m_buttonAddFriend;

        public bool Online { get; set; }
        public int Id { get; set; }

        /// <summary>
        /// The add-friend button follows Online in both states, so callers set Online before
        /// calling this.
        /// </summary>
        public void SetWait(bool bWait)
        {
            m_wait.gameObject.SetActive(bWait);
            m_complite.gameObject.SetActive(!bWait);

            if (Online)
            {
                m_buttonAddFriend.gameObject.SetActive(true);
            }
            else
            {
                m_buttonAddFriend.gameObject.SetActive(false);
            }
        }

        public void OnPressExit()
        {
            gameObject.SetActive(false);
        }

        void ActivateAddFriendButton()
        {
            m_buttonAddFriend.gameObject.SetActive(true);
        }

        /// <summary>
        /// Hides the button, sends the request with no reply callback and shows the button again 5
        /// seconds later; Invoke finds the method by its name string.
        /// </summary>
        public void OnPressAddToFriend()
        {
            m_buttonAddFriend.gameObject.SetActive(false);
            Cl2Rc_TryAddFriend.SendRequest(RcClient.Instance.Rc, Id, null);
            this.Invoke("ActivateAddFriendButton", 5f);
        }
    }
}
