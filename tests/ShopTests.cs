/*
 * Hangar shop and reward tests. Login sets the reception account's money directly, restarts the
 * start scene and logs in as tanker up to the hangar. It returns the server-side account so a test
 * can compare its golds and money with the client's Rc.Instance balance and the screen dump.
 * Servers and accounts persist from test to test, so tests that change the clock, week xp, device
 * id or unread messages put them back at the end.
 */
using Example;
using MMO.Client.Unity.Reseption;
using UI;
using Xunit;

namespace Tests
{
    public class ShopTests
    {
        /// <summary>
        /// The servers must run before Find can reach the account, so Play.Servers comes first; the
        /// later Play.Start call then does nothing more for them.
        /// </summary>
        static Servers.ReceptionServer.Account Login(int money)
        {
            Play.Servers();
            var tanker = Program.Reception.Find("tanker");
            tanker.Money = money;
            Play.Start();
            Play.Do("click ShowLogin", "type login tanker", "type password secret", "click Login", "until MainHangar");
            return tanker;
        }

        [Fact]
        public void CurrencyShopBuysGoldsForMoneyRefusesShortMoneyAndLeavesStoreUnpaid()
        {
            var tanker = Login(300);
            int golds = tanker.Golds;
            // Buying 2500 golds takes 250 money here, leaving the account at 50 out of 300.
            Play.Do("click AddGolds", "click BuyGolds2500");
            Assert.True(Play.Until(() => Rc.Instance.Golds == golds + 2500 && !Play.Shows("BuyCoinsDlg")), Play.Screen());
            Assert.Equal(50, tanker.Money);
            // The 7500 pack leads to the money offers. BuyMoney1200 records a billing attempt for
            // its product id, and a second later neither balance has changed.
            Play.Do("click AddGolds", "click BuyGolds7500");
            Assert.True(Play.Shows("BuyMoney1200"), Play.Screen());
            Play.Do("click BuyMoney1200");
            Assert.Equal("cube.mediumbox", Utils.InAppBilling.Instance.Attempts[Utils.InAppBilling.Instance.Attempts.Count - 1]);
            Play.Do("wait 1");
            Assert.Equal(50, tanker.Money);
            Assert.Equal(golds + 2500, tanker.Golds);
            // Too little money for a slot: the dialog shows the balance and leads to the money tab.
            Play.Do("click BuySlot");
            // The header is compared in the current language through LocalizedText.
            Assert.Contains("header \"" + LocalizedText.GetText("MODAL.LACK_OF_MONEY") + "\"", Play.Screen());
            Assert.Contains("nowCount \"50\"", Play.Screen());
            Play.Do("click Ok");
            Assert.True(Play.Shows("BuyMoney500") && !Play.Shows("nowCount"), Play.Screen());
        }

        [Fact]
        public void DailyRewardIsClaimedOnceADay()
        {
            Play.Servers();
            var tanker = Program.Reception.Find("tanker");
            // Zeroes the gift progress and pickup time so that a reward can be claimed.
            tanker.LastPickedGift = 0;
            tanker.PickupTime = default(System.DateTime);
            int golds = Login(300).Golds;
            Play.Do("click DailyRewards", "click showTooltipButton");
            Assert.Contains("position \"", Play.Screen());
            // After its show time the tooltip fades out from full opacity.
            var tooltip = UnityEngine.Object.FindObjectOfType<UI.Tooltip.Tooltip>();
            // Waits for the fade to begin, then requires alpha still above 0.5, so the fade starts
            // from full opacity.
            Assert.True(Play.Until(() => tooltip.m_canvasGroup.alpha < 1f));
            Assert.True(tooltip.m_canvasGroup.alpha > 0.5f, tooltip.m_canvasGroup.alpha.ToString());
            Play.Do("click GetGift");
            // Claiming credits 10 golds on the server, shows RewardTooltip and removes the GetGift
            // button.
            Assert.True(Play.Until(() => tanker.Golds == golds + 10 && Play.Shows("RewardTooltip") && !Play.Shows("GetGift")), Play.Screen());
            Assert.Contains("count \"10\"", Play.Screen());
            // Nothing to claim until tomorrow: the calendar counts down instead.
            Play.Do("click DailyRewards");
            Assert.True(Play.Shows("nextGiftTimer") && Play.Shows("Taken") && !Play.Shows("GetGift"), Play.Screen());
            // LastPickedGift has advanced from 0 to 1.
            Assert.Equal(1, tanker.LastPickedGift);
        }

