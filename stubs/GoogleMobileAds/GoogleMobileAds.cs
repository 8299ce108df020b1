// Stands in for the parts of the Google Mobile Ads Unity plugin that src/GoogleMobileAds and
// src/AdsBasic.cs use but src does not hold. No ad network: a rewarded ad loads at once and, when
// shown, opens, rewards and closes. Every event is raised synchronously.
using System;
using System.Collections.Generic;
using GoogleMobileAds.Common;

namespace GoogleMobileAds.Api
{
    public static class MobileAds
    {
        public static void Initialize(Action<InitializationStatus> initCompleteAction)
        {
            if (initCompleteAction != null)
                initCompleteAction(new InitializationStatus(new InitializationStatusClient()));
        }
    }

    public class AdRequest
    {
        private AdRequest() { }

        public class Builder
        {
            public AdRequest Build() { return new AdRequest(); }
        }
    }

    public class RewardedAd
    {
        private readonly string adUnitId;
        private bool loaded;

        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdErrorEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdOpening;
        public event EventHandler<AdErrorEventArgs> OnAdFailedToShow;
        public event EventHandler<Reward> OnUserEarnedReward;
        public event EventHandler<EventArgs> OnAdClosed;

        public RewardedAd(string adUnitId) { this.adUnitId = adUnitId; }

        public void LoadAd(AdRequest request)
        {
            if (request == null || string.IsNullOrEmpty(adUnitId))
            {
                OnAdFailedToLoad?.Invoke(this, new AdErrorEventArgs { Message = "Invalid ad request." });
                return;
            }
            loaded = true;
            OnAdLoaded?.Invoke(this, EventArgs.Empty);
        }

        public bool IsLoaded() { return loaded; }

        public void Show()
        {
            if (!loaded)
            {
                OnAdFailedToShow?.Invoke(this, new AdErrorEventArgs { Message = "The ad is not loaded." });
                return;
            }
            loaded = false; // an ad is shown once
            OnAdOpening?.Invoke(this, EventArgs.Empty);
            OnUserEarnedReward?.Invoke(this, new Reward { Type = "coins", Amount = 10 });
            OnAdClosed?.Invoke(this, EventArgs.Empty);
        }
    }

    public class AdErrorEventArgs : EventArgs
    {
        public string Message { get; set; }
    }

    public class AdFailedToLoadEventArgs : EventArgs { }

    public class CustomNativeTemplateAd
    {
        internal CustomNativeTemplateAd() { }
    }

    public class AdapterStatus
    {
        internal AdapterStatus() { }
    }
}

namespace GoogleMobileAds.Common
{
    using GoogleMobileAds.Api;

    public interface IInitializationStatusClient
    {
        AdapterStatus getAdapterStatusForClassName(string className);

        Dictionary<string, AdapterStatus> getAdapterStatusMap();
    }

    // No mediation adapters: the map is empty and a class name has no status (null).
    internal class InitializationStatusClient : IInitializationStatusClient
    {
        public AdapterStatus getAdapterStatusForClassName(string className) { return null; }

        public Dictionary<string, AdapterStatus> getAdapterStatusMap()
        {
            return new Dictionary<string, AdapterStatus>();
        }
    }
}
