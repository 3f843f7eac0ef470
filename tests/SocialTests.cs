using System;
using System.Collections.Generic;
using System.Linq;
using Example;
using ExitGames.Client.Photon;
using MMO.Client.Unity.Reseption;
using Reseption;
using Servers;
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
            Assert.Throws<InvalidOperationException>(() => Play.Do("select regionList 0"));
            Play.Do("click DevMode", "select regionList 0", "select soundList 1", "select renderQualityList 0", "click Controls", "click Touch");
            Assert.True(Play.Shows("TouchPanel") && !Play.Shows("JoysticksPanel"), Play.Screen());
            Play.Do("click CloseControls", "click Apply");
            Assert.False(Play.Shows("OptionsDlg"));
            Assert.Equal(0f, AudioListener.volume);
            Assert.Equal(0, QualitySettings.Level);
            Assert.Equal("game-server.example:5040", RcClient.Instance.Settings.ServerAddress);
            // With no localized control left on the screen, the texts still follow the language.
            LocalizedText.SelectLanguage(ELanguage.PL);
            Assert.Equal("poziom {0}", LocalizedText.GetText("MIGRATION.LEVEL"));
            LocalizedText.SelectLanguage(ELanguage.RU);
        }

        [Fact]
        public void AccountUsedOnThisDeviceIsOfferedAndMigrationLogsIntoIt()
        {
            Login("rookie", "rookie");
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
            RcClient.Instance.Rc.OnChangeGroupState = onState + RcClient.Instance.Rc.OnChangeGroupState;
            try
            {
                Assert.True(Play.Until(() => Play.Screen().Contains("name \"Wingman\"")), Play.Screen());
                Assert.False(Play.Shows("StartGroup"));
                Play.Do("click Ready");
                Assert.True(Play.Until(() => Play.Shows("StartGroup") && Play.Shows("NotReady")), Play.Screen());
                Play.Do("click StartGroup");
                Assert.True(Play.Until(() => state == 3));
            }
            finally
            {
                RcClient.Instance.Rc.OnChangeGroupState -= onState;
                // The start has taken the leader from the hangar to the lobby.
                MMO.Client.Unity.Operations.Cl2Rc_GroupAction.SendRequest(RcClient.Instance.Rc, MMO.Common.Operations.EGroupAction.Exit, null);
            }
            Assert.True(Play.Until(() => RcClient.Instance.Rc.Group == null));
        }

        [Fact]
        public void SocialFindsAPlayerAddsAndRemovesAnOnlineFriendBansAndMarksUnread()
        {
            Play.Servers();
            var tanker = Program.Reception.Find("tanker");
            var rookie = Program.Reception.Find("rookie");
            tanker.Unread.Add("Rookie: hi");
            var friend = new OtherClient("rookie", "rookie");
            try
            {
                Login("tanker", "secret");
                Assert.True(Play.Until(() => Play.Shows("Unread")));
                Play.Do("click Social", "type FindFriend ro");
                Assert.True(Play.Shows("NameErrorText"));
                Play.Do("type FindFriend rook");
                Assert.True(Play.Until(() => Play.Shows("FindFriendItem")));
                Play.Do("click FindFriendItem");
                Assert.True(Play.Until(() => Play.Screen().Contains("online \"True\"")), Play.Screen());
                Play.Do("click AddFriend", "click BanUser", "click BanHammer", "click Ban24h", "click Channels");
                Assert.Contains("channelName \"General\"", Play.Screen());
                Assert.True(Play.Until(() => tanker.Friends.Contains(rookie.Id) && rookie.ChatBannedUntil > DateTime.UtcNow.AddHours(23)));
                Play.Do("click Friends", "click RemoveFriend");
                Assert.Matches("WarningText \".*Rookie", Play.Screen());
                Play.Do("click RemoveOk");
                Assert.True(Play.Until(() => !tanker.Friends.Contains(rookie.Id) && !Play.Shows("FriendName")), Play.Screen());
            }
            finally { friend.Peer.Disconnect(); tanker.Unread.Clear(); }
        }

        [Fact]
        public void ShareButtonSharesAScreenshot()
        {
            Login("tanker", "secret");
            int before = UM_ShareUtility.Shared.Count;
            Play.Do("click Share");
            Assert.True(Play.Until(() => UM_ShareUtility.Shared.Count > before));
            Assert.StartsWith("#WarBoxes", UM_ShareUtility.Shared.Last());
        }

        /// <summary>A second player logged in from another device, so that one is online.</summary>
        sealed class OtherClient : IPhotonPeerListener
        {
            public readonly PhotonPeer Peer;
            readonly string m_login, m_password;

            public OtherClient(string login, string password)
            {
                m_login = login; m_password = password;
                Peer = new PhotonPeer(this, ConnectionProtocol.Tcp);
                Peer.Connect(Program.Reception.Address, "Reseption");
                Play.Until(() => { Peer.Service(); return Program.Reception.Find(login).Connection != null; });
            }

            public void OnStatusChanged(StatusCode s)
            {
                if (s == StatusCode.Connect)
                    Peer.OpCustom(1, new Dictionary<byte, object> { { 1, m_login }, { 2, ReceptionServer.Hash(m_password) }, { 3, "phone" }, { 5, 1 }, { 6, ReceptionServer.ProtocolId } }, true);
            }

            public void DebugReturn(DebugLevel level, string message) { }
            public void OnOperationResponse(OperationResponse response) { }
            public void OnEvent(EventData data) { }
        }
    }
}
