/*
 * Controls the hangar vehicle list screen: the start button, the group ready, not-ready and
 * group-start buttons, a messages badge and a week-event dialog. Start hides the group controls,
 * restores the saved selection onto the root screen and checks the collection achievements. Each
 * frame, Update shows the badge when unread messages exist and finds the element whose view is
 * nearest x = 0. It then refreshes the group buttons from the member list and finally sets the
 * start button from the hangar's current vehicle id.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UI.Extensions;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
	public class VehicleList:MonoBehaviour
	{
		public SelectCharacterScreen m_root;

		public Button m_startBtn;
		public Button m_readyBtn;
		public Button m_notReadyBtn;
		public Button m_startGroupBtn;

		public Transform m_ready;
		public Transform m_weekEventDlg;
		public Transform m_messagesView;

		private List<VehicleListElement> m_arList = new List<VehicleListElement>();

		VehicleListElement m_currentSelected;

		AudioSource m_audio;

		IEnumerator Start()
		{
			m_readyBtn.gameObject.SetActive(false);
			m_notReadyBtn.gameObject.SetActive(false);
			m_startGroupBtn.gameObject.SetActive(false);
			m_ready.gameObject.SetActive(false);

			// The vehicles of the static data that the player owns, of all of them.
			int iActiveVehiclesCount = StaticDb.Instance.vehicle.Values.Count(v => Reseption.RcClient.Instance.Rc.Items.Exists(i => i.vehicle_id.Value == v.id.Value));
			int iFullVehiclesCount = StaticDb.Instance.vehicle.Count;

			// The saved id defaults to 2, and any stored value below 2 is raised to 2.
			int iSelectedId = PlayerPrefs.GetInt("selected", 2);
			if (iSelectedId < 2)
				iSelectedId = 2;

			m_root.SelectedVehicle = iSelectedId;

			VehicleListElement selected = null;

			if (iActiveVehiclesCount >= 10)
			{
				UM_GameServiceManager.Instance.UnlockAchievement("new_kollekcioner");
			}
			if (iActiveVehiclesCount >= 20)
			{
				UM_GameServiceManager.Instance.UnlockAchievement("advanced_kollekcioner");
			}
			if (iActiveVehiclesCount >= iFullVehiclesCount)
			{
				UM_GameServiceManager.Instance.UnlockAchievement("best_kollekcioned");
			}

			m_audio = GetComponent<AudioSource>();

			yield return null;
			if (selected!=null)
			{
			}
		}

		void OnDestroy()
		{
		}

		public void OnPressShowWeekEventDlg()
		{
			m_weekEventDlg.gameObject.SetActive( true );
		}

		public void SetActiveVehicle(int iId)
		{
			foreach(var elem in m_arList)
			{
				// Only the first element with a matching id is activated; an unknown id changes
				// nothing.
				if (elem.Record.id.Value == iId)
				{
					elem.IsActive = true;
					break;
				}
			}
		}

		public void TryBuySelected()
		{
		}

		public void OnPressUpgrades()
		{
		}

		void UpdateGroup()
		{
			if (Reseption.RcClient.Instance.Rc.Group != null)
			{
				m_startBtn.gameObject.SetActive(false);

				// Only the member in slot 0 counts as the first member and can be offered the
				// start-group button.
				bool bFirstMember = false;
				var members = Reseption.RcClient.Instance.Rc.Group.Members;
				for(int i = 0; i < members.Length; ++i)
				{
					if (members[i] == null)
						continue;

					// The local player's own entry decides whether the ready or the not-ready
					// button shows.
					if (members[i].accountId == Reseption.RcClient.Instance.Rc.AccountId)
					{
						if (i == 0)
							bFirstMember = true;

						m_readyBtn.gameObject.SetActive(!members[i].ready);
						m_notReadyBtn.gameObject.SetActive(members[i].ready);
						m_startGroupBtn.gameObject.SetActive(false);
						m_startBtn.gameObject.SetActive(false);
						break;
					}
				}

				// all members ready ?
				if (bFirstMember)
				{
					// Empty slots are skipped, and any member who is not ready returns early,
					// leaving group start hidden.
					for(int i = 0; i < members.Length; ++i)
					{
						if (members[i] == null)
							continue;

						if (!members[i].ready)
							return;
					}

					m_startGroupBtn.gameObject.SetActive(true);
				}
			}
			else
			{
				m_startGroupBtn.gameObject.SetActive(false);
				m_notReadyBtn.gameObject.SetActive(false);
				m_readyBtn.gameObject.SetActive(false);
				m_startBtn.gameObject.SetActive(true);
			}
		}

		void Update()
		{
			// update messages
			m_messagesView.gameObject.SetActive(Reseption.RcClient.Instance.Rc.NotReadedMessages.Count > 0);

			VehicleListElement closest = null;
			
			foreach(var it in m_arList)
			{
				// Nearness is the absolute world x of each pivot; for example, -0.4 beats 1.2.
				if (closest == null)
					closest = it;
				else
				if (Mathf.Abs(it.ViewPos.x) < Mathf.Abs(closest.ViewPos.x))
					closest = it;
			}

			// When the nearest element changes, the list's audio plays and the previous element is
			// deselected; the nearest element is the selected one.
			if (m_currentSelected != closest)
			if (m_currentSelected!=null)
			{
				m_audio.Play();
				m_currentSelected.SetSelected(false);
			}
			m_currentSelected = closest;
			if (closest != null)
				closest.SetSelected(true);

			UpdateGroup();

			// This runs after UpdateGroup, so it overrides the start button state set there: any
			// current vehicle id above 0 shows the button, even inside a group.
			m_startBtn.gameObject.SetActive(HangarController.CurrentVehicleId>0);
		}

	}
}
