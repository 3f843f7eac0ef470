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
            foreach (var hidden in new Component[] { screen.m_rewardDlg, screen.m_changeNameDlg, screen.m_social, screen.m_dailyRewards, screen.m_migrateWindow,
                hangar.m_upgradeController, hangar.m_vehicleLevelController, hangar.m_backButton })
                hidden.gameObject.SetActive(false);
            BuildShop(screen, hangar);
            BuildSocial(screen, hangar);
        }

        /// <summary>The shop, reward and event dialogs of the hangar, in Scenes.Shop.cs.</summary>
        static partial void BuildShop(SelectCharacterScreen screen, HangarController hangar);
        /// <summary>The group, social and account dialogs of the hangar, in Scenes.Social.cs.</summary>
        static partial void BuildSocial(SelectCharacterScreen screen, HangarController hangar);
    }
}
