/*
 * Opens a URL when its Button is clicked. If www is empty and id is set, Start looks the URL up
 * with ReadCsv's GetStringByIdAndName in the file named in Awake, using the "taptap" name, since
 * taptap is never set to false here.
 */
using UnityEngine;
using UnityEngine.UI;

public class JumpToUri : ReadCsv
{
    bool taptap = true;
    [Tooltip("id或者www填写一个")]public string id = "" ,www = "";
    Button button;
    protected override void Awake()
    {
        fileName = "www";
        base.Awake();
    }
    void Start()
    {
        button = GetComponent<Button>();
        button.onClick.AddListener(Jump);
        if (www == "" && id != "")
        {
            if (taptap)
            {
                www = GetStringByIdAndName(id, "taptap");
            }
           else
            {
                www = GetStringByIdAndName(id, "other");
            }
        }
    }
    void Jump()
    {
        // If no URL was resolved, a click does nothing.
        if(www == "")
        {
            return;
        }
        Application.OpenURL(www);
    }
}
