/*
 * Lets a moderator ban a chat user. The ban duration buttons stay hidden until OnActivateBanHammer
 * is called, and Ban passes the stored channel, name, message and account to the client, then
 * closes the dialog.
 */
#region

using MMO.Client.Unity.Reseption;
using Reseption;
using UnityEngine;
using UnityEngine.UI;

#endregion

namespace UI.Social.Chat
{
    public class ChatBanHammerDlg : MonoBehaviour
    {
        public Text m_userName;
        public Transform m_buttons;

        public int ChannelId { get; set; }
        public int AcclId { get; set; }
        public string UserName { get; set; }
        public string Message { get; set; }

        /// <summary>
        /// Set the properties before activating the dialog, because the name label is filled here.
        /// </summary>
        private void OnEnable()
        {
            m_userName.text = UserName;
            m_buttons.gameObject.SetActive(false);
        }

        public void OnActivateBanHammer()
        {
            m_buttons.gameObject.SetActive(true);
        }

        public void Ban(int iHours)
        {
            RcClient.Instance.Rc.TryBanChat(ChannelId, UserName, Message, iHours, AcclId);
            Exit();
        }

        public void Exit()
        {
            gameObject.SetActive(false);
        }
    }
}
