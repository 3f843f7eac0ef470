/*
 * Shows a countdown on one upgrade button while the client's active upgrade has this button's type
 * and belongs to the hangar's current vehicle. Refresh decides whether to enter the waiting state.
 * It uses the cached ActiveUpgrade, or, when none is cached, the reply to a TryStartUpgrade
 * request sent with true. Update then recomputes the remaining seconds each frame. It hides the
 * timer once the upgrade is gone, moves to another vehicle or runs out.
 */
using UnityEngine;
using UnityEngine.UI;

using MMO.Common;
using MMO.Common.Operations;
using MMO.Client.Unity.Operations;
using StaticData;
using Utils;


namespace UI.Arsenal
{
    public class UpgradeButton : MonoBehaviour
    {
        public Text m_timer;
        public EUpgradeType m_eType;
        /// <summary>
        /// True while the timer is counting. Only SwicthToWaitState sets it, and Update clears it
        /// on each of its exit paths.
        /// </summary>
        private bool m_bWaitUpgrade = false;

        private void Awake()
        {
            Refresh();
        }

        public void Refresh()
        {
            // Hidden first so that a button which no longer matches keeps no timer from an earlier
            // refresh.
            m_timer.gameObject.SetActive(false);

            if (Reseption.RcClient.Instance.Rc.ActiveUpgrade == null)
            {
                Cl2Rc_TryStartUpgrade.SendRequest(Reseption.RcClient.Instance.Rc, m_eType, HangarController.CurrentVehicleId, true,
                    OnResive_TryStartUpgrade);
            }
            else
            {
                MMO.Client.Unity.Reseption.ActiveUpgrade activeUpgrade = Reseption.RcClient.Instance.Rc.ActiveUpgrade;

                if (activeUpgrade.UpgradeType != m_eType)
                    return;

                if (activeUpgrade.VehicleId != HangarController.CurrentVehicleId)
                    return;

                SwicthToWaitState();
            }
        }

        void OnResive_TryStartUpgrade(IOperationHandler handler, EOpRet eRet)
        {
            if (eRet != EOpRet.Success)
                return;

            Cl2Rc_TryStartUpgrade.Handler opHandler = handler as Cl2Rc_TryStartUpgrade.Handler;

            if (opHandler != null)
            {
                // A zero error code is not enough on its own: the upgrade set by the reply must
                // also be of this type and on the current vehicle. Both comparisons read
                // ActiveUpgrade directly, so a zero error code requires an active upgrade to be
                // set.
                if (opHandler.Response.m_iErrorCode == 0
                    && Reseption.RcClient.Instance.Rc.ActiveUpgrade.UpgradeType == m_eType
                    && Reseption.RcClient.Instance.Rc.ActiveUpgrade.VehicleId == HangarController.CurrentVehicleId)
                {
                    SwicthToWaitState();
                }
            }
        }

        void SwicthToWaitState()
        {
            m_bWaitUpgrade = true;

            // Cleared so the previous countdown is not shown before the next Update writes the new
            // value.
            m_timer.text = string.Empty;
            m_timer.gameObject.SetActive(true);
        }

        void Update()
        {
            if (m_bWaitUpgrade)
            {
                if (Reseption.RcClient.Instance.Rc.ActiveUpgrade == null)
                {
                    m_bWaitUpgrade = false;
                    m_timer.gameObject.SetActive(false);

                    return;
                }

                // Only the vehicle is rechecked here, because the upgrade type was matched before
                // the waiting state was entered.
                if (Reseption.RcClient.Instance.Rc.ActiveUpgrade.VehicleId != HangarController.CurrentVehicleId)
                {
                    m_bWaitUpgrade = false;
                    m_timer.gameObject.SetActive(false);

                    return;
                }

                m_timer.gameObject.SetActive(true);

                vehicle vh = StaticDb.Instance.vehicle[HangarController.CurrentVehicleId];
                // The table is indexed with Level - 1, so the entry whose required_time counts
                // down is the one just below the active upgrade's Level.
                vehicle_upgrades vu = Reseption.RcClient.Instance.Rc.UpgradeManager.GetUpgrade(vh.upgrade_table.Value, Reseption.RcClient.Instance.Rc.ActiveUpgrade.Level - 1);

                int iTime = vu.required_time.Value;
                int iRespDt = (int)(Time.time - Reseption.RcClient.Instance.Rc.ActiveUpgrade.ResponceTime);

                // Remaining seconds are the required time, minus whole seconds since the reply,
                // minus TimeDiff. For example, with 600 required, 100.7 s elapsed (truncated to
                // 100) and a TimeDiff of 5, the result is 495.
                int iTimeInSec = iTime - iRespDt - Reseption.RcClient.Instance.Rc.ActiveUpgrade.TimeDiff;

                // A value of zero still shows. The timer is hidden only once the value turns
                // negative.
                if (iTimeInSec >= 0)
                {
                    m_timer.text = TimeUtils.Time2Str(iTimeInSec);
                }
                else
                {
                    m_timer.gameObject.SetActive(false);
                    m_bWaitUpgrade = false;
                }
            }
        }
    }
}
