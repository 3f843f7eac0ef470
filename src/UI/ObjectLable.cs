/*
 * Name plate that follows a world Anchore on screen. Each frame it projects the anchor through the
 * main camera, hides its content when the point is behind the camera, and destroys itself once the
 * anchor is gone. IsEnemy switches between a health bar with a red name and a friend marker with a
 * white name.
 */
using Core;
using LevelObjects;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class ObjectLable : MonoBehaviour
    {
        public Text m_name;
        public Transform m_content;

        public Image m_hpProgress;
        public Image m_hp;
        public Text m_friend;

        public Transform Anchore { get; set; }

        private bool m_bIsEnemy = true;

        public bool IsEnemy
        {
            get { return m_bIsEnemy; }
            set
            {
                m_hp.gameObject.SetActive(value);
                m_friend.gameObject.SetActive(!value);

                if (value)
                    m_name.color = Color.red;
                else
                    m_name.color = Color.white;

                m_bIsEnemy = value;
            }
        }

        public void SetHpProgress(float fProgress)
        {
            m_hpProgress.fillAmount = fProgress;
        }

        void Start()
        {
            // Applies the default enemy look to plates whose IsEnemy was never set.
            m_hp.gameObject.SetActive(m_bIsEnemy);
            m_friend.gameObject.SetActive(!m_bIsEnemy);
        }

        // Update is called once per frame
        void Update()
        {
            if (Anchore == null)
            {
                EntryPoint.AppEntry.DestroyGameObject(gameObject, 0);
                return;
            }

            Vector3 viewPos = Camera.main.WorldToScreenPoint(Anchore.position);

            // A z of zero or less means the anchor is at or behind the camera plane, so the
            // content is hidden.
            if (viewPos.z > 0)
            {
                m_content.gameObject.SetActive(true);
                transform.position = viewPos;                
            }
            else
                m_content.gameObject.SetActive(false);
        }
    }
}
