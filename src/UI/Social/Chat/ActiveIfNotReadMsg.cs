/*
 * Shows the unread-chat marker only while the client's unread message list is not empty. The
 * marker starts hidden and is rechecked by polling.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UI.Social.Chat
{
    /// <summary>
    /// Устанавливает для m_content.active состояние когда есть не прочитаные сообщения, интервал 0.2c
    /// </summary>
    public class ActiveIfNotReadMsg : MonoBehaviour
    {
        public Transform m_content;

        void Start ()
        {
            m_content.gameObject.SetActive(false);
            // OnUpdate is invoked by name, so renaming the method stops the polling without any
            // error.
            InvokeRepeating("OnUpdate", 0.2f, 0.2f);
        }

        void OnUpdate()
        {
            m_content.gameObject.SetActive((Reseption.RcClient.Instance.Rc.NotReadedMessages.Count > 0));
        }
    }
}
