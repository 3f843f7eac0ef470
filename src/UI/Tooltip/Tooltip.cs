/*
 * Shows a tooltip panel whose content is one object instantiated from a prefab into a container,
 * then hides it after a delay. FillTooltip either replaces the content or reuses the current first
 * child. Show makes the panel fully opaque and restarts the hide timer, so repeated calls extend
 * how long it stays visible. The panel starts invisible, with raycasts off, on Awake and on every
 * enable.
 */
using UnityEngine;
using System.Collections;

using UI.Extensions;

namespace UI.Tooltip
{
	public class Tooltip:MonoBehaviour
	{
		public CanvasGroup m_canvasGroup;

		public Transform m_contentContainer;

		public float m_showTimeSeconds = 5f;

		public float m_hideTimeSeconds = 0.35f;

		void OnEnable()
		{
			SetupDefaults();
		}

		void OnDisable()
		{
			
		}

		void Awake()
		{
			SetupDefaults();
		}

		void SetupDefaults()
		{
			m_canvasGroup.blocksRaycasts = false;
			m_canvasGroup.alpha = 0f;
		}

		/// <summary>
		/// Returns default(T) when the container is empty or its first child has no T component.
		/// </summary>
		public T GetContent<T>()
		{
			if (m_contentContainer.childCount > 0)
			{
				var result = m_contentContainer.GetChild(0).gameObject.GetComponent<T>();
				if (result != null)
				{
					return result;
				}
			}

			return default(T);
		}

		public void FillTooltip(GameObject contentPrefab)
		{
			UpdateContent(contentPrefab);
		}

		public T FillTooltip<T>(GameObject contentPrefab, bool reload= true) where T:MonoBehaviour
		{

			GameObject result;

			// With reload false, the existing first child is kept only when it has a T; otherwise
			// it is replaced from the prefab.
			if (reload || m_contentContainer.childCount == 0)
			{
				result = UpdateContent(contentPrefab);
			}
			else
			{
				result = m_contentContainer.GetChild(0).gameObject;
				var component = result.GetComponent<T>();
				if (component == null)
				{
					result = UpdateContent(contentPrefab);
				}
			}

			return result.GetComponent<T>();
        }

		public static void Show(Tooltip tooltip)
		{
			tooltip.gameObject.SetActive(true);
			tooltip.Show();
		}

		public void Show()
		{
			m_canvasGroup.alpha = 1f;

			// Stopping the pending hide coroutine means a second Show restarts the full
			// m_showTimeSeconds delay.
			StopAllCoroutines();
			StartCoroutine(WaitAndHide());
		}

		IEnumerator WaitAndHide()
		{
			yield return new WaitForSeconds(m_showTimeSeconds);

			// The fade lasts m_hideTimeSeconds of smoothed frame time, after which the object is
			// deactivated.
			float time = m_hideTimeSeconds;

			while(time > 0f)
			{
				m_canvasGroup.alpha = Mathf.SmoothStep(0f, 1f, time / m_hideTimeSeconds);
				time -= Time.smoothDeltaTime;
				time = Mathf.Clamp(time, 0f, m_hideTimeSeconds);
				yield return null;
			}

			gameObject.SetActive(false);
		}

		GameObject UpdateContent(GameObject contentPrefab)
		{
			// GetContent and FillTooltip read child 0, so the container is cleared before the new
			// content is parented.
			m_contentContainer.ClearContainer();

			var content = Instantiate(contentPrefab);
			content.transform.SetParent(m_contentContainer, false);

			return content;
		}
	}
}
