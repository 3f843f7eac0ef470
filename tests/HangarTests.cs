using Example;
using Servers;
using UI;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class HangarTests
    {
        /// <summary>Logs into a new account of the server with the given balances.</summary>
        static ReceptionServer.Account Login(string login, int golds, int money, int xp = 0)
        {
            Play.Servers();
            // Login, password and name are the same string. AddAccount stores the SHA-256 hash of
            // the password, so typing the login as the password matches it. The account starts
            // with vehicle 2 in its only slot, which is the Tank2 the first test looks for.
            var a = Program.Reception.AddAccount(login, login, login, golds, money);
            // Set before logging in, so the state event the server sends on login already carries
            // this experience.
            a.Xp = xp;
            Play.Start();
            Play.Do("click ShowLogin", "type login " + login, "type password " + login, "click Login", "until MainHangar");
            return a;
        }

        [Fact]
        public void HangarShowsBalancesLevelExperienceAndTheChangeNameDialog()
        {
            var achievements = UM_GameServiceManager.Instance.Achievements;
            achievements.Clear();
            var a = Login("Ace", 42, 7, 1500);
            var screen = Play.Screen();
            Assert.Contains("Golds \"42\"", screen);
            Assert.Contains("Money \"7\"", screen);
            Assert.Contains("levelName \"2\"", screen);
            Assert.Contains("xpValue \"1500 / 2500\"", screen);
            Assert.True(Play.Shows("Tank2"));
            Play.Do("click ChangeName");
            Assert.True(Play.Shows("changeNameDlg"));
            Play.Do("click CloseChangeName", "click Achievements");
            Assert.False(Play.Shows("changeNameDlg"));
            // The best collector owns every vehicle.
            Assert.DoesNotContain("best_kollekcioned", achievements);
            // Gives the account every other vehicle of the static data, on the server only. The
            // edit reaches the client with the next state event, which is why the test logs in
            // again before checking the achievement.
            foreach (var id in StaticDb.Instance.vehicle.Keys)
                if (id != 2) a.Items.Add(new[] { 900 + (int)id, (int)id, 0, 0, 0, 0 });
            Play.Start();
            Play.Do("click ShowLogin", "type login Ace", "type password Ace", "click Login", "until MainHangar");
            Assert.Contains("best_kollekcioned", achievements);
        }

        [Fact]
        public void BuyingASlotTakesMoneyAndShowsTheEmptySlotAndTooLittleMoneyIsRefused()
        {
            var a = Login("Buyer", 0, 300);
            Play.Do("click BuySlot");
            Assert.True(Play.Until(() => Play.Shows("EmptySlot") && Play.Screen().Contains("Money \"100\"")), Play.Screen());
            // With 300 money and a slot price of 200, the buy leaves 100 and appends -1, the
            // server's mark for an empty slot.
            Assert.Equal(new[] { 2, -1 }, a.Slots);
            Play.Do("click EmptySlot");
            Assert.Equal(1, HangarController.SelectedSlot);
            Assert.Contains("Upgrade [button] (disabled)", Play.Screen());
            // A second buy cannot succeed on the server either, since 100 money is below the 200
            // price, so the slot count and balance stay as they were.
            Play.Do("click BuySlot");
            Assert.Contains("needCount \" / 200\"", Play.Screen());
            Assert.Equal(2, a.Slots.Count);
            Assert.Equal(100, a.Money);

            // A slot filled elsewhere comes with the bought one: the former buy card shows only the vehicle.
            var b = Login("Buyer2", 0, 300);
            // Edited on the server only. The client sees slot 3 when the buy's reply pushes the
            // account state with slots 2, 3 and -1.
            b.Items.Add(new[] { 999, 3, 0, 0, 0, 0 });
            b.Slots.Add(3);
            Play.Do("click BuySlot");
            Assert.True(Play.Until(() => Play.Screen().Contains("name \"Hunter\"")), Play.Screen());
            Assert.Single(System.Text.RegularExpressions.Regex.Matches(Play.Screen(), "BuySlot"));
        }

        [Fact]
        public void VehicleListShowsLevelGroupsBuysAVehicleAndLoadsItIntoASlot()
        {
            var a = Login("Collector", 200, 300);
            Play.Do("click BuySlot", "click EmptySlot", "click Vehicles");
            Assert.True(Play.Until(() => Play.Shows("Hunter")), Play.Screen());
            Assert.Contains("priceText \"150\"", Play.Screen());
            Play.Do("click Hunter", "click Buy");
            // The deduction lands on golds, so BuyVehicle took its coin branch (gold price above
            // money price): 200 - 150 leaves 50.
            Assert.True(Play.Until(() => a.Golds == 50 && Play.Screen().Contains("Golds \"50\"") && !Play.Screen().Contains("priceText \"150\"")), Play.Screen());
            Play.Do("click Hunter", "click Load");
            Assert.True(Play.Until(() => a.Slots[1] == 3 && Play.Screen().Contains("name \"Hunter\"") && Play.Shows("Tank3")), Play.Screen());
            // A vehicle above the player's level cannot be bought; its card compares it with the slot's; higher groups are locked.
            Play.Do("click Guardian");
            Assert.Contains("Buy [button] (disabled)", Play.Screen());
            Assert.Contains("rpHpValueAdd \"+150\"", Play.Screen());
            Play.Do("click ModalWindow", "click 5-6");
            Assert.True(Play.Until(() => Play.Screen().Contains("lockedNameText \"Colossus\"")), Play.Screen());

            // A purchase the server refuses hides the waiting indicator and leaves the card open.
            var b = Login("Refused", 200, 0);
            // Lowered after login and only on the server. The client still shows 200 and lets the
            // buy start, while the server checks 100 against the 150 price, refuses, and pushes
            // 100 in its state.
            b.Golds = 100;
            Play.Do("click Vehicles");
            Assert.True(Play.Until(() => Play.Shows("Hunter")), Play.Screen());
            Play.Do("click Hunter", "click Buy");
            Assert.True(Play.Until(() => Play.Screen().Contains("Golds \"100\"") && !Play.Shows("Process") && Play.Shows("Buy")), Play.Screen());
        }

        [Fact]
        public void SaleRoomSellsItsVehicleForMoneyAndOffersTheCurrencyShopWhenShort()
        {
            var poor = Login("Poor", 0, 100);
            Play.Do("click SaleRoom", "until SaleRoom");
            Assert.Contains("price \"120\"", Play.Screen());
            Play.Do("click BuySale");
            // With 100 money the 120 price is out of reach, so the sale room stays open with the
            // money dialog and the account keeps its one vehicle.
            Assert.True(Play.Shows("BuyMoneyDlg") && Host.ActiveScene == "SaleRoom");
            Assert.Single(poor.Items);

            var a = Login("Saver", 0, 300);
            Play.Do("click SaleRoom", "until SaleRoom", "click BuySale", "until MainHangar");
            Assert.Contains(a.Items, i => i[1] == 42);
            // 300 - 120 leaves 180 once the new state arrives.
            Assert.True(Play.Until(() => Play.Screen().Contains("Money \"180\"")), Play.Screen());
        }

        [Fact]
        public void ArsenalStartsAnUpgradeCountsDownAndFinishesItPaidOrInTime()
        {
            var a = Login("Mechanic", 0, 300);
            // The server's account state resets the countdown to its own clock: let the move offer's state come first.
            Play.Do("wait 3", "click Upgrade");
            Assert.Contains("startPrice \"10\"", Play.Screen());
            // Reopened, the arsenal shows the start again and handles an upgrade's start once.
            Play.Do("click Back", "click Upgrade");
            Assert.Single(Object.FindObjectOfType<UI.Arsenal.UpgradeInfoView>().onUpgradeStart.GetInvocationList());
            Play.Do("click StartUpgrade", "wait 2");
            Assert.Contains("progressTime \"00:58\"", Play.Screen());
            Assert.Contains("timer \"00:58\"", Play.Screen());
            // The first armor step (type 0, stored in item[2]) cost 10 money: 300 - 10 = 290.
            Assert.Equal(290, a.Money);
            Play.Do("click PayToFinish");
            Assert.True(Play.Until(() => Play.Shows("UpgradeNotification") && Play.Screen().Contains("startPrice \"20\"")), Play.Screen());
            // About 58 seconds were left, under ten minutes, so AcceleratePrice charges 1 (290 - 1
            // = 289). EndUpgrade then writes level 1 into the armor field, item[2].
            Assert.Equal(new[] { 289, 1 }, new[] { a.Money, a.Items[0][2] });

            // Run out of time with the arsenal closed, the upgrade finishes by itself.
            Play.Do("click closeButton", "click Gun", "click StartUpgrade", "click Back");
            float frame = Host.FrameTime;
            // FrameTime is set on the Host type itself, so the finally block restores it for
            // whatever runs next.
            Host.FrameTime = 0.5f;
            try
            {
                // Steps are chosen per upgrade table and level, not per type, so the gun's first
                // step is the armor's. Its 00:58 two seconds in fits 60 seconds, and 62 more pass
                // it, so EndUpgrade needs no payment.
                Play.Do("wait 62");
                Assert.True(Play.Until(() => a.Upgrade == null && a.Items[0][3] == 1 && Play.Shows("UpgradeNotification")), Play.Screen());
            }
            finally { Host.FrameTime = frame; }
        }
    }
}
