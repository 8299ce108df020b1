/*
 * Deactivates its object a set number of seconds after each enable.
 */
using UnityEngine;

//启用后X秒后自动关闭
public class InvokeDisable : MonoBehaviour
{
    public float seconds = 1;

    private void OnEnable()
    {
        Invoke("Close", seconds);
    }

    void Close()
    {
        gameObject.SetActive(false);
    }
}
