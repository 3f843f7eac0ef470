/*
 * Presentation side of a tank. It keeps references to the cannon, body, bullet spawn point and
 * effects. It tints the body and cannon materials with a primary and secondary color, reports
 * whether the body is being rendered, and turns particle-system children on or off.
 */
using UnityEngine;

namespace LevelObjects
{
    public class TankView : MonoBehaviour
    {
        public Transform m_cannon;
        public Transform m_body;
        public Color m_primaryColor = Color.white;
        public Color m_secondaryColor = Color.white;
        public Renderer m_bodyRenderer;

        public Transform m_bulletSpawn;
        public AudioClip m_audioMove;

        public Transform m_addBulletEffect;

        Renderer m_viewRenderer;

        /// <summary>
        /// False until Start has cached the body's Renderer. After that it mirrors
        /// Renderer.isVisible, which is true while any camera renders the body.
        /// </summary>
        public bool IsVisible
        {
            get
            {
                if (m_viewRenderer == null)
                    return false;

                return m_viewRenderer.isVisible;
            }
        }

        void Start()
        {
            m_viewRenderer = m_body.GetComponent<Renderer>();
        }

        /// <summary>
        /// Both colors go to the _PrimaryColor and _SecondaryColor properties of the body and
        /// cannon materials. Reading Renderer.material gives each renderer its own material
        /// instance, so other objects sharing the material asset keep their colors.
        /// </summary>
        public void SetColors(Color primary, Color secondary)
        {
            m_primaryColor = primary;
            m_secondaryColor = secondary;

            m_body.GetComponent<MeshRenderer>().material.SetColor("_PrimaryColor", m_primaryColor);
            m_body.GetComponent<MeshRenderer>().material.SetColor("_SecondaryColor", m_secondaryColor);

            m_cannon.GetComponent<MeshRenderer>().material.SetColor("_PrimaryColor", m_primaryColor);
            m_cannon.GetComponent<MeshRenderer>().material.SetColor("_SecondaryColor", m_secondaryColor);
        }

        /// <summary>
        /// Only direct children are checked, so particle systems deeper in the hierarchy are left
        /// as they are.
        /// </summary>
        public void EnableParticles(bool bEnable)
        {
            for (int i = 0; i < transform.childCount; ++i)
            {
                ParticleSystem ps = transform.GetChild(i).GetComponent<ParticleSystem>();
                if (ps != null)
                {
                    ps.gameObject.SetActive(bEnable);
                }
            }
        }
    }
}
