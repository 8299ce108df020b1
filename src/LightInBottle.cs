/*
 * Shows or fades out a light image according to whether TimeOnHill reports day; sun lights are
 * open by day and the others by night. Awake reads the base fade speed from ImageAutoFade, and
 * SunRiseSetPrepare and Check run again every 4001st frame. During sunrise or sunset the fade runs
 * at a tenth of its speed and appearAtOnce stays cleared for two seconds. Close sends FadeOff,
 * Open re-enables the image and fades it on, and the on flag keeps either from repeating.
 */
using UnityEngine;
using UnityEngine.UI;
/// <summary>
/// 图鉴上的动态光影逻辑
/// 这些图片早晨是60°夕阳时调用ImageFade
/// </summary>
public class LightInBottle : MonoBehaviour
{
    public bool sun = true;
    bool on = true;
    ImageAutoFade imageAutoFade;
    float fadeSpeed;
    private void Awake()
    {
        imageAutoFade = GetComponent<ImageAutoFade>();
        // The base speed is kept so the slowed speed is always a tenth of it and never compounds
        // over repeated checks.
        fadeSpeed = imageAutoFade.fadeSpeed;
        SunRiseSetPrepare();
        Check();
    }

    void SunRiseSetPrepare()
    {
        if (TimeOnHill.sunRiseOrSeting)
        {
            imageAutoFade.appearAtOnce = false;
            imageAutoFade.fadeSpeed = fadeSpeed * 0.1f;
            Invoke(nameof(AppearAtOnce), 2);
        }
        else imageAutoFade.fadeSpeed = fadeSpeed;
    }

    void AppearAtOnce()
    {
        imageAutoFade.appearAtOnce = true;
    }

    private void OnDisable()
    {
        // When disabled while off, the fade component and the image are also switched off so the
        // light stays hidden.
        if (!on)
        {
            imageAutoFade.enabled = false;
            this.GetComponent<Image>().enabled = false;
        }   
    }

    private void OnDestroy()
    {
    }

    private void Update()
    {
        if(Time.frameCount% 4001 == 0)
        {
            SunRiseSetPrepare();
            Check();
        }
    }

    void Check()
    {
        if(sun)
        {
            if (!TimeOnHill.day)
            {
                AppearAtOnce();
                Invoke(nameof(Close), 1);
            }
            else
            {
                Open();
            }
        }
        else
        {
            if (TimeOnHill.day)
            {
                AppearAtOnce();
                Invoke(nameof(Close), 1);
            }
            else
            {
                Open();
            }
        }
    }

    void Close()
    {
        if (!on) return;
        on = false;
        SendMessage("FadeOff", SendMessageOptions.DontRequireReceiver);
    }

    void Open()
    {
        if (on) return;
        on = true;
        this.GetComponent<Image>().enabled = true;
        imageAutoFade.enabled = true;
        this.gameObject.SetActive(true);
        imageAutoFade.FadeOn();
    }

    void WakeUp()
    {
        this.gameObject.SetActive(true);
    }
}
