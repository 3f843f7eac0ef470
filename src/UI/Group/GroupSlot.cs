/*
 * Draws one group member slot as free, member not ready, or member ready. After either call
 * exactly one of the three state objects is active, and the name is shown only for an occupied
 * slot.
 */
using UnityEngine;
using UnityEngine.UI;
using Reseption;
using MMO.Client.Unity.Reseption;
using MMO.Common.NetData;
using MMO.Client.Unity.Operations;
using MMO.Common.Operations;


namespace UI.Group
{
    public class GroupSlot : MonoBehaviour
    {
        public Transform m_stateFree;
        public Transform m_stateNoReady;
        public Transform m_stateReady;

        public Text m_name;

        public int AccountId{ get; set; }

        /// <summary>
        /// Records the member's account id and chooses the ready or not-ready indicator from the
        /// flag.
        /// </summary>
        public void SetFull(string name, int id, bool ready)
        {
            AccountId = id;

            m_stateFree.gameObject.SetActive(false);

            if (ready)
            {
                m_stateNoReady.gameObject.SetActive(false);
                m_stateReady.gameObject.SetActive(true);
            }
            else
            {
                m_stateNoReady.gameObject.SetActive(true);
                m_stateReady.gameObject.SetActive(false);
            }

            m_name.gameObject.SetActive(true);            
            m_name.text = name;
        }

        public void SetFree()
        {
            m_stateFree.gameObject.SetActive(true);
            m_stateNoReady.gameObject.SetActive(false);
            m_stateReady.gameObject.SetActive(false);
            m_name.gameObject.SetActive(false);
        }
    }
}
