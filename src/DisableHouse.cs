/*
 * A static count of enabled instances blocks house clicks while any instance is enabled, and
 * allows them again when the last one is disabled.
 */
using UnityEngine;
/// <summary>
/// 停止湖和房的点击
/// </summary>
public class DisableHouse : MonoBehaviour
{
    static int count;
    private void OnEnable()
    {
        count += 1;

        HouseMenu.allow_houseMenu = false;
    }

    private void OnDisable()
    {
        count -= 1;
        if (count < 1)
        {
            HouseMenu.allow_houseMenu = true;
        }
    }
}
