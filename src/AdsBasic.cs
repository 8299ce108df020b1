/*
 * Wraps a single AdMob rewarded ad. Awake initializes the Mobile Ads SDK and requests the first
 * ad. Each request builds a new RewardedAd, binds every handler to it and clears adsLoarded until
 * the loaded callback sets it. Waiting to show, load failures and show failures all retry through
 * Unity's name-based Invoke, each with its own capped counter. Closing the ad with autoReload on
 * requests a fresh one and zeroes all three counters.
 */
using System;
using GoogleMobileAds.Api;
using UnityEngine;

/// <summary>
/// 广告
/// </summary>
public class AdsBasic : MonoBehaviour
{
    public bool testAds = true;
    public RewardedAd rewardedAd;
    /// <summary>
    /// Set only once rewardedAd exists, so OnDestroy can tell whether there is anything to unbind.
    /// </summary>
    bool load;//首次加载了后，注销时取消事件绑定
    public bool autoReload = true;

    bool initia;
    protected bool adsLoarded;
    /// <summary>
    /// Counts five-second retries of UserChoseToWatchAd while no ad is loaded; capped at 45.
    /// </summary>
    int wait;//记录读取广告次数，最终关闭
    /// <summary>
    /// Counts reload attempts after load failures; capped at 250.
    /// </summary>
    int loadCount;
    /// <summary>
    /// Counts reload-and-show rounds after a show failure; capped at 5.
    /// </summary>
    int showCount;
    protected virtual void Awake()
    {
        if (!initia)
        {
            // MobileAds初始化
            MobileAds.Initialize(initStatus => { });
        }
        initia = true;
        CreateAndLoadRewardedAd();

        if (testAds)
        {
            DebugShow.Log("测试广告！！！！！！！");

        }
        else
        {
            DebugShow.Log("真广告！！！！！！！");
        }
    }
    public virtual void CreateAndLoadRewardedAd()
    {
        string adUnitId;
        if (testAds)
        {
            adUnitId = "ca-app-pub-3940256099942544/5224354917";

        }
        else
        {
            adUnitId = "YOUR_ADMOB_REWARDED_AD_UNIT_ID";
        }
        // 创建可激励广告实例
        rewardedAd = new RewardedAd(adUnitId);
        load = true;

        // 绑定所有事件
        rewardedAd.OnAdLoaded += HandleRewardedAdLoaded;
        rewardedAd.OnAdFailedToLoad += HandleRewardedAdFailedToLoad;
        rewardedAd.OnAdOpening += HandleRewardedAdOpening;
        rewardedAd.OnAdFailedToShow += HandleRewardedAdFailedToShow;
        rewardedAd.OnUserEarnedReward += HandleUserEarnedReward;
        rewardedAd.OnAdClosed += HandleRewardedAdClosed;

        // 创建广告请求
        adsLoarded = false;
        AdRequest request = new AdRequest.Builder().Build();
        // LoadAd reports back through the bound handlers; adsLoarded stays false until
        // HandleRewardedAdLoaded runs.
        rewardedAd.LoadAd(request);
    }

    private void OnDestroy()
    {
        if (!load)//暂时需要加是否加载判断，不加会照成减掉自己函数的Bug，随着应用的发展将会消除
        {
            // Before the first CreateAndLoadRewardedAd there is no ad instance to unbind from.
            return;
        }
        // Only the handlers on the latest ad instance are removed, since each reload replaces
        // rewardedAd.
        rewardedAd.OnAdLoaded -= HandleRewardedAdLoaded;
        rewardedAd.OnAdFailedToLoad -= HandleRewardedAdFailedToLoad;
        rewardedAd.OnAdOpening -= HandleRewardedAdOpening;
        rewardedAd.OnAdFailedToShow -= HandleRewardedAdFailedToShow;
        rewardedAd.OnUserEarnedReward -= HandleUserEarnedReward;
        rewardedAd.OnAdClosed -= HandleRewardedAdClosed;
    }

    public virtual void UserChoseToWatchAd()
    {
        if (rewardedAd.IsLoaded())
        {
            rewardedAd.Show();
            return;
        }
        // With 45 retries five seconds apart, the wait ends after about 225 seconds without
        // showing anything.
        if (wait < 45)
        {
            wait++;
            // Invoke finds the method by name, so renaming UserChoseToWatchAd breaks the retry.
            Invoke("UserChoseToWatchAd", 5);

        }

    }

    #region Callbacks from the ad client

    public virtual void HandleRewardedAdLoaded(object sender, EventArgs args)
    {
        DebugShow.Log("广告HandleRewardedAd Loaded event received");
        adsLoarded = true;
    }

    public virtual void HandleRewardedAdFailedToLoad(object sender, AdErrorEventArgs args)
    {
        DebugShow.Log(
            "广告HandleRewardedAdFailedTo Load event received with message: " + args.Message);

        // Up to 250 retries four seconds apart, roughly 1000 seconds of failures, until a close
        // resets loadCount.
        if (loadCount < 250)
        {
            loadCount++;
            Invoke("CreateAndLoadRewardedAd", 4);
            DebugShow.Log("广告Reload ads");

        }


    }

    public virtual void HandleRewardedAdOpening(object sender, EventArgs args)
    {
        DebugShow.Log("广告HandleRewardedAd Opening event received");
    }

    public virtual void HandleRewardedAdFailedToShow(object sender, AdErrorEventArgs args)
    {
        if (showCount < 5)
        {
            showCount++;
            // A new ad is requested at once and a show attempt follows five seconds later; after
            // five such rounds the failure is only logged.
            CreateAndLoadRewardedAd();
            Invoke("UserChoseToWatchAd", 5);
            return;
        }
        DebugShow.Log(
            "广告HandleRewardedAd FailedToShow event received with message: "
                             + args.Message);
    }
    public virtual void HandleRewardedAdClosed(object sender, EventArgs args)
    {
        if (autoReload)
        {
            CreateAndLoadRewardedAd();
            // Counters are reset only on close with autoReload, so each shown ad starts with fresh
            // retry limits.
            showCount = 0;
            loadCount = 0;
            wait = 0;
        }
        DebugShow.Log("广告HandleRewardedAd Closed event received");
    }

    public virtual void HandleUserEarnedReward(object sender, Reward args)
    {
        string type = args.Type;
        double amount = args.Amount;
        DebugShow.Log(
            "广告HandleRewardedAdRewarded event received for "
                        + amount.ToString() + " " + type);
    }


    #endregion


}
