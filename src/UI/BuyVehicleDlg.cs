/*
 * A vehicle draw played with thimbles. OnStartBuy sends a purchase for vehicle id -1 and starts
 * the mix animation. The server reply sets MIXED_SUCCESS, and MixAnimation, after at least two
 * seconds, waits for that state before idling the animator and allowing a pick. OnSelect then
 * reveals the returned vehicle under the chosen thimble and shows the play button. EState orders
 * these steps and gates input, and OnEnable resets all of it.
 */
using UnityEngine;
using System.Collections;
using MMO.Client.Unity.Reseption;
using MMO.Common;
using MMO.Common.Operations;
using MMO.Client.Unity.Operations;
using LevelObjects;
using EntryPoint;
using UnityEngine.UI;

namespace UI {
	public class BuyVehicleDlg : MonoBehaviour 
	{
		public SelectCharacterScreen m_root;
		public Button m_buyBtn;
		public Transform m_playBtn;
		public Animator m_boxAnimator;
		public Transform[] m_pivots;
		public Transform[] m_thimble;
		public Transform m_selectionEffect;

		public enum EState
		{
			START = 0,
			MIXED,
			MIXED_SUCCESS,
			WAIT_SELECT,
			SELECTED
		};

		private EState m_state;
        private TankView m_view;
		private int m_vehicleId;
		private Transform m_effect;

		public void OnStartBuy()
		{
			m_buyBtn.gameObject.SetActive(false);
			m_playBtn.gameObject.SetActive(false);
			m_state = EState.MIXED;

            Reseption.RcClient.Instance.Rc.TryBuyVehicle(-1, string.Empty, string.Empty, string.Empty, OpBuyVehicleResult);

            m_boxAnimator.SetTrigger("mix");
			StartCoroutine(MixAnimation());
		}

		public void OnSelect(int iId)
		{
			// Picks are ignored until mixing has finished, and after the first pick.
			if(m_state != EState.WAIT_SELECT) return;
			m_state = EState.SELECTED;

			m_boxAnimator.SetInteger("select", iId);

			StartCoroutine(AnimateSelection(iId));
		}

		IEnumerator AnimateSelection(int iId)
		{
			// iId is 1-based, so 1 uses the first thimble and the first pivot.
			Transform thimble = m_thimble[iId-1];

			if(m_selectionEffect != null)
			{
				m_effect = Instantiate(m_selectionEffect, thimble.position, thimble.rotation) as Transform;
				m_effect.localScale = new Vector3(6f, 6f, 6f);
				m_effect.parent = transform;
				AppEntry.DestroyGameObject(m_effect.gameObject, 40f);
			}

			yield return new WaitForSeconds(0.1f);

			var parent = m_pivots[iId-1];
			
            // The vehicle shown is the one the server returned, whichever thimble was chosen.
            m_view = Factory.Instance.InstanceTankView(m_vehicleId, parent);
            m_view.transform.localScale = Vector3.one;
            m_view.EnableParticles(false);

			yield return new WaitForSeconds(1f);
			
			m_playBtn.gameObject.SetActive(true);
		}

		IEnumerator MixAnimation()
		{
			yield return new WaitForSeconds(2f);
			while(true)
			{
                yield return null;
                if (m_state == EState.MIXED_SUCCESS)
				{
	                m_boxAnimator.SetTrigger("idle");
					yield return null;
					m_state = EState.WAIT_SELECT;
					break;
				}
			}
		}

		public void OpBuyVehicleResult(IOperationHandler handler, EOpRet retCode)
		{
			// Set on any reply so that MixAnimation, which polls once per frame, can move on.
			m_state = EState.MIXED_SUCCESS;

            var response = (MMO.Client.Unity.Operations.TryBuyVehicle.Handler)handler;
            if (response.Response.m_bSuccess)
            {
                m_vehicleId = response.Response.m_iVehicleId;
			    m_root.SelectedVehicle = m_vehicleId;
            }
            else
            {
                // A failed purchase resets the dialog to its start state.
                OnEnable();
            }
		}

		void OnEnable()
		{
			m_state = EState.START;
			m_boxAnimator.ResetTrigger("idle");
			m_boxAnimator.ResetTrigger("mix");
			m_boxAnimator.SetTrigger("idle");
			m_boxAnimator.SetInteger("select", 0);

			m_playBtn.gameObject.SetActive(false);
			m_buyBtn.gameObject.SetActive(true);
			if(m_effect != null)
			{
				AppEntry.DestroyGameObject(m_effect.gameObject, 0f);
			}
			m_effect = null;
			if(m_view != null)
			{
                AppEntry.DestroyGameObject(m_view.gameObject, 0f);
			}
            m_view = null;
		}
		
		// Update is called once per frame
		void Update()
		{
			// Spins the revealed model about its local Y axis at 40 degrees per second.
			if (m_view != null)
				m_view.transform.localRotation = m_view.transform.localRotation * Quaternion.Euler(0, 40*Time.deltaTime, 0);
		}
	}
}
