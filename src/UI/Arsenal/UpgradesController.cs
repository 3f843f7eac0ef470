/*
 * Coordinates the upgrade screen: the tank stat panel, the single upgrade detail view and the row
 * of upgrade buttons. OnEnable wires the detail view's start and complete events, builds the
 * vehicle record with its stored upgrades applied, and opens Armor. The four press handlers all
 * route through SelectUpgrade. CheckAdditiveUpgrade clears the stat gain previews, then shows one
 * for the selected type if that type can still be upgraded and is not already running. After a
 * start the buttons refresh, and after completion the stats are rebuilt; CheckCurrentUpgrade shows
 * a dialog about the running upgrade that can jump to its tank.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using MMO.Common;
using MMO.Client.Unity;
using StaticData;
using MMO.Common.Operations;
using MMO.Client.Unity.Operations;

namespace UI.Arsenal
{
    public class UpgradesController : MonoBehaviour
    {
        #region Fields
        public HangarController m_hangarController;
        public TankInfoView m_tankInfoView;
        public UpgradeInfoView m_upgradeInfoView;
        /// <summary>
        /// Refreshed together after an upgrade starts or the tank changes.
        /// </summary>
        public UpgradeButton[] m_upgradeButtons;
        public GameObject m_currentUpgradeModal;
        /// <summary>
        /// GetUpgradeIcon reads index 0 for Armor, 1 for Gun, 2 for Tower and 3 for Engine.
        /// </summary>
        public Sprite[] m_upgradeSprites;

        #endregion

        #region Variables
        /// <summary>
        /// Items list cached in OnEnable. CheckCurrentUpgrade searches it, so it needs OnEnable to
        /// have run first.
        /// </summary>
        private List<StaticData.item> m_vehicles;
        #endregion

        #region Methods

        void Awake()
        {
            // Kept hidden until OnEnable shows it.
            m_upgradeInfoView.gameObject.SetActive(false);
        }

        void OnEnable()
        {
            m_vehicles = Reseption.RcClient.Instance.Rc.Items;
            int iCurrentVehicleId = HangarController.CurrentVehicleId;

            UpdateNavigation();

            m_upgradeInfoView.gameObject.SetActive(true);
            // Both handlers are removed in OnDisable.
            m_upgradeInfoView.onUpgradeStart += OnUpgradeStart;
            m_upgradeInfoView.onUpgradeComplite += OnUpgradeComplite;

            item outItem = null;
            StaticData.vehicle vh = ApplyUpgradeParams(HangarController.CurrentVehicleId, out outItem);
            m_tankInfoView.UpdateView(vh, outItem);
            // Armor is the type shown first, both here and after a tank change.
            m_upgradeInfoView.Select(EUpgradeType.Armor, HangarController.CurrentVehicleId);

            // With no cached active upgrade, a TryStartUpgrade with true is sent for Armor. A
            // successful reply recomputes the preview for whatever type the detail view holds at
            // that point.
            if (Reseption.RcClient.Instance.Rc.ActiveUpgrade == null)
            {
                Cl2Rc_TryStartUpgrade.SendRequest(Reseption.RcClient.Instance.Rc, EUpgradeType.Armor, HangarController.CurrentVehicleId, true,
                    OnResive_TryStartUpgrade);
            }
        }

        void OnResive_TryStartUpgrade(IOperationHandler handler, EOpRet eRet)
        {
            if (eRet != EOpRet.Success)
                return;

            CheckAdditiveUpgrade(m_upgradeInfoView.UpgradeType);
        }

        void OnDisable()
        {
            m_upgradeInfoView.onUpgradeStart -= OnUpgradeStart;
            m_upgradeInfoView.onUpgradeComplite -= OnUpgradeComplite;
            // Hidden again, so that showing it in OnEnable clears its panels before Select fills them.
            m_upgradeInfoView.gameObject.SetActive(false);
        }

        void ChangeTank(int vehicleId)
        {
            // Stays -1 when the vehicle is not in VehicleSlots, and -1 is still assigned to
            // SelectedSlot.
            int iNewIndex = -1;
            for(int i = 0; i < Reseption.RcClient.Instance.Rc.VehicleSlots.Count;i++)
            {
                if(Reseption.RcClient.Instance.Rc.VehicleSlots[i] == vehicleId)
                {
                    iNewIndex = i;
                    break;
                }
            }

            // Set before the views are rebuilt from HangarController.CurrentVehicleId and before
            // ChangeSlot runs at the end.
            HangarController.SelectedSlot = iNewIndex;

            item outItem = null;
            StaticData.vehicle vh = ApplyUpgradeParams(HangarController.CurrentVehicleId, out outItem);
            m_tankInfoView.UpdateView(vh, outItem);
            m_upgradeInfoView.Select(EUpgradeType.Armor, HangarController.CurrentVehicleId);

            CheckAdditiveUpgrade(EUpgradeType.Armor);

            foreach (UpgradeButton b in m_upgradeButtons)
            {
                b.Refresh();
            }

            m_hangarController.ChangeSlot();
        }

        void UpdateNavigation()
        {
        }

        public void OnPressSelectTower()
        {
            SelectUpgrade(EUpgradeType.Tower);
        }

        public void OnPressSelectCannon()
        {
            SelectUpgrade(EUpgradeType.Gun);
        }

        public void OnPressSelectArmor()
        {
            SelectUpgrade(EUpgradeType.Armor);
        }

        public void OnPressSelectEngine()
        {
            SelectUpgrade(EUpgradeType.Engine);
        }

        /// <summary>
        /// Activates the detail view in case it is hidden, then redraws it and the preview for
        /// eType.
        /// </summary>
        private void SelectUpgrade(EUpgradeType eType)
        {
            m_upgradeInfoView.gameObject.SetActive(true);
            m_upgradeInfoView.Select(eType, HangarController.CurrentVehicleId);

            CheckAdditiveUpgrade(eType);
        }


        void CheckAdditiveUpgrade(EUpgradeType eType)
        {
            // All four previews are cleared first, so at most one is shown when this call returns.
            m_tankInfoView.m_attackSpeed.HideAdditiveInfo();
            m_tankInfoView.m_damage.HideAdditiveInfo();
            m_tankInfoView.m_armor.HideAdditiveInfo();
            m_tankInfoView.m_velocity.HideAdditiveInfo();

            if (Reseption.RcClient.Instance.Rc.ActiveUpgrade != null)
            {
                var au = Reseption.RcClient.Instance.Rc.ActiveUpgrade;

                // No preview is shown for the upgrade already running on this tank.
                if (au.VehicleId == HangarController.CurrentVehicleId && au.UpgradeType == eType)
                    return;
            }

            item outItem = null;
            StaticData.vehicle vh = ApplyUpgradeParams(HangarController.CurrentVehicleId, out outItem);

            // Stays -1 only if eType matches none of the four cases.
            int iLevel = -1;
            switch (eType)
            {
                case EUpgradeType.Tower:
                    iLevel = outItem.upgrade_tower.Value;
                    break;
                case EUpgradeType.Gun:
                    iLevel = outItem.upgrade_gun.Value;
                    break;
                case EUpgradeType.Armor:
                    iLevel = outItem.upgrade_armor.Value;
                    break;
                case EUpgradeType.Engine:
                    iLevel = outItem.upgrade_engine.Value;
                    break;
            }

            // A type at max gets no preview. Otherwise the entry at the stored level supplies the
            // gain.
            bool bIsMax = Reseption.RcClient.Instance.Rc.UpgradeManager.UpgradeIsMax(vh.upgrade_table.Value, iLevel);

            if (bIsMax)
                return;

            StaticData.vehicle_upgrades u = Reseption.RcClient.Instance.Rc.UpgradeManager.GetUpgrade(vh.upgrade_table.Value, iLevel);

            // Each stat view gets the level, the type, the stat from the upgraded record and the
            // entry's increment. Tower pairs attackspeed with attack_speed, Gun damage with
            // damage, Armor hardness with armor, and Engine speed with velocity.
            switch (eType)
            {
                case EUpgradeType.Tower:
                    m_tankInfoView.m_attackSpeed.UpdateView(iLevel, EUpgradeType.Tower, vh.attackspeed.Value, u.attack_speed.Value);
                    break;
                case EUpgradeType.Gun:
                    m_tankInfoView.m_damage.UpdateView(iLevel, EUpgradeType.Gun, vh.damage.Value, u.damage.Value);
                    break;
                case EUpgradeType.Armor:
                    m_tankInfoView.m_armor.UpdateView(iLevel, EUpgradeType.Armor, vh.hardness.Value, u.armor.Value);
                    break;
                case EUpgradeType.Engine:
                    m_tankInfoView.m_velocity.UpdateView(iLevel, EUpgradeType.Engine, vh.speed.Value, u.velocity.Value);
                    break;
            }
        }

        public static string GetUpgradeName(EUpgradeType upgradeType)
        {
            // The key is the prefix plus the enum name, for example UPGRADE_NAME_Gun.
            return LocalizedText.GetText("UPGRADE_NAME_" + upgradeType.ToString());
        }

        public static string GetUpgradeDescription(EUpgradeType upgradeType)
        {
            return LocalizedText.GetText("UPGRADE_INFO_" + upgradeType.ToString());
        }

        void OnUpgradeComplite(EUpgradeType obj)
        {
            item outItem = null;
            StaticData.vehicle vh = ApplyUpgradeParams(HangarController.CurrentVehicleId, out outItem);
            // Stats are rebuilt from the item's new levels before the preview is recomputed for
            // the detail view's current type.
            m_tankInfoView.UpdateView(vh, outItem);

            CheckAdditiveUpgrade(m_upgradeInfoView.UpgradeType);
        }

        void OnUpgradeStart()
        {
            // Each button checks again whether the new active upgrade is its own.
            foreach(UpgradeButton b in m_upgradeButtons)
            {
                b.Refresh();
            }

            if (Reseption.RcClient.Instance.Rc.ActiveUpgrade == null)
            {
                Cl2Rc_TryStartUpgrade.SendRequest(Reseption.RcClient.Instance.Rc, EUpgradeType.Armor, HangarController.CurrentVehicleId, true,
                    OnResive_TryStartUpgrade);
            }
        }

        /// <summary>
        /// Copies the static record's id, stats, name, level and upgrade table into the record from
        /// StaticDb.InstantiateVehicleRecord. It then applies each matching item's four upgrade
        /// levels and returns the record. The item parameter receives the matching item, or stays
        /// null when none matches.
        /// </summary>
        public StaticData.vehicle ApplyUpgradeParams(int iVehicleId, out item item)
        {
            StaticData.vehicle VEHICLE_OLD = StaticDb.Instance.vehicle[iVehicleId];

            item = null;
            StaticData.vehicle VEHICLE = StaticDb.InstantiateVehicleRecord;
            VEHICLE.id.Value = VEHICLE_OLD.id.Value;
            VEHICLE.damage.Value = VEHICLE_OLD.damage.Value;
            VEHICLE.attackspeed.Value = VEHICLE_OLD.attackspeed.Value;
            VEHICLE.hardness.Value = VEHICLE_OLD.hardness.Value;
            VEHICLE.speed.Value = VEHICLE_OLD.speed.Value;
            VEHICLE.name.Value = VEHICLE_OLD.name.Value;
            VEHICLE.level.Value = VEHICLE_OLD.level.Value;
            VEHICLE.upgrade_table.Value = VEHICLE_OLD.upgrade_table.Value;


            foreach (StaticData.item it in Reseption.RcClient.Instance.Rc.Items)
            {
                if (it.vehicle_id.Value == iVehicleId)
                {
                    // The applied count is the absolute level, minus one when the level is
                    // negative. For example, 3 applies 3, -3 applies 2 and 0 applies 0.
                    StaticData.Upgrades.UpgradesInfo.ApplyAllUpgradesTower(VEHICLE, System.Math.Abs(it.upgrade_tower.Value) + (it.upgrade_tower.Value <0 ? -1 : 0));
                    StaticData.Upgrades.UpgradesInfo.ApplyAllUpgradesGun(VEHICLE, System.Math.Abs(it.upgrade_gun.Value) + (it.upgrade_gun.Value < 0 ? -1 : 0));
                    StaticData.Upgrades.UpgradesInfo.ApplyAllUpgradesArmor(VEHICLE, System.Math.Abs(it.upgrade_armor.Value) + (it.upgrade_armor.Value < 0 ? -1 : 0));
                    StaticData.Upgrades.UpgradesInfo.ApplyAllUpgradesEngine(VEHICLE, System.Math.Abs(it.upgrade_engine.Value) + (it.upgrade_engine.Value < 0 ? -1 : 0));

                    // The loop does not stop at a match, so with several matching items the last
                    // one is returned.
                    item = it;
                }
            }

            return VEHICLE;
        }

        public bool CheckCurrentUpgrade()
        {
            if (MMO.Client.Unity.Reseption.Rc.Instance.ActiveUpgrade == null)
                return false;

            MMO.Client.Unity.Reseption.ActiveUpgrade activeUpgrade = Reseption.RcClient.Instance.Rc.ActiveUpgrade;

            int iSlot = -1;
            for (int i = 0; i < m_vehicles.Count; i++)
            {
                if (m_vehicles[i].vehicle_id.Value == activeUpgrade.VehicleId)
                {
                    iSlot = i;
                    break;
                }
            }

            ModalWindow outModal = null;

            // outModal is set by the callback given to ShowDialog, then passed to Show and closed
            // by the confirm delegate.
            CurrentUpgradeInfoView loc = UIManager.Instance().ShowDialog<CurrentUpgradeInfoView>(m_currentUpgradeModal,
                LocalizedText.GetText("MODAL.VEHICLE_UPGRADE"),
                delegate (ModalWindow tempModal) {
                    outModal = tempModal;      
                });

            vehicle vh = StaticDb.Instance.vehicle[activeUpgrade.VehicleId];
            // Remaining seconds use the same formula as the detail view's countdown.
            StaticData.vehicle_upgrades u1 = Reseption.RcClient.Instance.Rc.UpgradeManager.GetUpgrade(vh.upgrade_table.Value, Reseption.RcClient.Instance.Rc.ActiveUpgrade.Level - 1);

            int iTime = u1.required_time.Value;
            int iRespDt = (int)(Time.time - Reseption.RcClient.Instance.Rc.ActiveUpgrade.ResponceTime);

            int iTimeInSec = iTime - iRespDt - Reseption.RcClient.Instance.Rc.ActiveUpgrade.TimeDiff;

            // Copied to a local so the delegate switches to the vehicle captured at this point.
            int iVehicleId = activeUpgrade.VehicleId;

            loc.Show(vh.name.Value, 
                null, 
                GetUpgradeIcon(activeUpgrade.UpgradeType),
                GetUpgradeName(activeUpgrade.UpgradeType), 
                iTimeInSec,
                outModal,
                delegate 
                {
                    // Moves to the upgrading tank first, then opens the running upgrade's type
                    // there.
                    ChangeTank(iVehicleId);
                    SelectUpgrade(Reseption.RcClient.Instance.Rc.ActiveUpgrade.UpgradeType);

                    outModal.Close();
                });

            return false;
        }

        private Sprite GetUpgradeIcon(EUpgradeType type)
        {
            if(type == EUpgradeType.Armor)
                return m_upgradeSprites[0];
            else if(type == EUpgradeType.Gun)
                return m_upgradeSprites[1];
            else if(type == EUpgradeType.Tower) 
                return m_upgradeSprites[2];
            else if(type == EUpgradeType.Engine)
                return m_upgradeSprites[3];

            return null;
        }

        #endregion
    }

}
