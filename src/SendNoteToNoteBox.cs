/*
 * On click, looks up sayThisWhenClick in the explain column of the "note" table and shows the
 * result in the Note_Box singleton; fileName is set before base.Awake.
 */
using UnityEngine;
using UnityEngine.UI;
/// <summary>
/// 按钮点击调用
/// </summary>
public class SendNoteToNoteBox : ReadCsv
{

    public string sayThisWhenClick;
    Button button;
    protected override void Awake()
    {
        fileName = "note";
        base.Awake();
        button = GetComponent<Button>();
        button.onClick.AddListener(SendText);
    }
    void SendText()
    {
        Note_Box.instance.ChangeText(GetStringByIdAndName(sayThisWhenClick, "explain"));
    }
}
