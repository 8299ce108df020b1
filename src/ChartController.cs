/*
 * Hands this object's transform and offset to the DialogBox singleton so the dialog follows it,
 * retrying every second through Invoke until the singleton exists.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChartController : MonoBehaviour
{
    /// <summary>
    /// Offsets are world units; DialogBox adds them to the target position before converting to
    /// screen space.
    /// </summary>
    [Tooltip("按照标准坐标写，每单位是1")]public float offsetX;
    [Tooltip("按照标准坐标写，每单位是1")]public float offsetY;
    protected static bool charting;
    private void OnEnable()
    {
        SMP();
    }

    public void SMP()
    {
        if(DialogBox.instance == null)
        {
            Invoke("SMP", 1);
            return;
        }
        DialogBox.instance.ReceivePosition(gameObject.transform, new Vector3(offsetX, offsetY, 0));
    }
}
