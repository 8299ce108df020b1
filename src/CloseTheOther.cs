/*
 * Hides a set of scene objects whenever the button on the same GameObject is clicked. Start wires
 * the click to CloseThem, which deactivates each listed object, and an unassigned array skips the
 * loop.
 */
using UnityEngine;
using UnityEngine.UI;
/// <summary>
/// 在视频ui（PlantBook>main>watch）内，点击后想关掉里面的其他的东西
/// </summary>
public class CloseTheOther: MonoBehaviour
{
    private Button button;
    public GameObject[] beCloseWhenClickThis;
    // Use this for initialization
    void Start()
    {
        button = GetComponent<Button>();
        button.onClick.AddListener(CloseThem);
    }

    void CloseThem()
    {
        if (beCloseWhenClickThis == null) return;

        foreach(GameObject obj in beCloseWhenClickThis)
        {
            obj.SetActive(false);
        }
    }
}