        [Fact]
        public void RewardedAdBringsAGiftThatTheDialogOpens()
        {
            // A device no other account used: no move offer, whose balance push would show the gift as already credited.
            var device = UnityEngine.SystemInfo.deviceUniqueIdentifier;
            // The real id is saved first; the last line writes it back to both SystemInfo and the
            // account's DeviceId.
            UnityEngine.SystemInfo.deviceUniqueIdentifier = "ads-test";
            var tanker = Login(300);
            int golds = tanker.Golds;
            Assert.True(Play.Until(() => Play.Shows("showAds")), Play.Screen());
            var ads = Program.Find<ShowAdsBtn>("showAds");
            // Waits until the ads button shows its animation sprite.
            Assert.True(Play.Until(() => ads.GetComponent<UnityEngine.UI.Image>().sprite == ads.m_animSprite), "the button blinks");
            Play.Do("click showAds");
            Assert.True(Play.Until(() => Play.Shows("giftBtn") && !Play.Shows("showAds")), Play.Screen());
            // The 10 golds are already on the server account when the gift button appears, while
            // the client balance is checked only after the gift is opened.
            Assert.Equal(golds + 10, tanker.Golds);
            var gift = Program.Find<AnimateBtn>("giftBtn");
            Assert.True(Play.Until(() => gift.GetComponent<UnityEngine.UI.Image>().sprite == gift.m_animSprite));
            Play.Do("click giftBtn", "click openBtn", "wait 2");
            Assert.Contains("goldsCount \"10\"", Play.Screen());
            Assert.Equal(golds + 10, Rc.Instance.Golds);
            Play.Do("click closeDlgBtn");
            // With neither button left, the messages box hides.
            Assert.False(Play.Shows("rewardDlg") || Play.Shows("Messages"), Play.Screen());
            UnityEngine.SystemInfo.deviceUniqueIdentifier = tanker.DeviceId = device;
        }

        [Fact]
        public void ThimbleDrawGivesAVehicleUnderTheChosenThimble()
        {
            var tanker = Login(300);
            int owned = tanker.Items.Count;
            // A pick while the thimbles are mixed is ignored.
            Play.Do("click tryBuyBtn", "click Draw", "click Thimble1", "wait 2", "click Thimble2", "wait 1.5");
            Assert.True(Play.Shows("PlayDrawn"), Play.Screen());
            Assert.Equal(owned + 1, tanker.Items.Count);
            // The vehicle selected after the draw must equal element 1 of the newly added last
            // item, and its tank model must sit under Pivot2.
            int drawn = Program.Find<SelectCharacterScreen>("Canvas").SelectedVehicle;
            Assert.Equal(drawn, tanker.Items[owned][1]);
            Assert.Equal("Pivot2", Program.Find<UnityEngine.Transform>("Tank" + drawn).parent.name);
        }

        [Fact]
        public void WeekEventShowsStandingsAndPaysLastWeeksPlace()
        {
            var tanker = Login(300);
            int golds = tanker.Golds;
            Play.Do("click WeekEvent");
            Assert.Contains("selfPos \"1.\"", Play.Screen());
            Assert.Contains("name2 \"Rookie\"", Play.Screen());
            var clock = Program.Reception.Clock;
            // Moves the reception clock a week ahead so the next login pays last week's place. The
            // finally block restores the clock and both accounts' golds and week xp.
            Program.Reception.Clock = () => clock().AddDays(7);
            try
            {
                Login(300);
                Assert.True(Play.Until(() => Play.Shows("TakeWeekReward")), Play.Screen());
                // First place pays 100 golds, and they are on the server account as soon as the
                // dialog appears.
                Assert.Contains("oldRewardGolds \"100\"", Play.Screen());
                Assert.Equal(golds + 100, tanker.Golds);
                Play.Do("click TakeWeekReward", "click WeekEvent");
                Assert.Equal(golds + 100, Rc.Instance.Golds);
                // In the new week the player has no standing yet.
                Assert.Contains("selfPos \"--\"", Play.Screen());
            }
            finally
            {
                Program.Reception.Clock = clock;
                tanker.Golds = golds;
                tanker.WeekXp = 1200;
                Program.Reception.Find("rookie").WeekXp = 700;
            }
        }

        [Fact]
        public void ModalDialogsStackWaitingIndicatorAnimatesUnreadBadgeBlinks()
        {
            Play.Servers();
            Program.Reception.Find("tanker").Unread.Add("Rookie: hi");
            var tanker = Login(300);
            var ui = UIManager.Instance();
            // The waiting indicator's text animates, and after 0.3 seconds it ends with a dot.
            ui.ShowProcess();
            Play.Do("wait 0.3");
            Assert.Matches("Process\n *text \".+\\.\"", Play.Screen());
            ui.HideProcess();
            Assert.False(Play.Shows("Process"));
            // The two dialogs stack. Closing the top one, for 2000 cubes, leaves the one for 1000
            // coins, and No then closes the last modal.
            ui.ShowDialogOfLackCoins(1000);
            ui.ShowDialogOfLackCubes(2000);
            Play.Do("wait 0.5");
            ui.CloseCurrentModalWindow();
            Play.Do("wait 0.5");
            Assert.Contains("needCount \" / 1000\"", Play.Screen());
            Assert.DoesNotContain("/ 2000", Play.Screen());
            Play.Do("click No");
            Assert.False(Play.Shows("ModalWindow"), Play.Screen());

            // The unread badge blinks: the check waits for it to appear and then to disappear.
            Assert.True(Play.Until(() => Play.Shows("NewMessages")) && Play.Until(() => !Play.Shows("NewMessages")), Play.Screen());
            tanker.Unread.Clear();
        }
    }
}
