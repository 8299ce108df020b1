/*
 * Hides its own GameObject whenever it is enabled once MRFsay's daily ad count reaches
 * maxWatchTimes.
 */
using UnityEngine;

public class EnableAdsButton : MonoBehaviour
{
    [Tooltip("看广告次数大于该值则关闭按钮")] int maxWatchTimes = 5;

    void OnEnable()
    {
        if (MRFsay.todayAdsCount >= maxWatchTimes)
        {
            this.gameObject.SetActive(false);
        }
    }
}
