/*
 * Singleton wrapper around this object's Text. The first instance registers itself, a later
 * duplicate destroys only its own component, and ChangeText replaces the shown text, as
 * SendNoteToNoteBox does.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 为TimelapsCanvas的NoteView服务，其上的折叠框根据：望远镜、各项门票、沙漏展示的数量和种类
/// </summary>
public class Note_Box : MonoBehaviour
{
    public static Note_Box instance;
    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else if (instance != this)
        {
            Debug.Log("删除多余脚本！");
            Destroy(this);
        }

        text = GetComponent<Text>();
    }

    private Text text;

    public void ChangeText(string content)
    {
        text.text = content;
    }
}
