/*
 * Lets AutoFade fade a UI Text, which is either the one set in beFade or the one on this object.
 * The overrides forward colour changes and enabling to that Text after the base handles them.
 */
using UnityEngine;
using UnityEngine.UI;

public class TextAutoFade : AutoFade
{
    [Tooltip("留空则为自身")]
    public Text beFade;

    protected override void Awake()
    {
        if (beFade == null)
        {
            beFade = GetComponent<Text>();
        }
        // The starting colour and alpha are recorded before base.Awake runs, once the target Text
        // has been resolved.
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
