// Stand-in for the Google Mobile Ads plugin (GoogleMobileAds.Api): ads load once initialised; interstitials show and close.
// Each interstitial shown, and each banner shown or hidden, is a line for the host to show.
using System;

namespace GoogleMobileAds.Api
{
    public static class MobileAds
    {
        internal static bool initialized;

        public static void Initialize(string appId)
        {
            initialized = true;
        }

        // Loads when initialised, else fails; tells the outcome through the two handlers.
        internal static bool Load(object sender, EventHandler<EventArgs> loaded, EventHandler<AdFailedToLoadEventArgs> failed)
        {
            if (initialized)
            {
                if (loaded != null) loaded(sender, EventArgs.Empty);
            }
            else if (failed != null)
            {
                failed(sender, new AdFailedToLoadEventArgs { Message = "MobileAds is not initialized" });
            }
            return initialized;
        }
    }

    public class AdRequest
    {
        public class Builder
        {
            public AdRequest Build() { return new AdRequest(); }
        }
    }

    public class AdFailedToLoadEventArgs : EventArgs
    {
        public string Message { get; set; }
    }

    public class Reward
    {
        public string Type { get; set; }
        public double Amount { get; set; }
    }

    public class AdSize
    {
        public static readonly AdSize Banner = new AdSize();
    }

    public enum AdPosition { Bottom }

    public class InterstitialAd
    {
        bool loaded;

        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdOpening;
        public event EventHandler<EventArgs> OnAdClosed;
        public event EventHandler<EventArgs> OnAdLeavingApplication;

        public InterstitialAd(string adUnitId) { }

        public void LoadAd(AdRequest request) { loaded = MobileAds.Load(this, OnAdLoaded, OnAdFailedToLoad); }

        public bool IsLoaded() { return loaded; }

        // Each loaded ad shows once.
        public void Show()
        {
            if (!loaded) return;
            loaded = false;
            UnityEngine.Host.servicesSeen.Add("interstitial shown");
            if (OnAdOpening != null) OnAdOpening(this, EventArgs.Empty);
            if (OnAdClosed != null) OnAdClosed(this, EventArgs.Empty);
        }

        public void Destroy() { loaded = false; }
    }

    public class BannerView
    {
        bool loaded;
        bool shown;

        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdOpening;
        public event EventHandler<EventArgs> OnAdClosed;

        public BannerView(string adUnitId, AdSize adSize, AdPosition position) { }

        // A banner shows as soon as it has loaded.
        public void LoadAd(AdRequest request) { loaded = MobileAds.Load(this, OnAdLoaded, OnAdFailedToLoad); Show(); }

        public void Show() { Shown(loaded); }

        public void Hide() { Shown(false); }

        public void Destroy() { Shown(false); loaded = false; }

        // The host is told each time the banner comes up or goes.
        void Shown(bool now)
        {
            if (now != shown) UnityEngine.Host.servicesSeen.Add(now ? "banner shown" : "banner hidden");
            shown = now;
        }
    }

    public class RewardBasedVideoAd
    {
        public static readonly RewardBasedVideoAd Instance = new RewardBasedVideoAd();

        bool loaded;

        public void LoadAd(AdRequest request, string adUnitId) { loaded = MobileAds.initialized; }

        public bool IsLoaded() { return loaded; }

        // Each loaded video plays to its end once.
        public void Show() { loaded = false; }
    }
}
