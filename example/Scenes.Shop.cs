// The hangar's shop, reward and event dialogs: the currency shop (golds for money through the
// reception server, money through the store), the lack-of-currency dialogs that lead to it.
using UI;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    public static partial class Scenes
    {
        static partial void BuildShop(SelectCharacterScreen screen, HangarController hangar)
        {
            var header = screen.m_header;
            Wiring.Button(header, "AddGolds", screen.OnPressShowBuyCoinsDlg);
            Wiring.Button(header, "AddMoney", screen.OnPressShowBuyGoldsDlg);
            Object.DestroyImmediate(screen.m_buyGoldsDlgPref.gameObject);
            screen.m_buyGoldsDlgPref = BuyCoinsPrefab();
        }

        /// <summary>The currency shop that the screen opens: its buttons act on the open copy.</summary>
        static BuyCoinsDlg BuyCoinsPrefab()
        {
            var dlg = Wiring.Prefab<BuyCoinsDlg>("BuyCoinsDlg");
            BuyCoinsDlg Open() => Object.FindObjectOfType<BuyCoinsDlg>();
            foreach (var n in new[] { 2500, 7500, 25000 })
                Wiring.Button(dlg.m_buyGoldsDlg, "BuyGolds" + n, () => Open().OnPressBuyGold(n));
            foreach (var n in new[] { 500, 1200, 2500 })
                Wiring.Button(dlg.m_buyMoneyDlg, "BuyMoney" + n, () => Open().OnPressBuyMoney(n));
            dlg.m_buyMoneyBtn.gameObject.AddComponent<Button>().onClick.AddListener(() => Open().OnPressBuyMoney());
            dlg.m_buyGoldsBtn.gameObject.AddComponent<Button>().onClick.AddListener(() => Open().OnPressBuyGold());
            Wiring.Button(dlg.transform, "CloseShop", dlg.OnPressExit);
            return dlg;
        }
    }
}
