/*
 * Rewrites the attached Text every frame with the Rc session's Golds, or with its Money when
 * m_bIsMoney is set.
 */
using UnityEngine;
using Reseption;

namespace UI
{
    public class GoldView : MonoBehaviour
    {
        public bool m_bIsMoney;

        void Update()
        {
            if(!m_bIsMoney)
                this.GetComponent<UnityEngine.UI.Text>().text = RcClient.Instance.Rc.Golds.ToString();
            else
                this.GetComponent<UnityEngine.UI.Text>().text = RcClient.Instance.Rc.Money.ToString();
        }

    }
}
