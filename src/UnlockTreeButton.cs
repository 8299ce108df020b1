/*
 * Shows this object, or only its Image when onlyCacheImage is set and an Image exists, while
 * spiecies is in CardMaster.unlockedTree, and hides it otherwise. The check runs in Start, each
 * time CardMaster.HaveNewCards fires, and on every enable when everyEnableCheck is set.
 */
using UnityEngine;
using UnityEngine.UI;
public class UnlockTreeButton : MonoBehaviour
{
    public Tree spiecies;
    public bool everyEnableCheck;

    public bool onlyCacheImage;

    Image image;
    void Awake()
    {
        if (onlyCacheImage && GetComponent<Image>() != null)
        {
            image = GetComponent<Image>();
        }
        else
        {
            // Without an Image the flag is forced off, so the whole GameObject is toggled instead.
            onlyCacheImage = false;
        }
    }
    void Start()
    {
        // Subscribed in Start and removed in OnDestroy, so a hidden object still receives the
        // event and can be shown again.
        CardMaster.HaveNewCards += Unlock;
        if(onlyCacheImage)
        {
            image.enabled = false;
        }
        else
        {
            // Starts hidden; the Unlock call below then decides whether to show it.
            gameObject.SetActive(false);
        }
        Unlock();
    }

    private void OnEnable()
    {
        if (everyEnableCheck)
        {
            Unlock();
        }
    }

    private void OnDestroy()
    {
        CardMaster.HaveNewCards -= Unlock;
    }

    private void Unlock()
    {
        if (CardMaster.unlockedTree.Contains(spiecies))
        {
            if(onlyCacheImage)
            {
                image.enabled = true;
            }
            else
            {
                gameObject.SetActive(true);
            }
        }
        else
        {
            if (onlyCacheImage)
            {
                image.enabled = false;
            }
            else
            {
                gameObject.SetActive(false);
            }
        }
    }
}
