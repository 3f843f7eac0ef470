/*
 * Options, account migration, group, friends and share tests, each logging in from a fresh start
 * scene through Login. They check client singletons such as RcClient and Rc, the reception
 * accounts on the shared servers, and Unity globals. Handlers, unread messages and the language
 * they change are put back afterwards.
 */
using System;
using System.Linq;
using Example;
using MMO.Client.Unity.Reseption;
using Reseption;
using UI;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class SocialTests
    {
        static void Login(string login, string password)
        {
            Play.Start();
            Play.Do("click ShowLogin", "type login " + login, "type password " + password, "click Login", "until MainHangar");
        }

        [Fact]
        public void OptionsSetLanguageSoundQualityControlsAndRegion()
        {
            Login("tanker", "secret");
            Play.Do("click Options", "click English");
            Assert.Contains("soundList [list] On", Play.Screen());
            // The region list rejects a selection until DevMode is clicked, and the select then
            // throws InvalidOperationException.
            Assert.Throws<InvalidOperationException>(() => Play.Do("select regionList 0"));
            Play.Do("click DevMode", "select regionList 0", "select soundList 1", "select renderQualityList 0", "click Controls", "click Touch");
            Assert.True(Play.Shows("TouchPanel") && !Play.Shows("JoysticksPanel"), Play.Screen());
            Play.Do("click CloseControls", "click Apply");
            Assert.False(Play.Shows("OptionsDlg"));
            // Sound option 1 gives volume 0, render quality 0 gives quality level 0, and region 0
            // gives the address checked below.
            Assert.Equal(0f, AudioListener.volume);
            Assert.Equal(0, QualitySettings.Level);
            Assert.Equal("game-server.example:5040", RcClient.Instance.Settings.ServerAddress);
            // With no localized control left on the screen, the texts still follow the language.
            LocalizedText.SelectLanguage(ELanguage.PL);
            // With PL selected the text comes back in that language, and RU is selected again
            // afterwards.
            Assert.Equal("poziom {0}", LocalizedText.GetText("MIGRATION.LEVEL"));
            LocalizedText.SelectLanguage(ELanguage.RU);
        }

        [Fact]
        public void AccountUsedOnThisDeviceIsOfferedAndMigrationLogsIntoIt()
        {
            Login("rookie", "rookie");
            // Rookie logs in on a device whose account Tanker is offered, and migrating logs in as
            // Tanker.
            Assert.True(Play.Until(() => Play.Shows("migrateWindow")), Play.Screen());
            Assert.Contains("accountName \"Tanker", Play.Screen());
            Play.Do("click Migrate", "until MainHangar");
            Assert.True(Play.Until(() => Rc.Instance.UserName == "Tanker"));
        }

        [Fact]
        public void GroupMasterGetsReadyAndStartsTheGroup()
        {
            int state = -1;
            Action<MMO.Common.NetData.Rc2Cl_ChangeGroupState> onState = s => state = s.m_state;
            Login("leader", "leader");
            // Puts the state recorder in front of the existing handler so both still run. The
            // finally block removes it and sends a group exit.
            RcClient.Instance.Rc.OnChangeGroupState = onState + RcClient.Instance.Rc.OnChangeGroupState;
            try
            {
                Assert.True(Play.Until(() => Play.Screen().Contains("name \"Wingman\"")), Play.Screen());
                Assert.False(Play.Shows("StartGroup"));
                Play.Do("click Ready");
                Assert.True(Play.Until(() => Play.Shows("StartGroup") && Play.Shows("NotReady")), Play.Screen());
                Play.Do("click StartGroup");
                // Waits for a group state message whose m_state is 3.
                Assert.True(Play.Until(() => state == 3));
            }
            finally
            {
                RcClient.Instance.Rc.OnChangeGroupState -= onState;
                // The start has taken the leader from the hangar to the lobby.
                MMO.Client.Unity.Operations.Cl2Rc_GroupAction.SendRequest(RcClient.Instance.Rc, MMO.Common.Operations.EGroupAction.Exit, null);
            }
            // After the exit the client has no group.
            Assert.True(Play.Until(() => RcClient.Instance.Rc.Group == null));
        }

        [Fact]
        public void SocialFindsAPlayerAddsAndRemovesAnOnlineFriendBansAndMarksUnread()
        {
            Play.Servers();
            var tanker = Program.Reception.Find("tanker");
            var wingman = Program.Reception.Find("wingman");
            tanker.Unread.Add("Rookie: hi");
            try
            {
                Login("tanker", "secret");
                Assert.True(Play.Until(() => Play.Shows("Unread")));
                // A two-letter search shows a name error, while a longer one lists the found
                // player.
                Play.Do("click Social", "type FindFriend ro");
                Assert.True(Play.Shows("NameErrorText"));
                Play.Do("type FindFriend wing");
                Assert.True(Play.Until(() => Play.Shows("FindFriendItem")));
                Play.Do("click FindFriendItem");
                Assert.True(Play.Until(() => Play.Screen().Contains("online \"True\"")), Play.Screen());
                Play.Do("click AddFriend", "click BanUser", "click BanHammer", "click Ban24h", "click Channels");
                Assert.Contains("channelName \"General\"", Play.Screen());
                // Checks both server effects: wingman is in tanker's friends, and wingman's chat
                // ban runs more than 23 hours past the reception clock.
                Assert.True(Play.Until(() => tanker.Friends.Contains(wingman.Id) && wingman.ChatBannedUntil > Program.Reception.Clock().AddHours(23)));
                Play.Do("click Friends");
                Assert.Matches("friendList\\s+Friend\\s+name \"Wingman\"", Play.Screen());
                Play.Do("click RemoveFriend");
                Assert.Matches("WarningText \".*Wingman", Play.Screen());
                Play.Do("click RemoveOk");
                Assert.True(Play.Until(() => !tanker.Friends.Contains(wingman.Id) && !Play.Shows("Friend")), Play.Screen());
            }
            finally { tanker.Unread.Clear(); }
        }

        [Fact]
        public void ShareButtonSharesAScreenshot()
        {
            Login("tanker", "secret");
            // Counts the shares before the click so that earlier entries don't matter, and the
            // last shared text must start with #WarBoxes.
            int before = UM_ShareUtility.Shared.Count;
            Play.Do("click Share");
            Assert.True(Play.Until(() => UM_ShareUtility.Shared.Count > before));
            Assert.StartsWith("#WarBoxes", UM_ShareUtility.Shared.Last());
        }
    }
}
