// The hangar scene ("MainHangar"): the character screen with its header, balances and dialogs,
// and the hangar with its vehicle slots, arsenal and vehicle list.
using UI;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    public static partial class Scenes
    {
        static partial void RegisterHangar()
        {
            Host.RegisterScene("MainHangar", BuildHangar);
        }

        static void BuildHangar()
        {
            var canvas = Common();
            var screen = Wiring.Add<SelectCharacterScreen>(canvas, "SelectCharacterScreen", 2);
            screen.m_optionsDlgPref = OptionsPrefab().transform;
            Wiring.Button(screen.m_header, "Battle", screen.OnPressStartBtn);
            Wiring.Button(screen.m_header, "Options", screen.OnShowOptionsDlg);
            var hangar = Wiring.Add<HangarController>(canvas, "Hangar", 2);
            BuildBalances(screen);
            BuildSlots(hangar.m_slots);
            foreach (var hidden in new Component[] { screen.m_rewardDlg, screen.m_changeNameDlg, screen.m_social, screen.m_dailyRewards, screen.m_migrateWindow,
                hangar.m_upgradeController, hangar.m_vehicleLevelController, hangar.m_backButton })
                hidden.gameObject.SetActive(false);
            BuildShop(screen, hangar);
            BuildSocial(screen, hangar);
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

        /// <summary>The shop, reward and event dialogs of the hangar, in Scenes.Shop.cs.</summary>
        static partial void BuildShop(SelectCharacterScreen screen, HangarController hangar);
        /// <summary>The group, social and account dialogs of the hangar, in Scenes.Social.cs.</summary>
        static partial void BuildSocial(SelectCharacterScreen screen, HangarController hangar);
    }
}
