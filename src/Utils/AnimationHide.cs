/*
 * Blinks m_content by toggling its active state every m_fTime seconds, starting after one
 * interval.
 */
using UnityEngine;

namespace Utils
{
	public class AnimationHide:MonoBehaviour
	{
		public float m_fTime;
		public Transform m_content;
		
		void Start()
		{
			InvokeRepeating("AnimateHide", m_fTime, m_fTime);
		}

		private void AnimateHide()
		{
			m_content.gameObject.SetActive(!m_content.gameObject.activeInHierarchy);
		}
	}
}
