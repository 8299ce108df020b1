/*
 * Darkens a sprite toward a night tint at sunset and brings back its starting colour at sunrise,
 * following TimeOnHill's static flags and events. Start chooses the starting state from day and
 * sunRiseOrSeting, then subscribes to SunRise, SunSet and WeatherMaster.CloudsGoAway; OnDestroy
 * unsubscribes from all three. FadeIn and FadeOut move each colour channel by a fixed step on
 * real-time waits, and the fadein and fadeout flags stop a second copy of a running fade from
 * starting. When an AutoFade component is present, it is told which colour to return to.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using static TimeOnHill;

public class NightTeinte : MonoBehaviour
{
    public Color color = new Color(0.6f, 0.6f, 0.6f, 1);
    float fadeSpeed = 0.05f;

    SpriteRenderer sprite;
    Color transColor, originColor;
    float tr, tg, tb, ta;
    float Or, og, ob, oa;
    bool fadein,fadeout;

    void Start()
    {
        transColor = color;
        transColor.a = 0;

        // Without a SpriteRenderer, the component returns here and never subscribes to the events.
        if (GetComponent<SpriteRenderer>() == null) return;
        sprite = GetComponent<SpriteRenderer>();
        originColor = sprite.color;
        Or = originColor.r; og = originColor.g; ob = originColor.b; oa = originColor.a;
        tr = color.r; tg = color.g; tb = color.b; ta = color.a;
        
        // At night it fades only while a transition is running and otherwise jumps straight to the
        // tint; during a sunrise it starts tinted and fades back.
        if (!day)
        {
            if (sunRiseOrSeting)
                StartCoroutine(FadeIn());
            else
                sprite.color = color;

            if (GetComponent<AutoFade>() != null)
                GetComponent<AutoFade>().ResetOriginColor(color);
        }
        else if(sunRiseOrSeting&&day)
        {
            sprite.color = color;
            if (GetComponent<AutoFade>() != null)
                GetComponent<AutoFade>().ResetOriginColor(color);
            // sprite.color was just set to the tint, so SunRise does not return early and FadeOut
            // starts.
            SunRise();
        }

        TimeOnHill.SunRise += SunRise;
        TimeOnHill.SunSet += SunSet;
        WeatherMaster.CloudsGoAway += SetAutoFadeColorCorrect;


    }

    /// <summary>
    /// Gives AutoFade the current colour, cancels any running fade and clears both flags, so the
    /// next sunrise or sunset can start a new fade.
    /// </summary>
    void SetAutoFadeColorCorrect()
    {
        if (GetComponent<AutoFade>() != null)
        {
            GetComponent<AutoFade>().ResetOriginColor(sprite.color);
            StopAllCoroutines();
            fadein = fadeout = false;
        }
    }

    void OnDestroy()
    {
        TimeOnHill.SunRise -= SunRise;
        TimeOnHill.SunSet -= SunSet;
        WeatherMaster.CloudsGoAway -= SetAutoFadeColorCorrect;

    }

    void SunSet()
    {
        if (!fadein)
            StartCoroutine(FadeIn());
    }

    void SunRise()
    {
        // A sprite already at its starting colour has nothing to fade back.
        if (sprite.color == originColor) return;
        if (!fadeout)
            StartCoroutine(FadeOut());
    }

    IEnumerator FadeIn()
    {
        fadein = true;
        // After a 15-second real-time delay, max is 60 / 0.05 = 1200 steps of 0.02 s, about 24 s.
        // Each step lowers a channel by 0.02 × 0.05 = 0.001 while it is above the target, so going
        // from 1.0 to 0.6 takes 400 steps. The fade always starts from the starting colour, not
        // from the current one.
        yield return new WaitForSecondsRealtime(15);
        int max = (int)(60 / fadeSpeed);
        float r = Or, g = og, b = ob, a = oa;
        
        for (int i = 0; i < max; i++)
        {
            if (r > tr)  r -= 0.02f* fadeSpeed;
            if (g > tg) g -= 0.02f* fadeSpeed;
            if (b > tb) b -= 0.02f* fadeSpeed;
            if (a > ta) a -= 0.02f* fadeSpeed;
            Set_beFade_color(new Color(r,g ,b,a));
            yield return new WaitForSecondsRealtime(0.02f);
        }

        fadein = false;
    }

    IEnumerator FadeOut()
    {
        fadeout = true;
        // Uses the same step count and size as FadeIn, after 17 seconds, raising each channel from
        // the tint back to the starting colour.
        yield return new WaitForSecondsRealtime(17);
        float r = tr, g = tg, b = tb, a = ta;
        int max = (int)(60 / fadeSpeed);
        for (int i = 0; i < max; i++)
        {
            if (r < Or) r += 0.02f* fadeSpeed ;
            if (g < og) g += 0.02f* fadeSpeed;
            if (b < ob) b += 0.02f* fadeSpeed;
            if (a < oa) a += 0.02f* fadeSpeed;
            Set_beFade_color(new Color(r, g, b, a));
            yield return new WaitForSecondsRealtime(0.02f);
        }
        fadeout = false;
    }

    void Set_beFade_color(Color c)
    {
        sprite.color = c;
    }
}
