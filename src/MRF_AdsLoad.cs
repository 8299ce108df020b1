/*
 * Connects the Unity Ads placement events from Unity_AdsBasic to MRFsay's visit state and its
 * adsLoaded flag. Every listener sees each event for its placement, so useMe marks that this
 * component started the current show. Most handlers ignore events without that flag, but readiness
 * is tracked regardless. A completed view sets the gift flag in ObjectsMaster and moves MRFsay to
 * toChooseGift. Skips and errors during viewing lead to noGift.
 */
using UnityEngine;
using UnityEngine.Advertisements;

/// <summary>
/// 看广告结果分析
/// </summary>
public class MRF_AdsLoad : Unity_AdsBasic
{
    public MRFsay mrfsay;
    /// <summary>
    /// Set when this component starts a show and cleared when that show ends by finish, skip, error
    /// or show failure.
    /// </summary>
    bool useMe;
    
    public override void ShowRewardedVideo()
    {
        useMe = true;
        print("看的是广告！");
        base.ShowRewardedVideo();
    }


    protected override void WhenFinish()
    {
        // A finish from another component's ad of this placement uses up the loaded ad, so only the
        // ready flag is cleared.
        if (!useMe)
        {
            mrfsay. adsLoaded = false;
            return;
        }
        base.WhenFinish();
        ObjectsMaster.mrf_gift = true;
        mrfsay.stateNow = MRFsay.State.toChooseGift;
        useMe = false;
    }

    protected override void WhenSkip()
    {
        if (!useMe) { return; }
        base.WhenSkip();
        if (mrfsay.stateNow == MRFsay.State.playerWatching)
        {
            mrfsay.stateNow = MRFsay.State.noGift;
        }
        useMe = false;
    }
    protected override void WhenAdsReady()
    {
        base.WhenAdsReady();
        // Only a readiness event after MRFsay finished its job changes its state, so the next
        // click can offer another ad or refuse once the daily count is used.
        if (!mrfsay.adsLoaded && mrfsay.stateNow == MRFsay.State.finishJob)
        {
            mrfsay.stateNow = MRFsay.State.afterReloadAds;//加载广告成功后询问广告，超出次数回复话语
        }
        mrfsay.adsLoaded = true;

    }

    protected override void WhenAdsOpen()
    {
        if (!useMe) { return; }

        base.WhenAdsOpen();
        if (mrfsay.stateNow == MRFsay.State.playerWaitAds)
        {
            mrfsay.stateNow = MRFsay.State.playerWatching;
        }
        // The shown ad is used up, so MRFsay waits for the next ready event before treating ads as
        // available.
        mrfsay.adsLoaded = false;
    }

    protected override void WhenAdsError()
    {
        if (!useMe) { return; }

        base.WhenAdsError();
        if (mrfsay.stateNow == MRFsay.State.playerWatching)
        {
            mrfsay.stateNow = MRFsay.State.noGift;

        }
        useMe = false;
    }

    protected override void WhenFallToShow()
    {
        if (!useMe) { return; }

        base.WhenFallToShow();
        if (mrfsay.stateNow == MRFsay.State.playerWatching)
        {
            // A failed show sends the player back to waiting, where MRFsay's 250-second check can
            // end the visit.
            mrfsay.stateNow = MRFsay.State.playerWaitAds;
        }
        mrfsay.adsLoaded = false;
        useMe = false;
    }

   


}
