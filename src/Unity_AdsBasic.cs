using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Advertisements;

/// <summary>
/// Shared Unity Ads listener. Every subclass is registered as a listener until it is destroyed, and
/// each one reacts to its own placement's start and result only.
/// </summary>
public class Unity_AdsBasic : MonoBehaviour, IUnityAdsListener
{
    string gameId = "YOUR_UNITY_ADS_GAME_ID";
    bool autoReload = true;
    public string myPlacementId = "mrf_gift";
    public Button myShowAdsButton;
    public bool testMode = false;
    int reloadCount;

    //这里的参数一定要和官方设置一致

    // Initialize the Ads listener and service:
    public virtual void Start()
    {
        // Set interactivity to be dependent on the Placement’s status:
        if (myShowAdsButton)
            myShowAdsButton.interactable = Advertisement.IsReady(myPlacementId);

        // Map the ShowRewardedVideo function to the button’s click listener:
        if (myShowAdsButton) myShowAdsButton.onClick.AddListener(ShowRewardedVideo);

        // Initialize the Ads service:
        Advertisement.AddListener(this);
        // Calls Initialize once the listener is set, so the first ready event is not missed.
        CreateAndLoadRewardedAd();
    }

    private void OnDestroy()
    {
        Advertisement.RemoveListener(this);
    }

    public virtual void CreateAndLoadRewardedAd()
    {

        if (testMode)
        {
            Advertisement.Initialize(gameId, true);

        }
        else
        {
            Advertisement.Initialize(gameId);

        }
    }
    //对号码池内广告进行展示
    public virtual void ShowRewardedVideo()
    {
        Advertisement.Show(myPlacementId);
    }

    /// <summary>
    /// Only this component's placement counts as ready; other placements are ignored.
    /// </summary>
    public void OnUnityAdsReady(string placementId)
    {
        // If the ready Placement is rewarded, activate the button:
        if (placementId == myPlacementId)
        {
            Debug.Log("加载广告OK");
            if (myShowAdsButton)
            {
                myShowAdsButton.interactable = true;
            }
            WhenAdsReady();
        }
    }
    protected virtual void WhenAdsReady() { }

    // Implement IUnityAdsListener interface methods:
    public void OnUnityAdsDidFinish(string placementId, ShowResult showResult)
    {
        if (placementId != myPlacementId) return;
        // Define conditional logic for each ad completion status:
        if (showResult == ShowResult.Finished)
        {
            WhenFinish();
            if (autoReload)
            {
                Debug.Log("加载新广告");
                if (testMode)
                {
                    Advertisement.Initialize(gameId, true);

                }
                else
                {
                    Advertisement.Initialize(gameId);

                }
            }
            
        }
        else if (showResult == ShowResult.Skipped)
        {
            WhenSkip();
            // Code to punish skipping the ad must be placed here.
        }
        else if (showResult == ShowResult.Failed)
        {

            Debug.LogWarning("广告The ad did not finish due to an error.");
            // After 5 failed shows and errors in all, this stops reinitializing and no longer reports
            // the failure.
            reloadCount++;
            if (reloadCount > 5)
            {
                return;
            }

            if (testMode)
            {
                Advertisement.Initialize(gameId, true);

            }
            else
            {
                Advertisement.Initialize(gameId);

            }

            WhenFallToShow();
        }
    }

    protected virtual void WhenSkip()
    {

    }
    protected virtual void WhenFinish()
    {

    }

    protected virtual void WhenFallToShow()
    {

    }
    public void OnUnityAdsDidError(string message)
    {
        // Counted with show failures; after 10 in all, errors are no longer handled.
        reloadCount++;
        if (reloadCount > 10)
        {
            return;
        }

        WhenAdsError();

        if (testMode)
        {
            Advertisement.Initialize(gameId, true);

        }
        else
        {
            Advertisement.Initialize(gameId);

        }
    }

    protected virtual void WhenAdsError()
    {

    }

    public void OnUnityAdsDidStart(string placementId)
    {
        if (placementId != myPlacementId) return;
        WhenAdsOpen();
    }

    protected virtual void WhenAdsOpen()
    {

    }
}
