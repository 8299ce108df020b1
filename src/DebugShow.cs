/*
 * Mirrors log messages into a shared UI Text: Start publishes the assigned Text as the static
 * target, and Log writes there when one is set and always writes to the Unity console.
 */
using UnityEngine;
using UnityEngine.UI;

public class DebugShow : MonoBehaviour
{
    public Text text;
    public static Text show;
    void Start()
    {
        if(text != null)
        {
            show = text;
        }
    }
    public static void Log(string debug)
    {
        if(show != null)
        {
            show.text = debug;
        }
        Debug.Log(debug);
    }
}
