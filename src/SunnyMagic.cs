/*
 * Turns the scene to sunny when the player double-taps this object with the right light item. The
 * light item must be SunLight by day or StarLight by night. The collider is enabled only between
 * SeedPanel's on and off events, so taps count only while that panel is open.
 */
using UnityEngine;

public class SunnyMagic : MonoBehaviour
{
    Collider col;
    public GameObject sign;

    bool doubleTapYes;
    float TapSpeed = 0.5f;
    float lastTime;

    void Start()
    {
        col = GetComponent<Collider>();
        col.enabled = false;
        SeedPanel.SeedPanelOn += ColliderOn;
        SeedPanel.SeedPanelOff += ColliderOff;
    }
    private void OnDestroy()
    {
        SeedPanel.SeedPanelOn -= ColliderOn;
        SeedPanel.SeedPanelOff -= ColliderOff;
    }
    void ColliderOn()
    {
        col.enabled = true;
    }
    void ColliderOff()
    {
        col.enabled = false;
    }
    private void OnMouseDown()
    {
        // Two clicks less than 0.5 s apart make a double tap. Because lastTime updates on every
        // click, taps at 0, 0.3 and 0.6 s fire twice.
        if (Time.time - lastTime < TapSpeed)
        {
            doubleTapYes = true;
        }
        else
        {
            doubleTapYes = false;
        }
        lastTime = Time.time;
        if (doubleTapYes)
        {
            DoubleTap();
        }
    }

    void DoubleTap()
    {
        // && binds tighter than ||, so this reads as SunLight during the day or StarLight at
        // night.
        if (ObjectsMaster.beUsedObject == Objects.SunLight && TimeOnHill.day || ObjectsMaster.beUsedObject == Objects.StarLight && !TimeOnHill.day)
        {
            SeedPanel.instance.UseLightToSunny();
            sign.SetActive(true);
        }

    }
}
