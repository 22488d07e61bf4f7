// Stand-in for the ad plug-ins (Google Mobile Ads and Vungle): service-free. A banner loads a
// blank ad at once, an interstitial loads at once, a video is always ready and is watched to the
// end as soon as it plays. Every ad shown, hidden or closed is printed.
using System;
using System.Collections.Generic;
using GoogleMobileAds.Common;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public enum AdPosition { Top, Bottom, TopLeft, TopRight, BottomLeft, BottomRight, Center }

    public class AdFailedToLoadEventArgs : EventArgs
    {
        public string Message { get; set; }
    }

    public class CustomNativeEventArgs : EventArgs { }

    public class AdSize
    {
        public static readonly AdSize Banner = new AdSize(320, 50);
        public int Width { get; }
        public int Height { get; }
        public AdSize(int width, int height) { Width = width; Height = height; }
    }

    public class AdRequest
    {
        public class Builder
        {
            public AdRequest Build() => new AdRequest();
        }
    }

    public class BannerView
    {
        readonly string adUnitId;
        public event EventHandler<EventArgs> OnAdLoaded;

        public BannerView(string adUnitId, AdSize adSize, int x, int y)
        {
            this.adUnitId = adUnitId;
            Host.Log("[ads] banner " + adUnitId + " " + adSize.Width + "x" + adSize.Height + " at " + x + "," + y);
        }

        /// <summary>
        /// OnAdLoaded fires inside LoadAd, before it returns, so a handler added after the call
        /// misses it; the real SDK raises it later, after a network load.
        /// </summary>
        public void LoadAd(AdRequest request) => OnAdLoaded?.Invoke(this, EventArgs.Empty);
        public void Show() => Host.Log("[ads] banner shown");
        public void Hide() => Host.Log("[ads] banner hidden");
        public void Destroy() => Host.Log("[ads] banner destroyed");
    }

    public class InterstitialAd
    {
        /// <summary>
        /// The client's events are not exposed here, unlike the plug-in's InterstitialAd, which
        /// offers OnAdLoaded, OnAdClosed and the rest.
        /// </summary>
        readonly IInterstitialClient client = new LocalInterstitialClient();

        public InterstitialAd(string adUnitId) => client.CreateInterstitialAd(adUnitId);
        public void LoadAd(AdRequest request) => client.LoadAd(request);
        public bool IsLoaded() => client.IsLoaded();
        public void Show() => client.ShowInterstitial();
        public void Destroy() => client.DestroyInterstitial();
    }
}

namespace GoogleMobileAds.Common
{
    using GoogleMobileAds.Api;

    /// <summary>An interstitial that loads at once; showing it opens and closes a blank ad.</summary>
    public class LocalInterstitialClient : IInterstitialClient
    {
        string adUnitId;
        bool loaded;
        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdOpening;
        public event EventHandler<EventArgs> OnAdClosed;
        public event EventHandler<EventArgs> OnAdLeavingApplication;

        public void CreateInterstitialAd(string adUnitId) => this.adUnitId = adUnitId;

        public void LoadAd(AdRequest request)
        {
            loaded = true;
            OnAdLoaded?.Invoke(this, EventArgs.Empty);
        }

        public bool IsLoaded() => loaded;

        public void ShowInterstitial()
        {
            if (!loaded) return;
            loaded = false;
            Host.Log("[ads] interstitial " + adUnitId + " shown");
            OnAdOpening?.Invoke(this, EventArgs.Empty);
            Host.Log("[ads] interstitial closed");
            OnAdClosed?.Invoke(this, EventArgs.Empty);
        }

        public void DestroyInterstitial() => loaded = false;
    }
}

public class AdFinishedEventArgs : EventArgs
{
    public bool WasCallToActionClicked { get; set; }
    public bool IsCompletedView { get; set; }
}

public static class Vungle
{
    static readonly HashSet<string> loaded = new HashSet<string>();
    public static event Action<string, AdFinishedEventArgs> onAdFinishedEvent;

    public static void init(string appId, string[] placements) =>
        Host.Log("[video] init " + appId + " (" + string.Join(", ", placements) + ")");

    public static void loadAd(string placementId) => loaded.Add(placementId);

    public static bool isAdvertAvailable(string placementId) => loaded.Contains(placementId);

    public static void playAd(string placementId)
    {
        if (!loaded.Remove(placementId)) return;
        Host.Log("[video] " + placementId + " played to the end");
        // WasCallToActionClicked is never set, so it always reads false.
        onAdFinishedEvent?.Invoke(placementId, new AdFinishedEventArgs { IsCompletedView = true });
    }
}
