/*
 * Every frame, shows the m_messages container only while at least one direct child is itself
 * active (activeSelf), and hides it otherwise.
 */
using UnityEngine;

namespace UI
{
    public class MessageBox : MonoBehaviour
    {

       public Transform m_messages;

        
        void Start()
        {
        
        }

        // Update is called once per frame
        void Update()
        {
            int iVisibleCount = 0;
            for ( int iIndex = 0; iIndex < m_messages.childCount; ++iIndex)
            {
                if (m_messages.GetChild(iIndex).gameObject.activeSelf)
                    iVisibleCount++;
            }

           m_messages.gameObject.SetActive(iVisibleCount > 0);
        }
    }
}
