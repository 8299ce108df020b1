/*
 * Applies AutoFade to an Image: it uses the assigned Image, or else the Image on this object,
 * takes its starting alpha as the fade ceiling, and sends color and enabled-state changes to it.
 */
using UnityEngine;
using UnityEngine.UI;
public class ImageAutoFade : AutoFade
{
    public Image beFade;
    protected override void Awake()
    {
        if (beFade == null)
        {
            beFade = GetComponent<Image>();
        }
        // Must be set before base.Awake, which then zeroes the alpha of transColor.
        transColor = beFade.color;
        originA = beFade.color.a;
        beFade.color = transColor;
        base.Awake();
    }
    protected override void Set_beFade_color(Color c)
    {
        base.Set_beFade_color(c);
        beFade.color = c;
    }
    protected override void Turn_beFade_Component(bool On)
    {
        base.Turn_beFade_Component(On);
        beFade.enabled = On;
    }
}
