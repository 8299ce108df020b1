/*
 * A LongerDayButton that also refreshes when a video ad finishes loading. It shows the item count
 * and stays visible only while the count reaches minAmount and an ad is loaded.
 */
using UnityEngine;

public class VideoLongerDayButton : LongerDayButton
{
    public VideoAds videoAds;

    protected override void Awake()
    {
        base.Awake();

        VideoAds.LoadSuceed += Amount;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        VideoAds.LoadSuceed -= Amount;
    }

    protected override void Amount()
    {
        num = 0;

        // TryGetValue sets num to 0 when the key is absent, so the visibility check below sees 0.
        if (ObjectsMaster.all_my_objects.TryGetValue(myObject, out num))
        {
            if (amount != null)
            {
                amount.text = num.ToString();
            }
        }
        else if (amount != null)
        {
            amount.text = "0";
        }

        if (num < minAmount || !VideoAds.loadedAds)
        {
            gameObject.SetActive(false);
        }
        else
        {
            gameObject.SetActive(true);
        }
    }
}
