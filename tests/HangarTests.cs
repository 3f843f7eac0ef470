using Example;
using Servers;
using UI;
using Xunit;

namespace Tests
{
    public class HangarTests
    {
        /// <summary>Logs into a new account of the server with the given balances.</summary>
        static ReceptionServer.Account Login(string login, int golds, int money, int xp = 0)
        {
            Play.Servers();
            var a = Program.Reception.AddAccount(login, login, login, golds, money);
            a.Xp = xp;
            Play.Start();
            Play.Do("click ShowLogin", "type login " + login, "type password " + login, "click Login", "until MainHangar");
            return a;
        }

        [Fact]
        public void HangarShowsBalancesLevelAndExperience()
        {
            Login("Ace", 42, 7, 1500);
            var screen = Play.Screen();
            Assert.Contains("Golds \"42\"", screen);
            Assert.Contains("Money \"7\"", screen);
            Assert.Contains("levelName \"2\"", screen);
            Assert.Contains("xpValue \"1500 / 2500\"", screen);
        }

        [Fact]
        public void BuyingASlotTakesMoneyAndShowsTheEmptySlotAndTooLittleMoneyIsRefused()
        {
            var a = Login("Buyer", 0, 300);
            Play.Do("click BuySlot");
            Assert.True(Play.Until(() => Play.Shows("EmptySlot") && Play.Screen().Contains("Money \"100\"")), Play.Screen());
            Assert.Equal(new[] { 2, -1 }, a.Slots);
            Play.Do("click EmptySlot");
            Assert.Equal(1, HangarController.SelectedSlot);
            Assert.Contains("upgradeButton [button] (disabled)", Play.Screen());
            Play.Do("click BuySlot");
            Assert.Contains("needCount \" / 200\"", Play.Screen());
            Assert.Equal(2, a.Slots.Count);
            Assert.Equal(100, a.Money);
        }
    }
}
