// Stand-ins for the platform plug-ins the scripts call, none of which can be had here: the Google
// Analytics client, the game-services, ads and share managers (UM_*), Everyplay, Unity Ads, crash
// reporting and in-app billing. Each records what it is asked and answers plainly: no player signs
// in to game services, an ad is ready and always watched to the end, and billing never takes a
// payment, so every store purchase stays unpaid.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GoogleAnalytics
{
    public static class Client
    {
        public static void SendEventHit(string category, string action, string label, long value = -1, bool nonInteraction = false) { }
    }
}

namespace UnityEngine.CrashLog
{
    public static class CrashReporting
    {
        public static bool Inited { get; private set; }
        public static void Init(string projectId, string version, string deviceId) { Inited = true; }
    }
}

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }
    public class ShowOptions { public Action<ShowResult> resultCallback; }

    public static class Advertisement
    {
        public static bool isSupported => true;
        public static bool isInitialized { get; private set; }
        public static void Initialize(string gameId) { isInitialized = true; }
        public static bool IsReady(string placement) => isInitialized;
        public static void Show(string placement, ShowOptions options)
        {
            if (options != null && options.resultCallback != null) options.resultCallback(isInitialized ? ShowResult.Finished : ShowResult.Failed);
        }
    }
}

public enum UM_ConnectionState { UNDEFINED, CONNECTING, CONNECTED, DISCONNECTED }

public class UM_Player { public string PlayerId; }

public class UM_GameServiceManager
{
    public static readonly UM_GameServiceManager Instance = new UM_GameServiceManager();
    public static event Action OnPlayerConnected = delegate { };
    public static event Action OnPlayerDisconnected = delegate { };
    public readonly List<string> Achievements = new List<string>();
    /// <summary>No game-services account exists here, so a sign-in never completes.</summary>
    public UM_ConnectionState ConnectionSate => UM_ConnectionState.DISCONNECTED;
    public bool IsConnected => false;
    public UM_Player Player => null;
    public void Connect() { }
    public void ShowAchievementsUI() { }
    public void UnlockAchievement(string id) { Achievements.Add(id); }
}

public static class UM_AdManager
{
    public static bool Inited { get; private set; }
    public static void Init() { Inited = true; }
    public static void LoadInterstitialAd() { }
}

public static class UM_ShareUtility
{
    public static readonly List<string> Shared = new List<string>();
    public static void ShareMedia(string caption, string message, Texture2D texture) { Shared.Add(message + " " + texture.width + "x" + texture.height); }
}

public static class Everyplay
{
    public static bool IsSupported() => false;
    public static void Show() { }
}

namespace Utils
{
    /// <summary>The store: it lists prices, but no payment can be made here, so a purchase never completes.</summary>
    public class InAppBilling
    {
        public static readonly InAppBilling Instance = new InAppBilling();
        static readonly Dictionary<string, string> s_prices = new Dictionary<string, string>
        {
            { "cube.smallbox", "0.99 $" }, { "cube.mediumbox", "4.99 $" }, { "cube.bigbox", "9.99 $" }
        };
        public readonly List<string> Attempts = new List<string>();
        public bool Inited { get; private set; }
        public event Action<bool> OnInitComplite = delegate { };
        public void Init() { Inited = true; OnInitComplite(true); }
        public string GetPriceStr(string sku) => s_prices.TryGetValue(sku, out var p) ? p : string.Empty;
        public void TryBuy(string sku) { Attempts.Add(sku); }
        public void ComplitePurchase(string sku) { }
    }
}
