/*
 * Holds one chat channel entry's visuals, activation button, name text and channel id; it has no
 * behavior of its own.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UI.Social.Chat
{
    public class ChannelItemView : MonoBehaviour
    {
        public Transform m_active;
        public Transform m_noactive;

        public int LastMessageId { get; set; }

        public int m_chatChannelId;
        public Button m_activationBtn;
        public Text m_channelName;
    }
}
