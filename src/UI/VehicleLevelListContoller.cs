/*
 * Builds the garage vehicle list as one tab per static vehicle group, each listing the vehicles
 * whose level lies in that group's range, sorted by level. On enable a coroutine waits a frame
 * between steps while it picks a tab, creates the tab buttons and fills the vehicle container for
 * that tab. The tab comes from PlayerPrefs or is derived from the player's level. Each card gets
 * an info button that opens a dialog. Groups after the player's own group are shown greyed (the
 * next one) or locked (later ones). A purchase re-runs SelectTab to refresh the cards; disabling
 * clears both containers and unsubscribes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using MMO.Client.Unity;
using MMO.Client.Unity.Operations;

using Reseption;

using StaticData;

using UI.Extensions;

using UnityEngine;
using UnityEngine.UI;

using UnityObject = UnityEngine.Object;

namespace UI
{
    public class VehicleLevelListContoller : MonoBehaviour
    {
        private Dictionary<string, List<vehicle>> m_groups;

        /// <summary>
        /// The dictionary is built once and reused. A vehicle lands in every group whose inclusive
        /// range holds its level. Tabs are later matched to groups by position, both here and in
        /// vehicle_group loops, so the two enumerations must agree.
        /// </summary>
        private Dictionary<string, List<vehicle>> Groups
        {
            get
            {
                if (m_groups == null)
                {
                    m_groups = new Dictionary<string, List<vehicle>>();
                    foreach (var vehicleGroup in StaticDb.Instance.vehicle_group)
                    {
                        var lowLevel = vehicleGroup.Value.low_level.Value;
                        var highLevel = vehicleGroup.Value.high_level.Value;

                        var groupVehicles = new List<vehicle>();
                        
                        foreach (var vehicle in StaticDb.Instance.vehicle)
                        {
                            var data = vehicle.Value;
                            var vehicleLevel = data.level.Value;
                            if (vehicleLevel >= lowLevel && vehicleLevel <= highLevel)
                            {
                                groupVehicles.Add(data);
                            }
                        }
                        groupVehicles.Sort((x, y) => x.level.Value.CompareTo(y.level.Value));

                        // For example, low 4 and high 6 give the key "4-6 " plus the upper-case
                        // level label; two groups producing the same key would make Add throw.
                        string key = lowLevel + "-" + highLevel + " "+ LocalizedText.GetText("LABLE.VEHICLE_LIST.LEVEL").ToUpper();
                        m_groups.Add(key, groupVehicles);
                   }
                }
                return m_groups;
            }
        }

        private int m_currentTab;

        /// <summary>
        /// The stored index persists across sessions through PlayerPrefs and reads as -1 when
        /// absent. Only the upper end is clamped: a stored 7 with 3 groups becomes 2.
        /// </summary>
        private int SelectedTab
        {
            get
            {
                int tab = PlayerPrefs.GetInt("SelectedVehicleLevelTab", -1);
                if (tab >= Groups.Count)
                {
                    tab = Groups.Count - 1;
                }
                
                return tab;
            }
            set
            {
                PlayerPrefs.SetInt("SelectedVehicleLevelTab", value);
            }
        }

        /// <summary>
        /// Keeps the key of the last levelup entry visited whose xp threshold the player's Xp
        /// reaches, then returns that entry's id. With thresholds 1:0, 2:100, 3:250 and Xp 120,
        /// keys 1 and 2 qualify and key 2 is used; if none qualify, key 1 is kept.
        /// </summary>
        private int PlayerLevel
        {
            get
            {
                long number = 1;
                foreach (var levelupSource in StaticDb.Instance.levelup)
                {
                    if (RcClient.Instance.Rc.Xp >= levelupSource.Value.xp.Value)
                    {
                        number = levelupSource.Key;
                    }
                }

                return StaticDb.Instance.levelup[number].id.Value;
            }
        }

        private Button[] m_tabs;

        public GameObject m_tabPrefab;

        public GameObject m_vehicleInfoPrefab;
        public GameObject m_tankInfoPrefab;

        public Transform m_tabsContainer;
        public Transform m_vehicleContainer;

        void OnEnable()
        {
            // The coroutine waits frames before building, so tabs appear a few frames after
            // enabling.
            StartCoroutine( InitView() );
            RcClient.Instance.Rc.OnItemHasBeenBought += OnItemHasBeenBought;
        }

        /// <summary>
        /// The order matters: the tab index is fixed before the buttons exist, and SelectTab runs
        /// only after FillTabs.
        /// </summary>
        private IEnumerator InitView()
        {
            yield return null;
            m_currentTab = DeterminateTab();

            yield return null;
            FillTabs();

            yield return null;
            StartCoroutine( SelectTab( m_currentTab ) );
            
        }

        private void FillTabs()
        {
            m_tabs = new Button[ Groups.Count ];
            int index = 0;
            foreach (var tabName in Groups)
            {
                var tabObj = UnityObject.Instantiate(m_tabPrefab);
                tabObj.transform.SetParent(m_tabsContainer, false);

                m_tabs[index] = tabObj.gameObject.GetComponent<Button>();
                tabObj.transform.GetChild(0).GetComponent<Text>().text = tabName.Key;

                // Each listener captures its own copy; capturing index would make every tab select
                // Groups.Count once the loop ends.
                var storedTabState = index;
                m_tabs[index].onClick.RemoveAllListeners();
                m_tabs[index].onClick.AddListener(
                    () =>
                    {
                        StartCoroutine(SelectTab(storedTabState));
                    }
                );

                index++;
            }
        }

        void OnDisable()
        {
            // Clearing here lets the next OnEnable build fresh tabs and cards without duplicates.
            m_tabsContainer.ClearContainer();
            m_vehicleContainer.ClearContainer();
            RcClient.Instance.Rc.OnItemHasBeenBought -= OnItemHasBeenBought;
        }

        /// <summary>
        /// Re-filling the current tab lets CheckForPrice hide the price of the newly bought
        /// vehicle.
        /// </summary>
        private void OnItemHasBeenBought( item item )
        {
            StartCoroutine(SelectTab( m_currentTab ));
        }

        /// <summary>
        /// Only a stored tab above 0 is kept, so a stored 0 or the missing-value -1 is recomputed
        /// from the player's level and saved. If no group contains that level, the group count is
        /// returned, an index SelectTab matches to no group, so it leaves the vehicle container as
        /// it was.
        /// </summary>
        private int DeterminateTab()
        {
            int tab = SelectedTab;
            if (tab > 0)
            {
                return tab;
            }
            int playerLevel = PlayerLevel;
            int index = 0;
            foreach (var vehicleGroup in StaticDb.Instance.vehicle_group)
            {
                var lowLevel = vehicleGroup.Value.low_level.Value;
                var highLevel = vehicleGroup.Value.high_level.Value;

                if (playerLevel >= lowLevel && playerLevel <= highLevel)
                {
                    SelectedTab = index;
                    return index;
                }
                index++;
            }
           
            return index;
        }

        /// <summary>
        /// The index is saved to PlayerPrefs and m_currentTab before the lookup. The group is found
        /// by position in Groups.
        /// </summary>
        IEnumerator SelectTab( int iTab )
        {
            yield return null;
            SelectedTab = iTab;
            m_currentTab = iTab;
            List<vehicle> groupVehicles = null;
            int index = 0;
            foreach (var requiredGroup in Groups)
            {
                if (iTab == index)
                {
                    groupVehicles = requiredGroup.Value;
                    break;
                }
                index++;
            }


            if (groupVehicles != null)
            {
                // currentLevel ends as the position of the group containing the player's level, or
                // the group count if none does.
                int currentLevel = 0;
                int playerLevel = PlayerLevel;

                foreach (var vehicleGroup in StaticDb.Instance.vehicle_group)
                {
                    var lowLevel = vehicleGroup.Value.low_level.Value;
                    var highLevel = vehicleGroup.Value.high_level.Value;

                    if (playerLevel >= lowLevel && playerLevel <= highLevel)
                    {
                        break;
                    }

                    currentLevel++;
                }
            
                m_vehicleContainer.ClearContainer();

                // Waiting a frame after clearing lets the old cards go before the new ones are
                // added; clearing again drops the cards of a selection that filled meanwhile.
                yield return null;
                m_vehicleContainer.ClearContainer();

                // FillContainer creates one card per vehicle from the prefab and calls this
                // callback with the vehicle, its view and its position.
                m_vehicleContainer.FillContainer<vehicle, VehicleLevelGroupInfoView>(
                    groupVehicles,
                    m_vehicleInfoPrefab,
                    (vehicle, view, index2) => {
                        
                        view.SetData( vehicle );
                        var vehicleRefCopy = vehicle;
                        view.m_infoButton.onClick.RemoveAllListeners();
                        view.m_infoButton.onClick.AddListener(
                            () =>
                            {
								ModalWindow modalWindow = null;
								// modalWindow is assigned by the callback given to ShowDialog. The
								// lines below dereference it, so that callback must have run by
								// the time ShowDialog returns.
								var infoView = UIManager.Instance().ShowDialog<VehicleInfoView>(m_tankInfoPrefab, string.Empty, window => { modalWindow = window; });
                                infoView.SetData( vehicleRefCopy );
                                modalWindow.GetComponent<Button>().onClick.RemoveAllListeners();
                                // Clicking the dialog window's own Button closes it.
                                modalWindow.GetComponent<Button>().onClick.AddListener( () => modalWindow.Close() );
                            }
                        );

                        // index is the selected tab's position from the lookup loop, not index2.
                        // With the player in group 1: tab 2 gives 1 (next group, greyed), tab 3
                        // gives 2 (locked), and tab 0 gives -1, which keeps the normal look.
                        var groupId = index - currentLevel;
                            if ( groupId == 1 )
                            {
                                view.ShowLikeNextGroup();
                            }

                            if ( groupId > 1 )
                            {
                                view.ShowLikeLockedGroup();
                            }
                        

                    }
                );
            }

        }
    }
}
