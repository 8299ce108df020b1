/*
 * While enabled, turns off ScreenFit.allowGravity and calls sc.OnDisable. On disable it calls
 * sc.OnEnable and restores gravity only when the static counter shows no other instance is still
 * enabled.
 */
using UnityEngine;

public class ReAllowMoveCamera : MonoBehaviour
{
    public StopMoveCamera sc;
    static int stop_G_count;
    private void OnEnable()
    {
        stop_G_count++;
        ScreenFit.allowGravity = false;
        sc.OnDisable();
    }
    private void OnDisable()
    {
        stop_G_count--;
        if(stop_G_count < 1)
        {
            ScreenFit.allowGravity = true;
        }
        sc.OnEnable();
    }
}
