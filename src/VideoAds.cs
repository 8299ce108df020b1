/*
 * Handles the video-tape rewarded ad on top of Unity_AdsBasic. It exposes the first instance as
 * instance, starts the Ads service five seconds after Awake, and tracks readiness in the static
 * loadedAds. LoadSuceed is raised only when loadedAds goes from false to true. A show started here
 * removes the Video object on opening and calls VideoLongerLife(5) when finished.
 */
using UnityEngine;
using UnityEngine.Advertisements;

public class VideoAds : Unity_AdsBasic
{
    public int longerDays = 5;
    public static bool loadedAds ;//完成广告加载
    public delegate void Dele();
    public static event Dele LoadSuceed;
    /// <summary>
    /// Only the first Awake assigns this; later instances keep running but are not referenced here.
    /// </summary>
    public static VideoAds instance;
    bool useMe;
    protected void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        Invoke("CreateAndLoadRewardedAd", 5f);
    }
   

    public override void ShowRewardedVideo()
    {
        useMe = true;
        print("看的是广告录像带！");
        base.ShowRewardedVideo();
    }

    protected override void WhenAdsOpen()
    {
        if (!useMe) { return; }
        base.WhenAdsOpen();
        ObjectsMaster.instance.RemoveObject(Objects.Video);
        loadedAds = false;
    }
    protected override void WhenFinish()
    {
        // A finish from a show started elsewhere on this placement still uses up the loaded ad.
        if (!useMe) { loadedAds = false;
            return; }
        base.WhenFinish();
        SeedPanel.instance.VideoLongerLife(5);
        useMe = false;
    }

    protected override void WhenAdsReady()
    {
        base.WhenAdsReady();
        if (!loadedAds)
        {
            loadedAds = true;
            if (LoadSuceed != null)
            {
                LoadSuceed();
            }
        }
    }
    protected override void WhenAdsError()
    {
        if (!useMe) { return; }
        base.WhenAdsError();
        // Errors, show failures and skips mark the ad as available again, without raising
        // LoadSuceed.
        loadedAds = true;
    }

    protected override void WhenFallToShow()
    {
        if (!useMe) { return; }
        base.WhenFallToShow();
        loadedAds = true;
    }
    protected override void WhenSkip()
    {
        if (!useMe) { return; }
        base.WhenSkip();
        loadedAds = true;
    }


}
