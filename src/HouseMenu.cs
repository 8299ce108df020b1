/*
 * While allow_houseMenu is true, each LateUpdate casts a ray from the main camera through the
 * first touch and raises the static TapHouse event if it hits an object named "House".
 * DisableHouse toggles that flag.
 */
using UnityEngine;
/// <summary>
/// 展示视频的UI中，点击房子，会有视频、时钟弹出界面
/// </summary>

public class HouseMenu : MonoBehaviour
{
    public GameObject menu;
    //显示过
    private bool close = true;


    private Ray ray;

    public delegate void Dele();
    public static event Dele TapHouse;



    /// <summary>
    /// DisableHouse调用，用来停止点击房子
    /// </summary>
    public static bool allow_houseMenu = true;


    void LateUpdate()
    {
        if (!allow_houseMenu) return;

        // This runs on every frame a touch is held, not only when it begins, so one press can
        // raise TapHouse on several frames.
        if (Input.touchCount > 0)
        {
            ray = Camera.main.ScreenPointToRay(Input.GetTouch(0).position);
            ClickHouse();

        }
    }

    /// <summary>
    /// 点击House来打时间轴面板
    /// </summary>
    void ClickHouse()
    {
        RaycastHit hit;
        if (Physics.Raycast(ray, out hit))
        {
            if (hit.collider.gameObject.name == "House" && TapHouse != null)
            {
                TapHouse();
            }
        }
    }

    void Close()
    {
        close = true;
        menu.SetActive(false);
    }
}
