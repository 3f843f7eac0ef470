// The hangar scene ("MainHangar"): the character screen with its header, balances and dialogs,
// and the hangar with its vehicle slots, arsenal and vehicle list; and the sale room ("SaleRoom").
using MMO.Common.Operations;
using UI;
using UI.Arsenal;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    public static partial class Scenes
    {
        static partial void RegisterHangar()
        {
            Host.RegisterScene("MainHangar", BuildHangar);
            Host.RegisterScene("SaleRoom", BuildSaleRoom);
        }

        static void BuildHangar()
        {
            var canvas = Common();
            // The screen sits on the scene's root, where its dialogs look for it.
            var screen = canvas.gameObject.AddComponent<SelectCharacterScreen>();
            Wiring.Fill(screen, 2);
            screen.m_optionsDlgPref = OptionsPrefab().transform;
            Wiring.Button(screen.m_header, "Battle", screen.OnPressStartBtn);
            Wiring.Button(screen.m_header, "Options", screen.OnShowOptionsDlg);
            Wiring.Button(screen.m_header, "SaleRoom", () => Application.LoadLevel("SaleRoom"));
            var hangar = Wiring.Child(canvas, "Hangar").AddComponent<HangarController>();
            hangar.m_upgradeController = BuildArsenal(hangar);
            Wiring.Fill(hangar, 2);
            BuildBalances(screen);
            Wiring.Button(screen.m_playerName.transform.parent, "ChangeName", screen.OnOpenChangeNameDlg);
            Wiring.Button(screen.m_changeNameDlg, "CloseChangeName", screen.OnCloseChangeNameDlg);
            Wiring.Button(screen.m_header, "Achievements", screen.OnPressShowAchievements);
            BuildSlots(hangar.m_slots);
            Name(hangar.m_changeSlotButton, "Vehicles", hangar.OnChangeSlotsButton);
            Name(hangar.m_backButton, "Back", hangar.Back);
            Name(hangar.m_upgradeButton, "Upgrade", hangar.OnUpgradeButton);
            BuildVehicleList(hangar.m_vehicleLevelController);
            foreach (var hidden in new Component[] { screen.m_rewardDlg, screen.m_changeNameDlg, screen.m_social, screen.m_dailyRewards, screen.m_migrateWindow,
                hangar.m_upgradeController, hangar.m_vehicleLevelController, hangar.m_backButton })
                hidden.gameObject.SetActive(false);
            BuildShop(screen, hangar);
            BuildSocial(screen, hangar);
        }

        /// <summary>The arsenal: the tank's stats, a button per upgrade with its timer, and the upgrade's start, countdown and pay-to-finish panels.</summary>
        static UpgradesController BuildArsenal(HangarController hangar)
        {
            var arsenal = Wiring.Child(hangar.transform, "Arsenal").AddComponent<UpgradesController>();
            arsenal.m_hangarController = hangar;
            var current = Wiring.Prefab<CurrentUpgradeInfoView>("CurrentUpgrade", 1);
            current.m_toCurrentUprgadeButton.name = "ToCurrentUpgrade";
            arsenal.m_currentUpgradeModal = current.gameObject;
            Wiring.Fill(arsenal, 3);
            UnityEngine.Events.UnityAction[] select = { arsenal.OnPressSelectArmor, arsenal.OnPressSelectCannon, arsenal.OnPressSelectTower, arsenal.OnPressSelectEngine };
            for (int i = 0; i < 4; i++)
            {
                arsenal.m_upgradeButtons[i].m_eType = (EUpgradeType)i;
                Wiring.Button(arsenal.m_upgradeButtons[i].transform, ((EUpgradeType)i).ToString(), select[i]);
            }
            var view = arsenal.m_upgradeInfoView;
            Name(view.m_buttonStartUpgrade, "StartUpgrade", view.PressStartUpgrade);
            Name(view.m_buttonAccelerateUpgrade, "PayToFinish", view.PressEndUpgrade);
            foreach (var c in new Component[] { view.m_buttonStartUpgrade, view.m_iconPrice, view.m_startPrice, view.m_startTime })
                c.transform.SetParent(view.m_startContent, false);
            foreach (var c in new Component[] { view.m_buttonAccelerateUpgrade, view.m_acceleratePrice, view.m_progressTime })
                c.transform.SetParent(view.m_progressContent, false);
            Wiring.Label(view.m_doneContent, "MaxLevel", "max");
            return arsenal;
        }

        /// <summary>The sale room: the vehicle on sale with its price, buy and exit, and the currency dialog it opens when the balance is short.</summary>
        static void BuildSaleRoom()
        {
            var room = Wiring.Add<SaleRoomScreen>(Common(), "SaleRoomScreen", 1);
            Wiring.Button(room.transform, "BuySale", room.OnPressBuy);
            Wiring.Button(room.transform, "ExitSale", room.OnPressExit);
            var dlg = Wiring.Prefab<BuyCoinsDlg>("BuyMoneyDlg", 1);
            Wiring.Button(dlg.transform, "CloseBuyMoney", dlg.OnPressExit);
            room.m_buyMoneyDlgPref = dlg.transform;
        }

        /// <summary>The balances in the header, and the info bar over the screen's name, level and experience.</summary>
        static void BuildBalances(SelectCharacterScreen screen)
        {
            Wiring.Label(screen.m_header, "Golds", "").gameObject.AddComponent<GoldView>();
            Wiring.Label(screen.m_header, "Money", "").gameObject.AddComponent<GoldView>().m_bIsMoney = true;
            var bar = Wiring.Child(screen.transform, "InfoBar").AddComponent<InfoBar>();
            bar.m_playerName = screen.m_playerName;
            bar.m_levelName = screen.m_levelName;
            bar.m_xpValue = screen.m_xpValue;
            bar.m_xpFill = screen.m_xpFill;
            foreach (var c in new Component[] { bar.m_playerName, bar.m_levelName, bar.m_xpValue, bar.m_xpFill })
                c.transform.SetParent(bar.transform, false);
        }

        /// <summary>The slot card: a buy offer, a vehicle card or an empty slot, each a button, and the selection marker.</summary>
        static void BuildSlots(VehicleSlotsView slots)
        {
            var slot = Wiring.Prefab<VehicleSlotView>("Slot", 1);
            slot.gameObject.AddComponent<CanvasGroup>();
            slot.m_buyButton.transform.SetParent(slot.m_buyContent, false);
            slot.m_buyButton.name = "BuySlot";
            Wiring.Label(slot.m_buyContent, "SlotPrice", "200");
            var card = Wiring.Child(slot.transform, "Vehicle");
            card.AddComponent<Button>();
            slot.m_vehicleContent.SetParent(card.transform, false);
            slot.m_emptyContent.name = "EmptySlot";
            slot.m_emptyContent.gameObject.AddComponent<Button>();
            Wiring.Label(slot.m_selectContent, "Selected", "selected");
            slot.m_vehicleInfoView = Wiring.Prefab<VehicleInfoShortView>("VehicleShort", 1).gameObject;
            foreach (var hidden in new Component[] { slot.m_buyContent, card.transform, slot.m_emptyContent, slot.m_selectContent })
                hidden.gameObject.SetActive(false);
            slots.m_slotPrefab = slot.gameObject;
        }

        /// <summary>The vehicle list: a tab per level group, a card per vehicle and the info card with its buy and load buttons.</summary>
        static void BuildVehicleList(VehicleLevelListContoller list)
        {
            var tab = Wiring.Prefab<Button>("Tab");
            tab.gameObject.AddComponent<NameAfterText>().m_text = Wiring.Label(tab.transform, "Label", "");
            list.m_tabPrefab = tab.gameObject;

            var card = Wiring.Prefab<VehicleLevelGroupInfoView>("VehicleCard", 1);
            foreach (var c in new Component[] { card.m_normalNameText, card.m_normalLevelText, card.m_priceContent, card.m_infoButton })
                c.transform.SetParent(card.m_normalContainer, false);
            foreach (var c in new Component[] { card.m_coinsIcon, card.m_moneyIcon, card.m_priceText })
                c.transform.SetParent(card.m_priceContent, false);
            card.m_lockedNameText.transform.SetParent(card.m_lockedContainer, false);
            card.m_lockedLevelText.transform.SetParent(card.m_lockedLevelContainer, false);
            Wiring.Label(card.m_coinsIcon, "Coins", "coins");
            Wiring.Label(card.m_moneyIcon, "Cubes", "cubes");
            Wiring.Label(card.m_selectedContent, "InSlot", "in a slot");
            card.m_infoButton.gameObject.AddComponent<NameAfterText>().m_text = card.m_normalNameText;
            foreach (var hidden in new Component[] { card.m_selectedContent, card.m_lockedContainer, card.m_lockedLevelContainer })
                hidden.gameObject.SetActive(false);
            list.m_vehicleInfoPrefab = card.gameObject;

            var info = Wiring.Prefab<VehicleInfoView>("VehicleInfo", 2);
            Name(info.m_priceButton, "Buy", info.OnBuyVehicle);
            Name(info.m_loadButton, "Load", info.OnChangeSlot);
            var price = Wiring.Child(info.m_priceButton.transform, "Price").transform;
            foreach (var c in new Component[] { info.m_coinsIcon, info.m_cubesIcon, info.m_priceText })
                c.transform.SetParent(price, false);
            Wiring.Label(info.m_coinsIcon.transform, "Coins", "coins");
            Wiring.Label(info.m_cubesIcon.transform, "Cubes", "cubes");
            Wiring.Add<TankRoleParamsView>(info.transform, "RoleParams", 1);
            list.m_tankInfoPrefab = info.gameObject;
        }

        /// <summary>Names its object after the first word of a text that the scripts fill, so that `click` finds each copy of a list's prefab.</summary>
        public class NameAfterText : MonoBehaviour
        {
            public Text m_text;

            void Update()
            {
                if (m_text.text.Length > 0) name = m_text.text.Split(' ')[0];
            }
        }

        /// <summary>The shop, reward and event dialogs of the hangar, in Scenes.Shop.cs.</summary>
        static partial void BuildShop(SelectCharacterScreen screen, HangarController hangar);
        /// <summary>The group, social and account dialogs of the hangar, in Scenes.Social.cs.</summary>
        static partial void BuildSocial(SelectCharacterScreen screen, HangarController hangar);
    }
}
