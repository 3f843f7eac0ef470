/*
 * Shows or hides its object according to whether the local player's team matches m_iTeamId,
 * re-checked each time the rules report a team change. Start polls once per frame until
 * Game.Instance.Rules exists, then subscribes.
 */
using System.Collections;
using Core;
using UnityEngine;

namespace Rules
{
    public class TeamVisibleChange : MonoBehaviour
    {
        public int m_iTeamId;
        public bool m_bVisibleIfFriend;
        public bool m_bVisibleIfEnamy;

        IEnumerator Start()
        {
            while (true)
            {
                if (Game.Instance.Rules == null)
                {
                    yield return null;
                    continue;
                }
                Game.Instance.Rules.onChangeLocalPlayerTeam += OnChangeLocalPlayerTeam;
                break;
            }
        }

        public void OnDestroy()
        {
            if (Game.Instance.Rules != null)
                Game.Instance.Rules.onChangeLocalPlayerTeam -= OnChangeLocalPlayerTeam;
        }

        /// <summary>
        /// m_bVisibleIfEnamy wins when both flags are set, and with neither set the active state is
        /// left as is. The handler stays subscribed while the object is inactive, so it can
        /// reactivate it.
        /// </summary>
        void OnChangeLocalPlayerTeam()
        {
            if (m_bVisibleIfEnamy)
            {
                gameObject.SetActive(Game.Instance.Rules.LocalPlayer.Item.Team != m_iTeamId);
            }
            else if(m_bVisibleIfFriend)
            {
                gameObject.SetActive(Game.Instance.Rules.LocalPlayer.Item.Team == m_iTeamId);
            }
        }
    }
}
