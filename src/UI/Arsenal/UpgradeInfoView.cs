/*
 * Detail panel for one upgrade type on the current hangar vehicle. It shows the level, the effect
 * text, and either a start offer, a running countdown or a finished state. Select reads the stored
 * level from the vehicle's item and the upgrade table, then picks which panel to show.
 * PressStartUpgrade checks funds and sends a start request, and the reply enters the waiting
 * state. Update counts down each frame and sends an end request when time runs out;
 * PressEndUpgrade sends one when the player pays. A successful end reply reruns Select and raises
 * onUpgradeComplite. State is shared through the client's ActiveUpgrade and
 * HangarController.CurrentVehicleId.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using MMO.Common.Operations;
using StaticData;
using MMO.Client.Unity.Operations;
using MMO.Common;
using MMO.Client.Unity.Reseption;

namespace UI.Arsenal
{
    public class UpgradeInfoView : MonoBehaviour
    {
        #region Fields

        public Text     m_name;
        public Image    m_nameIcon;
        public Text     m_info;
        public Text     m_level;

        public Button   m_buttonStartUpgrade;
        public Image    m_iconPrice;
        public Text     m_startPrice;
        public Text     m_startTime;

        public Button   m_buttonAccelerateUpgrade;
        public Text     m_acceleratePrice;
        public Text     m_progressTime;

        public bool m_isSmallView;
        /// <summary>
        /// Raised with this view's type after a successful end reply, once Select has redrawn the
        /// panel from the new level.
        /// </summary>
        public Action<EUpgradeType> onUpgradeComplite;
        /// <summary>
        /// Raised right after the start request is sent, before its reply arrives.
        /// </summary>
        public Action onUpgradeStart;

        /// <summary>
        /// Start, progress and done panels. OnEnable and Select hide all three, then Select or a
        /// start reply shows the one that fits the state.
        /// </summary>
        public Transform m_startContent;
        public Transform m_progressContent;
        public Transform m_doneContent;

        /// <summary>
        /// GetUpgradeSprite reads index 0 for Armor, 1 for Gun, 2 for Tower and 3 for Engine, so
        /// the inspector array must follow that order.
        /// </summary>
        public Sprite[] m_upgradeIcons;
        /// <summary>
        /// GetPriceIcon uses index 0 when the coin price is higher and index 1 otherwise.
        /// </summary>
        public Sprite[] m_priceIcons;

        EUpgradeType m_eType;

        /// <summary>
        /// Level read from the vehicle's item for the selected type. It can be negative, so
        /// CurrentUpgrade and the level label take its absolute value.
        /// </summary>
        int     m_iCurrLevel = 0;
        bool    m_bWaitUpgrade = false;

        UpgradesController m_upgradesController;

        #endregion

        #region Properties

        /// <summary>
        /// Entry for the next upgrade, falling back to the last entry at max. For example, a stored
        /// level of 2 that is not max reads entry 2, while a stored level of 5 at max reads entry
        /// 4.
        /// </summary>
        StaticData.vehicle_upgrades CurrentUpgrade
        {
            get
            {
                StaticData.vehicle vh = StaticDb.Instance.vehicle[HangarController.CurrentVehicleId];
                int level = Mathf.Abs(m_iCurrLevel);
                bool isMax = Reseption.RcClient.Instance.Rc.UpgradeManager.UpgradeIsMax(vh.upgrade_table.Value, level);
                int lvl = isMax ? level - 1 : level;

                return Reseption.RcClient.Instance.Rc.UpgradeManager.GetUpgrade(vh.upgrade_table.Value, lvl);
            }
        }

        public EUpgradeType UpgradeType
        {
            get
            {
                return m_eType;
            }
        }

        #endregion

        #region Methods

        public void OnEnable()
        {
            m_startContent.gameObject.SetActive(false);
            m_progressContent.gameObject.SetActive(false);
            m_doneContent.gameObject.SetActive(false);

            // Found in the scene on each enable. PressStartUpgrade asks it to show the dialog
            // about an upgrade already running.
            m_upgradesController = GameObject.FindObjectOfType<UpgradesController>();

            // A TryStartUpgrade with true is sent only when no active upgrade is cached. Its reply
            // may switch the view to the waiting state for the type already held in m_eType.
            if (Reseption.RcClient.Instance.Rc.ActiveUpgrade == null)
            {
                Cl2Rc_TryStartUpgrade.SendRequest(Reseption.RcClient.Instance.Rc, m_eType, HangarController.CurrentVehicleId, true,
                    OnResive_TryStartUpgrade);
            }
        }

        void OnDisable()
        {
            // A closed view counts down no more: the client finishes the running upgrade itself.
            Reseption.RcClient.Instance.Rc.UpgradeManager.ForceFinishUpgrade = true;
        }

        public void Select(EUpgradeType eType, int iSelVehicleId)
        {
            m_bWaitUpgrade = false;
            m_eType = eType;
            // Raised on every selection. SwicthToWaitState lowers it again when the selected type
            // is the one in progress.
            Reseption.RcClient.Instance.Rc.UpgradeManager.ForceFinishUpgrade = true;

            // The level comes from the first item whose vehicle_id matches. If no item matches,
            // m_iCurrLevel keeps its earlier value.
            foreach (item si in Reseption.RcClient.Instance.Rc.Items)
            {
                if (si.vehicle_id.Value == iSelVehicleId)
                {
                    switch (m_eType)
                    {
                        case EUpgradeType.Armor: m_iCurrLevel = si.upgrade_armor.Value; break;
                        case EUpgradeType.Tower: m_iCurrLevel = si.upgrade_tower.Value; break;
                        case EUpgradeType.Gun: m_iCurrLevel = si.upgrade_gun.Value; break;
                        case EUpgradeType.Engine: m_iCurrLevel = si.upgrade_engine.Value; break;
                    }

                    break;
                }
            }

            vehicle vh = StaticDb.Instance.vehicle[HangarController.CurrentVehicleId];
            bool isMax = Reseption.RcClient.Instance.Rc.UpgradeManager.UpgradeIsMax(vh.upgrade_table.Value, m_iCurrLevel);

            // The label shows the level the next upgrade reaches. For example, a stored 2 that is
            // not max shows 3, while at max the stored level is shown unchanged.
            int level = Mathf.Abs(m_iCurrLevel) + (isMax ? 0 : 1);
            m_level.text = LocalizedText.GetText("LABLE.LEVEL") + " " + level;

            StaticData.vehicle_upgrades u = CurrentUpgrade;

            // Armor shows the entry's armor, Gun its damage, Tower its attack_speed and Engine its
            // velocity. The value is placed into the localized UPGRADE_INFO_ text, for example the
            // key UPGRADE_INFO_Armor.
            int iInfoArg = 0;
            switch (eType)
            {
                case EUpgradeType.Armor:    iInfoArg = u.armor.Value; break;
                case EUpgradeType.Gun:      iInfoArg = u.damage.Value; break;
                case EUpgradeType.Tower:    iInfoArg = u.attack_speed.Value; break;
                case EUpgradeType.Engine:   iInfoArg = u.velocity.Value; break;
            }

            string sUpInfo = LocalizedText.GetText("UPGRADE_INFO_" + eType.ToString());

            m_name.text = LocalizedText.GetText("UPGRADE_NAME_" + eType.ToString());
            m_info.text = String.Format(sUpInfo, iInfoArg );
            m_nameIcon.sprite = GetUpgradeSprite(eType);

            bool bCurrUpgrade = false;

            if (Reseption.RcClient.Instance.Rc.ActiveUpgrade != null
                && Reseption.RcClient.Instance.Rc.ActiveUpgrade.UpgradeType == m_eType
                && Reseption.RcClient.Instance.Rc.ActiveUpgrade.VehicleId == HangarController.CurrentVehicleId)
                bCurrUpgrade = true;

            m_startContent.gameObject.SetActive(false);
            m_progressContent.gameObject.SetActive(false);
            m_doneContent.gameObject.SetActive(false);

            // An upgrade running for this type and vehicle is checked before the max test, so its
            // countdown wins over the done panel.
            if (bCurrUpgrade)
            {
                SwicthToWaitState();
            }
            else if(isMax)
            {
                m_startContent.gameObject.SetActive(false);
                m_progressContent.gameObject.SetActive(false);
                m_doneContent.gameObject.SetActive(true);
            }
            else
            {
                m_startContent.gameObject.SetActive(true);
                m_buttonStartUpgrade.enabled = true;

                // Price and time come from the entry at the raw stored level, the same entry
                // PressStartUpgrade charges for.
                StaticData.vehicle_upgrades u1 = Reseption.RcClient.Instance.Rc.UpgradeManager.GetUpgrade(vh.upgrade_table.Value, m_iCurrLevel);
                m_iconPrice.sprite = GetPriceIcon(u1.price_coins.Value, u1.price_money.Value);
                // Only the larger of the two prices is shown, and a tie counts as a money price.
                // For example, coins 0 and money 50 shows 50 with icon 1.
                m_startPrice.text = (u1.price_coins.Value > u1.price_money.Value ? u1.price_coins.Value : u1.price_money.Value).ToString();
                m_startTime.text = Time2Str(u1.required_time.Value);
            }
        }

        public void PressStartUpgrade()
        {
            // If an upgrade is already running, the controller shows a dialog about it before this
            // press goes further.
            if (m_upgradesController.CheckCurrentUpgrade())
                return;

            vehicle vh = StaticDb.Instance.vehicle[HangarController.CurrentVehicleId];

            StaticData.vehicle_upgrades u1 = Reseption.RcClient.Instance.Rc.UpgradeManager.GetUpgrade(vh.upgrade_table.Value, m_iCurrLevel);

            // Coins are charged only when their price exceeds the money price. NotEnoughtCurrency
            // then checks Golds for coins and Money for money.
            bool isCoinsPrice = u1.price_coins.Value > u1.price_money.Value;
            int price = Mathf.Max(u1.price_coins.Value, u1.price_money.Value);

            if (NotEnoughtCurrency(isCoinsPrice, price))
                return;
            
            m_iconPrice.sprite = GetPriceIcon(u1.price_coins.Value, u1.price_money.Value);
            m_startPrice.text = (u1.price_coins.Value > u1.price_money.Value ? u1.price_coins.Value : u1.price_money.Value).ToString();

            // Disabling the button stops repeated presses from sending more requests until Select
            // enables it again.
            m_buttonStartUpgrade.enabled = false;

            Cl2Rc_TryStartUpgrade.SendRequest(Reseption.RcClient.Instance.Rc, m_eType, HangarController.CurrentVehicleId, false,
                OnResive_TryStartUpgrade);

            if (onUpgradeStart != null)
                onUpgradeStart();
        }

        public void PressEndUpgrade()
        {
            vehicle vh = StaticDb.Instance.vehicle[HangarController.CurrentVehicleId];

            // Uses the same remaining-time formula as Update. The accelerate price is checked
            // against Money, because isCoinsPrice is passed as false.
            StaticData.vehicle_upgrades u1 = Reseption.RcClient.Instance.Rc.UpgradeManager.GetUpgrade(vh.upgrade_table.Value, Reseption.RcClient.Instance.Rc.ActiveUpgrade.Level - 1);

            int iTime = u1.required_time.Value;
            int iRespDt = (int)(Time.time - Reseption.RcClient.Instance.Rc.ActiveUpgrade.ResponceTime);

            int iTimeInSec = iTime - iRespDt - Reseption.RcClient.Instance.Rc.ActiveUpgrade.TimeDiff;

            if (NotEnoughtCurrency(false, CalcAcceleratePrice(iTimeInSec)))
                return;

            // Stays disabled until the next SwicthToWaitState, so each press sends one finish
            // request.
            m_buttonAccelerateUpgrade.enabled = false;

            // Sent with true here, while the automatic finish in Update sends false.
            Cl2Rc_TryEndUpgrade.SendRequest(Reseption.RcClient.Instance.Rc, Reseption.RcClient.Instance.Rc.ActiveUpgrade.UpgradeType, Reseption.RcClient.Instance.Rc.ActiveUpgrade.ItemId, true,
                OnResive_TryEndUpgrade);
        }

        void OnResive_TryEndUpgrade(IOperationHandler handler, EOpRet eRet)
        {
            if (eRet != EOpRet.Success)
                return;

            Cl2Rc_TryEndUpgrade.Handler opHandler = handler as Cl2Rc_TryEndUpgrade.Handler;

            if (opHandler != null)
            {
                // A zero m_retCode ends the wait. Select then redraws the panel from the item's
                // new level before listeners are told.
                if (opHandler.Response.m_retCode==0)
                {
                    m_bWaitUpgrade = false;

                    Select(m_eType, HangarController.CurrentVehicleId);

                    if (onUpgradeComplite != null)
                        onUpgradeComplite(m_eType);
                }
            }
        }

        void OnResive_TryStartUpgrade(IOperationHandler handler, EOpRet eRet)
        {
            if (eRet != EOpRet.Success)
                return;

            Cl2Rc_TryStartUpgrade.Handler opHandler = handler as Cl2Rc_TryStartUpgrade.Handler;

            if (opHandler != null)
            {
                if (opHandler.Response.m_iErrorCode==0
                    && Reseption.RcClient.Instance.Rc.ActiveUpgrade.UpgradeType == m_eType
                    && Reseption.RcClient.Instance.Rc.ActiveUpgrade.VehicleId == HangarController.CurrentVehicleId )
                {
                    SwicthToWaitState();
                }
            }
        }

        void SwicthToWaitState()
        {
            // The accelerate button and time text are hidden here. The next Update shows them
            // again with fresh values.
            m_bWaitUpgrade = true;
            m_startContent.gameObject.SetActive(false);
            m_buttonAccelerateUpgrade.gameObject.SetActive(false);
            m_progressTime.gameObject.SetActive(false);

            m_buttonAccelerateUpgrade.enabled = true;
            m_progressContent.gameObject.SetActive(true);

            // Lowered while waiting; Select raises it again.
            Reseption.RcClient.Instance.Rc.UpgradeManager.ForceFinishUpgrade = false;
        }

        void Update()
        {
            if (m_bWaitUpgrade)
            {
                m_buttonAccelerateUpgrade.gameObject.SetActive(true);
                m_progressTime.gameObject.SetActive(true);

                vehicle vh = StaticDb.Instance.vehicle[HangarController.CurrentVehicleId];
                StaticData.vehicle_upgrades u1 = Reseption.RcClient.Instance.Rc.UpgradeManager.GetUpgrade(vh.upgrade_table.Value, Reseption.RcClient.Instance.Rc.ActiveUpgrade.Level - 1);

                int iTime = u1.required_time.Value;
                int iRespDt = (int)(Time.time - Reseption.RcClient.Instance.Rc.ActiveUpgrade.ResponceTime);

                int iTimeInSec = iTime - iRespDt - Reseption.RcClient.Instance.Rc.ActiveUpgrade.TimeDiff;

                // Counting continues while time is left and the entry has a positive
                // required_time. Otherwise the flag is cleared before the finish request, so
                // Update sends that request only once.
                if (iTimeInSec >=0 && iTime > 0)
                {
                    m_progressTime.text = Time2Str(iTimeInSec);
                    m_acceleratePrice.text = CalcAcceleratePrice(iTimeInSec).ToString();
                }
                else
                {
                    m_bWaitUpgrade = false;
                    m_buttonAccelerateUpgrade.gameObject.SetActive(false);
                    m_progressTime.gameObject.SetActive(false);

                    Cl2Rc_TryEndUpgrade.SendRequest(Reseption.RcClient.Instance.Rc, Reseption.RcClient.Instance.Rc.ActiveUpgrade.UpgradeType, Reseption.RcClient.Instance.Rc.ActiveUpgrade.ItemId, false,
                        OnResive_TryEndUpgrade);
                }
            }
        }

        public string Time2Str(int iTime)
        {
            return Utils.TimeUtils.Time2Str(iTime);
        }

        public Sprite GetUpgradeSprite(EUpgradeType type)
        {
            if(type == EUpgradeType.Armor)
                return m_upgradeIcons[0];
            else if(type == EUpgradeType.Gun)
                return m_upgradeIcons[1];
            else if(type == EUpgradeType.Tower) 
                return m_upgradeIcons[2];
            else if(type == EUpgradeType.Engine)
                return m_upgradeIcons[3];

            return null;
        }

        public Sprite GetPriceIcon(int coins, int money)
        {
            if(coins > money)
            {
                return m_priceIcons[0];
            }
            else
            {
                return m_priceIcons[1];
            }
        }

        /// <summary>
        /// Under ten minutes the price is 1; otherwise it is 2 per whole ten minutes. For example,
        /// 599 s gives 1, 600 s gives 2, and 1500 s (25 min) gives floor(2.5) × 2 = 4. Negative
        /// input also gives 1.
        /// </summary>
        public int CalcAcceleratePrice(int seconds)
        {
            TimeSpan span = new TimeSpan(0,0,seconds);
            if(span.TotalMinutes < 10)
            {
                return 1;
            }
            return Mathf.FloorToInt((float)(span.TotalMinutes / 10.0)) * 2;
        }

        /// <summary>
        /// Returns true and opens the matching shortage dialog when the balance is below the price.
        /// A balance equal to the price passes.
        /// </summary>
        private bool NotEnoughtCurrency(bool isCoinsPrice, int price)
        {
            if (isCoinsPrice)
            {
                if (MMO.Client.Unity.Reseption.Rc.Instance.Golds < price)
                {
                    UIManager.Instance().ShowDialogOfLackCoins(price);

                    return true;
                }
            }
            else
            {
                if (MMO.Client.Unity.Reseption.Rc.Instance.Money < price)
                {
                    UIManager.Instance().ShowDialogOfLackCubes(price);

                    return true;
                }
            }

            return false;
        }

        #endregion
    }

}
