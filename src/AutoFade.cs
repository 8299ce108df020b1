/*
 * Fades a visual's alpha in and out, while subclasses apply the color through Set_beFade_color and
 * Turn_beFade_Component and the base only records the alpha in currentA. Enabling the component
 * shows the visual and starts the FadeIn coroutine, or jumps to full alpha when appearAtOnce is
 * set. FadeIn raises alpha in 0.02-second real-time ticks and, when auto is set, goes on to
 * FadeOut. FadeOut lowers alpha, then either deactivates the GameObject or only hides the faded
 * component. The fadein and fadeout flags stop a second coroutine of the same kind from starting
 * while one runs, and disabling stops every coroutine and clears both flags.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AutoFade : MonoBehaviour
{
    public float fadeSpeed = 2;
    [Tooltip("auto=true出现后等待一段时间自动消失；dontDisactive = false消失后关闭物件")]
    public bool auto, dontDisactive, appearAtOnce;
    public bool wait_beforeFadeOff = true,wait_beforeFadeIn;
    public float waitForSeconds=2;
    public float beforeWaitForSeconds=2;
    /// <summary>
    /// Base color with alpha zero; each fade step adds an alpha on top of it, up to originA.
    /// </summary>
    protected Color transColor;
    protected float originA;
    protected float currentA;
    bool fadein, fadeout;
    protected virtual void Awake()
    {
        transColor.a = 0;
    }

    /// <summary>
    /// Replaces the faded color at run time: the alpha of cc becomes the fade-in ceiling, and the
    /// stored base color is reset to alpha zero.
    /// </summary>
    public void ResetOriginColor(Color cc)
    {
        originA = cc.a;
        transColor = cc;
        transColor.a = 0;
    }
 

    protected virtual void OnEnable()
    {
        Turn_beFade_Component(true);
        if (!appearAtOnce &&gameObject.activeInHierarchy && fadein == false)
        {
            StartCoroutine("FadeIn");
        }
        if(appearAtOnce)
        {
            Set_beFade_color(transColor + new Color(0, 0, 0, originA));
            if(auto)
            {
                StartCoroutine("FadeOut");
            }
        }
    }
    protected virtual void OnDisable()
    {
        StopAllCoroutines();
        fadein = fadeout = false;
        FadeOff();
        if (!dontDisactive)
        {
            gameObject.SetActive(false);
        }
    }

    public void FadeOn()
    {
        if (!appearAtOnce && gameObject.activeInHierarchy && fadein == false)
        {
            StartCoroutine("FadeIn");
        }
    }

    public void FadeOff()
    {
        if (currentA > 0 && gameObject.activeInHierarchy && auto == false && fadeout == false)
        {
            StartCoroutine("FadeOut");
        }
        fadein = false;
    }

    IEnumerator FadeIn()
    {
        fadein = true;
        Set_beFade_color(transColor);
        // Alpha is forced to zero, then a short real-time pause follows; if the object went
        // inactive during that pause, all coroutines are stopped.
        yield return new WaitForSecondsRealtime(0.1f);

        if (!gameObject.activeInHierarchy)
        {
            StopAllCoroutines();
        }
        if (wait_beforeFadeIn)
        {
            yield return new WaitForSecondsRealtime(beforeWaitForSeconds);
        }

        float t =0;
        // Tick count depends on speed. With fadeSpeed 2 there are 30 ticks, each adding 0.04, so
        // an originA of 1 is reached after about 25 ticks and held for the rest. t can pass
        // originA by at most one step.
        int max = (int)(60 / fadeSpeed);
        for (int i = 0; i < max; i++)
        {
            if (t < originA)
            {
                t += 0.02f * fadeSpeed;
            }
            Set_beFade_color(transColor + new Color(0, 0, 0, t));
            yield return new WaitForSecondsRealtime(0.02f);
        }
        fadein = false;
        if (auto)
        {
            if (fadeout == false)
            {
                if (wait_beforeFadeOff)
                {
                    yield return new WaitForSecondsRealtime(waitForSeconds);
                }

                StartCoroutine("FadeOut");
            }
        }
    }



    IEnumerator FadeOut()
    {
        // A manual fade-out cancels a running fade-in; in auto mode FadeOut is started from inside
        // FadeIn, which is not stopped.
        if (!auto)
        {
            StopCoroutine("FadeIn");
        }
        fadeout = true;
        // When FadeIn started this with wait_beforeFadeOff set, this wait comes after the one
        // already done in FadeIn.
        if (wait_beforeFadeOff)
        {
            yield return new WaitForSecondsRealtime(waitForSeconds);
        }
        float t = originA;
        int max = (int)(60 / fadeSpeed);
        for (int i = 0; i < max; i++)
        {
            // Alpha falls from originA by 0.02*fadeSpeed per tick, over the same tick count as the
            // fade-in; the Set_beFade_color call after the loop sets it to exactly zero.
            t -= 0.02f * fadeSpeed;
            Set_beFade_color(transColor + new Color(0, 0, 0, t));
            yield return new WaitForSecondsRealtime(0.02f);
        }
        fadeout = false;
        Set_beFade_color(transColor);
        if (!dontDisactive)
        {
            gameObject.SetActive(false);
        }
        else
        {
            Turn_beFade_Component(false);
        }
        this.enabled = true;
    }

    /// <summary>
    /// Records alpha so FadeOff can tell whether anything is visible; overrides call this before
    /// applying the color.
    /// </summary>
    protected virtual void Set_beFade_color(Color c)
    {
        currentA = c.a;
    }
    /// <summary>
    /// Does nothing here; subclasses switch the faded component on or off.
    /// </summary>
    protected virtual void Turn_beFade_Component(bool On)
    {

    }
}
