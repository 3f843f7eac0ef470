// The hangar's shop, reward and event dialogs: the currency shop (golds for money through the
// reception server, money through the store) that the lack-of-currency dialogs lead to, the daily
// rewards calendar with its claim and tooltips, the rewarded-ads button and its gift, the thimble
// draw of a vehicle, the weekly experience event, a messages box that holds the blinking ads and
// gift buttons, and the blinking unread-messages badge.
using System.Linq;
using UI;
using UI.DailyRewards;
using UI.Tooltip;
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
            // DestroyImmediate removes the screen's old currency prefab at once, before the built
            // one takes its place.
            Object.DestroyImmediate(screen.m_buyGoldsDlgPref.gameObject);
            screen.m_buyGoldsDlgPref = BuyCoinsPrefab();
            BuildDailyRewards(screen);

            // The message box gathers the ads button and the gift button under its Messages child.
            // Each gets an Image, and the gift button blinks through AnimateBtn using the
            // "GiftLit" sprite.
            var box = Wiring.Child(screen.transform, "MessageBox").AddComponent<MessageBox>();
            box.m_messages = Wiring.Child(box.transform, "Messages").transform;
            screen.m_showAds.gameObject.AddComponent<Image>();
            screen.m_giftBtn.gameObject.AddComponent<Image>();
            screen.m_giftBtn.onClick.AddListener(screen.OnOpenRewardDlg);
            var blink = screen.m_giftBtn.gameObject.AddComponent<AnimateBtn>();
            blink.m_animSprite = Sprite.Create("GiftLit");
            screen.m_showAds.transform.SetParent(box.m_messages, false);
            screen.m_giftBtn.transform.SetParent(box.m_messages, false);
            var reward = screen.m_rewardDlg;
            // Opening the reward goes to the dialog itself, but closing goes to the screen's
            // handler.
            reward.m_openBtn.onClick.AddListener(reward.OnPressOpen);
            reward.m_closeDlgBtn.onClick.AddListener(screen.OnCloseRewardDlg);
            BuildThimbles(screen);
            BuildWeekEvent(screen, hangar);
        }

        /// <summary>The week's standings on the hangar, and the vehicle list's dialog with the top five.</summary>
        static void BuildWeekEvent(SelectCharacterScreen screen, HangarController hangar)
        {
            // A VehicleList already under the screen is reused. If there is none, FirstOrDefault
            // gives null and a new list is built under the hangar, with the screen as its root.
            var list = screen.GetComponentsInChildren<VehicleList>().FirstOrDefault();
            if (list == null)
            {
                list = Wiring.Child(hangar.transform, "VehicleList").AddComponent<VehicleList>();
                list.m_root = screen;
                Wiring.Fill(list, 2);
            }
            // The list's old week-event dialog is replaced by a new one under the screen; the new
            // one starts hidden until the WeekEvent button opens it.
            Object.DestroyImmediate(list.m_weekEventDlg.gameObject);
            var dlg = Wiring.Add<WeekEventDlg>(screen.transform, "WeekEventDlg", 2);
            dlg.gameObject.SetActive(false);
            // Top10 fills exactly five name and experience pairs. With the demo accounts, Tanker
            // (1200) would come before Rookie (700).
            var top = dlg.gameObject.AddComponent<Top10>();
            top.m_names = new[] { dlg.m_name1, dlg.m_name2, dlg.m_name3, dlg.m_name4, dlg.m_name5 };
            top.m_points = new[] { dlg.m_xp1, dlg.m_xp2, dlg.m_xp3, dlg.m_xp4, dlg.m_xp5 };
            Wiring.Button(dlg.transform, "CloseWeekEvent", dlg.OnPressExit);
            list.m_weekEventDlg = dlg.transform;

            var view = Wiring.Add<WeekEventView>(hangar.transform, "WeekEventView", 2);
            // The previous week's place and rewards are moved into the reward dialog, so they show
            // only when that dialog is open.
            foreach (var t in new[] { view.m_oldPlace, view.m_oldRewardMoney, view.m_oldRewardGolds })
                t.transform.SetParent(view.m_rewardDlg, false);
            Wiring.Button(view.m_rewardDlg, "TakeWeekReward", view.OnPressCloseRewardDlg);
            Wiring.Button(view.transform, "WeekEvent", list.OnPressShowWeekEventDlg);
            // The unread badge blinks on a 0.5 second cycle, with the "new messages" label as the
            // part it hides and shows.
            var mark = list.m_messagesView.gameObject.AddComponent<Utils.AnimationHide>();
            mark.m_fTime = 0.5f;
            mark.m_content = Wiring.Label(list.m_messagesView, "NewMessages", "new messages").transform;
        }

        /// <summary>The vehicle draw behind the screen's try-buy button: three thimbles, tapped by name.</summary>
        static void BuildThimbles(SelectCharacterScreen screen)
        {
            var go = Wiring.Child(screen.transform, "BuyVehicleDlg");
            go.SetActive(false);
            var draw = go.AddComponent<BuyVehicleDlg>();
            draw.m_root = screen;
            draw.m_pivots = new Transform[3];
            draw.m_thimble = new Transform[3];
            for (int i = 0; i < 3; i++)
            {
                // The id is copied on each pass because a C# for-loop variable is shared across
                // iterations: a lambda capturing i would see 3 for every thimble. With the copy,
                // Thimble2 calls OnSelect(2).
                int id = i + 1;
                draw.m_pivots[i] = Wiring.Child(go.transform, "Pivot" + id).transform;
                var thimble = Wiring.Child(go.transform, "Thimble" + id).AddComponent<Thimble>();
                thimble.onClick = new UnityEngine.Events.UnityEvent();
                thimble.onClick.AddListener(() => draw.OnSelect(id));
                // The added Button calls the thimble's OnMouseDown, so `click Thimble2` reaches
                // the thimble's own handler; the thimble's onClick is what calls OnSelect.
                thimble.gameObject.AddComponent<Button>().onClick.AddListener(thimble.OnMouseDown);
                draw.m_thimble[i] = thimble.transform;
            }
            draw.m_selectionEffect = Wiring.Prefab<Transform>("SelectionEffect");
            Wiring.Fill(draw, 2);
            draw.m_buyBtn.name = "Draw";
            draw.m_buyBtn.onClick.AddListener(draw.OnStartBuy);
            draw.m_playBtn.name = "PlayDrawn";
            // PlayDrawn gets a fresh Button that starts a battle in the same way as the header's
            // Battle button.
            draw.m_playBtn.gameObject.AddComponent<Button>().onClick.AddListener(screen.OnPressStartBtn);
            // Closing deactivates the dialog before the screen's handler runs; opening runs the
            // screen's handler first and then activates it.
            Wiring.Button(go.transform, "CloseDraw", () => { go.SetActive(false); screen.OnCloseBuyTankDlg(); });
            screen.m_tryBuyBtn.onClick.AddListener(() => { screen.OnOpenBuyTankDlg(); go.SetActive(true); });
        }

        static void BuildDailyRewards(SelectCharacterScreen screen)
        {
            var daily = screen.m_dailyRewards;
            Wiring.Button(screen.m_header, "DailyRewards", screen.OnPressShowDailyRewardsBtn);
            Wiring.Button(daily.transform, "CloseDailyRewards", screen.OnPressCloseDailyRewardsBtn);
            Wiring.Button(daily.transform, "DailyInfo", daily.OnShowInfoTooltip);
            daily.m_getGiftButton.name = "GetGift";
            daily.m_getGiftButton.onClick.AddListener(daily.OnTryPickupGift);
            // The grid layout arranges the gift cells in the calendar container.
            daily.m_giftsContainer.gameObject.AddComponent<GridLayoutGroup>();
            daily.m_nextGiftTimer.transform.SetParent(daily.m_timerContainer, false);
            daily.m_giftIcons = new[] { Sprite.Create("golds"), Sprite.Create("money") };
            daily.m_Tooltip.m_canvasGroup = daily.m_Tooltip.gameObject.AddComponent<CanvasGroup>();
            Wiring.Fill(daily.m_Tooltip, 1);
            // The three old prefabs are destroyed at once and then replaced, in the same order, by
            // the cell, info and reward tooltip built below.
            foreach (var pref in new[] { daily.m_dailyGiftViewPrefab, daily.m_textTooltipPrefab, daily.m_giftRewardTooltipPrefab })
                Object.DestroyImmediate(pref);

            // AsPrefab marks the new object as a template; the calendar fills one copy per day,
            // each with its own gift tooltip and a "taken" overlay.
            var cell = new GameObject("DailyGift").AsPrefab().AddComponent<DailyGiftView>();
            cell.gameObject.AddComponent<Image>();
            cell.m_tooltipPrefab = Wiring.Prefab<DailyGiftTooltip>("GiftTooltip").gameObject;
            Wiring.Fill(cell, 2);
            Wiring.Label(cell.m_takenOverlayContainer, "Taken", "taken");
            daily.m_dailyGiftViewPrefab = cell.gameObject;
            var info = Wiring.Prefab<TextTooltip>("InfoTooltip");
            info.m_text.text = "A gift for each day you play";
            daily.m_textTooltipPrefab = info.gameObject;
            // The reward tooltip needs a CanvasGroup for its m_canvasGroup, and the reward content
            // is placed inside m_contentContainer.
            var reward = new GameObject("RewardTooltip").AsPrefab().AddComponent<Tooltip>();
            reward.m_canvasGroup = reward.gameObject.AddComponent<CanvasGroup>();
            Wiring.Fill(reward, 1);
            Wiring.Add<DailyRewardTooltip>(reward.m_contentContainer, "Reward", 1);
            daily.m_giftRewardTooltipPrefab = reward.gameObject;
        }

        /// <summary>The currency shop that the screen opens: its buttons act on the open copy.</summary>
        static BuyCoinsDlg BuyCoinsPrefab()
        {
            var dlg = Wiring.Prefab<BuyCoinsDlg>("BuyCoinsDlg");
            // The buttons live on the prefab, but the screen opens a copy, so each handler looks
            // up the open BuyCoinsDlg when it is clicked rather than using dlg.
            BuyCoinsDlg Open() => Object.FindObjectOfType<BuyCoinsDlg>();
            // Each foreach pass captures its own n, so BuyGolds7500 calls OnPressBuyGold(7500) and
            // BuyMoney1200 calls OnPressBuyMoney(1200).
            foreach (var n in new[] { 2500, 7500, 25000 })
                Wiring.Button(dlg.m_buyGoldsDlg, "BuyGolds" + n, () => Open().OnPressBuyGold(n));
            foreach (var n in new[] { 500, 1200, 2500 })
                Wiring.Button(dlg.m_buyMoneyDlg, "BuyMoney" + n, () => Open().OnPressBuyMoney(n));
            // The two tab buttons call the buy methods with no amount.
            dlg.m_buyMoneyBtn.gameObject.AddComponent<Button>().onClick.AddListener(() => Open().OnPressBuyMoney());
            dlg.m_buyGoldsBtn.gameObject.AddComponent<Button>().onClick.AddListener(() => Open().OnPressBuyGold());
            Wiring.Button(dlg.transform, "CloseShop", dlg.OnPressExit);
            return dlg;
        }
    }
}
