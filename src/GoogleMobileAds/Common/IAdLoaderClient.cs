using System;
using GoogleMobileAds.Api;

namespace GoogleMobileAds.Common
{
    // Interface for ad loading.
    public interface IAdLoaderClient
    {
        /// <summary>
        /// Load failures arrive here; successful custom template loads arrive on the next event.
        /// </summary>
        event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;

        event EventHandler<CustomNativeEventArgs> OnCustomNativeTemplateAdLoaded;

        // Loads the ad with the given ad request.
        void LoadAd(AdRequest request);
    }
}
