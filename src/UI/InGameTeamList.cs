/*
 * Keeps one scoreboard row per connected player, showing the localized name, kills, deaths and
 * level name, and places each row under either the local player's team list or the opposing one.
 * TeamListDlg.OnConnectPlayer instantiates a row from the prefab and calls Init. Init subscribes
 * to the item's destroy and property-changed events and to the rules' local-team-change event,
 * then fills the texts through OnEnable. A property change refreshes the texts and re-parents the
 * row by comparing teams, and destruction of the item drops the reference and destroys the row.
 * TeamListDlg fades its canvas group in or out in 0.1 alpha steps every 0.05 seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UI.Extensions;
using UnityEngine.UI;
using EntryPoint;
using Core;
using Rules;

namespace UI
{
	public class InGameTeamListElement:MonoBehaviour
	{
		public Text m_name;
		public Text m_kills;
		public Text m_death;
		public Text m_level;

		MMO.Client.Unity.Item m_item;
		RectTransform m_myTeamList;
		RectTransform m_enamyTeamList;

		void OnEnable()
		{
			// When Unity enables a freshly instantiated row, Init has not run yet, so there is no
			// item to display.
			if (m_item == null)
				return;
			
			// Only avatar items carry kill, death and xp stats; for any other item kind the texts
			// are left unchanged.
			var player = m_item as MMO.Client.Unity.Items.AvatarItem;

			if (player!=null)
			{
				m_name.text = Core.Game.Instance.LocalizeString(m_item.Name, m_item.IsAi);
				m_kills.text = player.KillsStats.ToString();
				m_death.text = player.DeathStats.ToString();
                m_level.text = Core.Game.Instance.Xp2LevelName(player.Xp);
            }
		}

		void OnDestroy()
		{
			// The row is unsubscribed from the item's events only when Rules exists.
			if (Core.Game.Instance.Rules != null)
			{
				var rules = Core.Game.Instance.Rules;
				rules.onChangeLocalPlayerTeam -= OnLocalPlayerChangeTeam;
				if (m_item != null)
				{
					m_item.OnDestroy -= OnItemDestroy;
					m_item.PropertyChanged -= OnPropChanged;
				}
			}
		}

		public void Init(MMO.Client.Unity.Item item, RectTransform myTeam, RectTransform enamyTeam)
		{
			m_item = item;
			m_item.OnDestroy += OnItemDestroy;
			m_item.PropertyChanged += OnPropChanged;

			m_myTeamList = myTeam;
			m_enamyTeamList = enamyTeam;

			// OnEnable is reused here to fill the texts at once; the row still has no team parent
			// until a property change or a team change places it.
			OnEnable();

			var rules = Core.Game.Instance.Rules;
			rules.onChangeLocalPlayerTeam += OnLocalPlayerChangeTeam;
		}

		void OnPropChanged(MMO.Client.Unity.Item item, string name, object val)
		{
			// Unlike OnEnable, this handler does not check the cast, so the item is expected to be
			// an AvatarItem.
			var player = m_item as MMO.Client.Unity.Items.AvatarItem;

			m_name.text = Core.Game.Instance.LocalizeString(m_item.Name, m_item.IsAi);
			m_kills.text = player.KillsStats.ToString();
			m_death.text = player.DeathStats.ToString();
            m_level.text = Core.Game.Instance.Xp2LevelName(player.Xp);

            // switch team if changed
            if (Core.Game.Instance.Rules.LocalPlayer!=null && Core.Game.Instance.Rules.LocalPlayer.Item!=null)
				if (m_item.Team == Core.Game.Instance.Rules.LocalPlayer.Item.Team)
					transform.SetParent(m_myTeamList, false);
				else
					transform.SetParent(m_enamyTeamList, false);
		}

		void OnLocalPlayerChangeTeam()
		{
			if (m_item == null)
				return;
			
			// This handler does not check LocalPlayer for null the way OnPropChanged does, so a
			// local player item must exist when the team-change event fires.
			if (m_item.Team == Core.Game.Instance.Rules.LocalPlayer.Item.Team)
				transform.SetParent(m_myTeamList, false);
			else
				transform.SetParent(m_enamyTeamList, false);
		}

		void OnItemDestroy(MMO.Client.Unity.Item item)
		{
			// Clearing the item first makes OnEnable and the team-change handler return early for
			// the rest of the row's life.
			m_item = null;
			AppEntry.DestroyGameObject(this.gameObject, 0f);
		}
	}


	public class TeamListDlg:MonoBehaviour
	{
		public CanvasGroup m_group;
		public RectTransform m_myTeamList;
		public RectTransform m_enamyTeamList;
		public InGameTeamListElement m_elementPref;

		void Start() 
		{

		}

		void OnDestroy()
		{

		}

		public void OnConnectPlayer(MMO.Client.Unity.Item item)
		{
			// The row is not parented here; its own handlers move it under one of the two lists.
			var element = Instantiate(m_elementPref);
			element.Init(item, m_myTeamList, m_enamyTeamList);
		}


		public void Show(bool bShow)
		{
			if (bShow)
				this.gameObject.SetActive(true);

			// When hiding, the object stays active until the fade-out coroutine finishes and
			// deactivates it. A fade still running the other way is stopped first.
			StopAllCoroutines();
			StartCoroutine(AnimateShow(bShow));
		}

		/// <summary>
		/// Starting from alpha 0, it takes about nine 0.05 s steps, roughly 0.45 s, to reach 0.9
		/// before alpha snaps to 1.
		/// </summary>
		IEnumerator AnimateShow(bool bShow)
		{
			while(true)
			{
				yield return new WaitForSeconds(0.05f);
				if (bShow)
				{
					m_group.alpha += 0.1f;
					if (m_group.alpha >= 0.9f)
						break;
				}
				else
				{
					m_group.alpha -= 0.1f;
					if (m_group.alpha <= 0.1f)
						break;
				}
			}

			if (bShow)
				m_group.alpha = 1f;
			else
				this.gameObject.SetActive(false);
		}

		void Update() 
		{
				
		}
	}
}
