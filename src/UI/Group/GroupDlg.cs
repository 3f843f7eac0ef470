/*
 * Shows the player's group as a row of slots that fades in while a group exists and stays hidden
 * otherwise. It listens to the Rc session's group state changes only while enabled, and each
 * change rebuilds every slot from the current member list.
 */
using System.Collections;
using MMO.Client.Unity.Reseption;
using MMO.Common.NetData;
using MMO.Common.Operations;
using Reseption;
using UI.Group;
using UnityEngine;

namespace UI.Group
{
    public class GroupDlg : MonoBehaviour
    {
        public GroupSlot[] m_arSlots;
        public CanvasGroup m_canvasGroup;

        /// <summary>
        /// The panel starts hidden and non-interactable, and the fade-in runs only if a group
        /// already exists.
        /// </summary>
        void OnEnable()
        {
            m_canvasGroup.interactable = false;
            m_canvasGroup.alpha = 0f;
            RcClient.Instance.Rc.OnChangeGroupState += OnChangeGroupState;

            RebuildGroupView();

            if (RcClient.Instance.Rc.Group != null)
            {
                StartCoroutine(AnimateShow());
            }
        }

        void OnDisable()
        {
            RcClient.Instance.Rc.OnChangeGroupState -= OnChangeGroupState;
        }

        public void OnPressExitGroup()
        {
            MMO.Client.Unity.Operations.Cl2Rc_GroupAction.SendRequest(RcClient.Instance.Rc, EGroupAction.Exit, null);
        }

        /// <summary>
        /// Create fades the panel in and Remove hides it. Every command, including any other
        /// command, then rebuilds the slots.
        /// </summary>
        void OnChangeGroupState(Rc2Cl_ChangeGroupState state)
        {
            switch ((EGroupStateCommand)state.m_state)
            {
                case EGroupStateCommand.Create:
                    CreateGroup(state);
                break;
                case EGroupStateCommand.Remove:
                    DeleteGroup(state);
                break;
            }

            RebuildGroupView();
        }

        void CreateGroup(Rc2Cl_ChangeGroupState state)
        {            
            StartCoroutine(AnimateShow());
        }

        void DeleteGroup(Rc2Cl_ChangeGroupState state)
        {
            StopAllCoroutines();
            m_canvasGroup.interactable = false;
            m_canvasGroup.alpha = 0f;
        }

        /// <summary>
        /// Member i fills slot i, so m_arSlots needs at least as many entries as Members. An empty
        /// member entry shows a free slot.
        /// </summary>
        void RebuildGroupView()
        {
            var group = RcClient.Instance.Rc.Group;
            if (group == null)
            {
                m_canvasGroup.interactable = false;
                m_canvasGroup.alpha = 0f;
                return;
            }
                        
            //Rebuild
            for(int i = 0; i < group.Members.Length; ++i)
            {
                if(group.Members[i] == null)
                {
                    m_arSlots[i].SetFree();
                }
                else
                {
                    m_arSlots[i].SetFull(group.Members[i].name, group.Members[i].accountId, group.Members[i].ready);
                }
            }
        }

        /// <summary>
        /// Raises alpha by 0.05 every 0.05 seconds, so from 0 it reaches the limit after 20 steps,
        /// about one second. It then sets alpha to exactly 1 and enables input.
        /// </summary>
        IEnumerator AnimateShow()
        {
            while(true)
            {
                yield return new WaitForSeconds(0.05f);
                m_canvasGroup.alpha += 0.05f;
                if(m_canvasGroup.alpha >= 0.99f)
                    break;
            }
            m_canvasGroup.interactable = true;
            m_canvasGroup.alpha = 1f;
        }
    }
}
