using UnityEngine;
using UnityEngine.UI;
/// <summary>
/// 挂在mainA面板页码标记按钮上，用来生成一个专属按钮，到相应mainB页面
/// </summary>
public class PlantBookButton : MonoBehaviour
{
    public int page;
    Button button;
    // Start is called before the first frame update
    void Start()
    {
        button = GetComponent<Button>();
        button.onClick.AddListener(JumpTo);
    }

    void JumpTo()
    {
        // Depends on PlantBookPageControl.instance having been set in its Awake.
        PlantBookPageControl.instance.ToPage(page);
    }
}
