/*
 * Contract for a native express ad view. The view is created for an ad unit id and size, placed
 * either at a preset AdPosition or at explicit x and y coordinates. It is then loaded with a
 * request and shown, hidden or destroyed. Load success or failure and user interaction arrive
 * through five events.
 */
using System;
using GoogleMobileAds.Api;
using GoogleMobileAds.Common;

namespace GoogleMobileAds.Common
{
    public interface INativeExpressAdClient
    {
        event EventHandler<EventArgs> OnAdLoaded;

        event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;

        event EventHandler<EventArgs> OnAdOpening;

        event EventHandler<EventArgs> OnAdClosed;

        event EventHandler<EventArgs> OnAdLeavingApplication;

        void CreateNativeExpressAdView(
                string adUnitId,
                AdSize adSize,
                AdPosition position);

        void CreateNativeExpressAdView(
                string adUnitId,
                AdSize adSize,
                int x,
                int y);

        void LoadAd(AdRequest request);

        void ShowNativeExpressAdView();

        void HideNativeExpressAdView();

        void DestroyNativeExpressAdView();
    }
}
