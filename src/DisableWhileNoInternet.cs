/*
 * Checks EntreScene.WrongTime on start and on every enable; when the time is unverified or stale,
 * it either disables this object's Button or deactivates the whole object.
 */
using UnityEngine;
using UnityEngine.UI;

//启用对象时首先核实是否与服务器链接，否则关闭
public class DisableWhileNoInternet : MonoBehaviour
{
    public bool onlyStopButton = false;

    void Start()
    {
        Stop();
    }

    private void OnEnable()
    {
        Stop();
    }

    void Stop()
    {
        //处理点击按钮按键未关闭界面
        if (onlyStopButton)
        {
            if (EntreScene.WrongTime())
            {
                GetComponent<Button>().interactable = false;
            }
        }
        //直接关闭对象
        else if (EntreScene.WrongTime())
        {
            gameObject.SetActive(false);
        }
    }
}
