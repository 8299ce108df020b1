/*
 * Keeps a static count of enabled instances shared by all subclasses. menusOn stays true while at
 * least one is enabled and turns false when the last one is disabled.
 */
using UnityEngine;

public class StopMoveCamera : MonoBehaviour
{
    public static bool menusOn = false;

    protected static int count = 0;

    public virtual void OnEnable()
    {
        menusOn = true;
        count++;
    }

    public virtual void OnDisable()
    {
        count--;
        if (count < 1) menusOn = false;
    }
}
