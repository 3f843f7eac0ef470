/*
 * Shows this panel only while its m_iId matches the controls mode, read from PlayerPrefs at start
 * (default 0) and then followed through Game's change event.
 */
using UnityEngine;
using Core;

namespace UI
{
	public class ControlsPanel : MonoBehaviour
	{
		public int m_iId;

		void Start()
		{
			int iControlsMode = PlayerPrefs.GetInt(GameSettings.PlayerPrefs_ControlId, 0);
			gameObject.SetActive(m_iId == iControlsMode);
			Game.Instance.OnChangeControlsMode += OnChangeControlsMode;
		}

		void OnDestroy()
		{
			Game.Instance.OnChangeControlsMode -= OnChangeControlsMode;
		}

		void OnChangeControlsMode(int iId)
		{
			gameObject.SetActive(m_iId == iId);
		}
	}
}
