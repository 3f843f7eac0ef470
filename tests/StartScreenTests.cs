/*
 * Start screen tests covering wrong and right passwords, the saved login in PlayerPrefs, the
 * social links, the registration panel, the offline error and a message from the backend. Internet
 * reachability and the backend message are changed only inside try blocks and reset in finally.
 */
using Example;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class StartScreenTests
    {
        [Fact]
        public void WrongPasswordIsRefusedAndTheRightOneLogsIn()
        {
            Play.Start();
            Play.Do("click ShowLogin", "type login tanker", "type password wrong", "click Login");
            // The debug lines are appended to the failure message to show what the login did.
            Assert.True(Play.Until(() => Play.Shows("InvalidLoginText")), Play.Screen() + string.Join("\n", Debug.Lines));

            Play.Do("type password secret", "toggle savePassword on", "click Login");
            // With savePassword on, a successful login stores the login name under login_v2.
            Assert.True(Play.Until(() => PlayerPrefs.HasKey("login_v2")), Play.Screen());
            Assert.Equal("tanker", PlayerPrefs.GetString("login_v2"));
            Assert.Equal("Tanker", MMO.Client.Unity.Reseption.Rc.Instance.UserName);
        }

        [Fact]
        public void LinksRegistrationAndTheInternetErrorAreReachable()
        {
            Play.Start();
            Play.Do("click Facebook", "click VK", "click Twitter", "click Instagram", "click Everyplay");
            var lines = string.Join("\n", Debug.Lines);
            // Each link click must log an OpenURL line with its https address.
            foreach (var url in new[] { "www.facebook.com/examplegame/", "vk.com/examplegame", "twitter.com/ExampleGame", "www.instagram.com/examplegame/", "everyplay.com/example-game/home" })
                Assert.Contains("OpenURL https://" + url, lines);

            Play.Do("click ShowLogin", "click Register");
            Assert.True(Play.Shows("registration") && !Play.Shows("Login"));
            Play.Do("click CloseRegistration");
            Assert.True(Play.Shows("Login") && !Play.Shows("registration"));

            // Marks the network unreachable so that Play shows the internet error instead of
            // proceeding.
            Application.internetReachability = NetworkReachability.NotReachable;
            try
            {
                Play.Do("click CloseLogin", "click Play");
                Assert.True(Play.Shows("InternetErrorText"), Play.Screen());
                Play.Do("click CloseInternetError");
                Assert.False(Play.Shows("InternetErrorText"));
            }
            finally { Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork; }
        }

        [Fact]
        public void SavedLoginAndBackendMessageAreShown()
        {
            Play.Servers();
            Program.Backend.Message = "Double xp this weekend";
            try
            {
                // Clears the prefs, then starts without clearing, so only the saved login remains,
                // and the login field must show it.
                PlayerPrefs.DeleteAll();
                PlayerPrefs.SetString("login_v2", "rookie");
                Play.Start(clearPrefs: false);
                Assert.Equal("rookie", Object.FindObjectOfType<UI.StartScreen>().m_login.text);
                Assert.True(Play.Until(() => Play.Screen().Contains("\"Double xp this weekend\"")), Play.Screen());
            }
            finally { Program.Backend.Message = ""; }
        }
    }
}
