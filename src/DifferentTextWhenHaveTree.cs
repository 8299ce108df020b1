/*
 * Shows a tree species' tip from the "treename" table when that species is in
 * CardMaster.unlockedTree, and a fixed locked message otherwise. Lock runs in Awake, on every
 * HaveNewCards event and, when everyEnableCheck is set, on each enable; OnDestroy removes the
 * event handler.
 */
using UnityEngine;

using UnityEngine.UI;
/// <summary>
/// 种树测验的未解锁时用 note.csv替换掉
/// </summary>
public class DifferentTextWhenHaveTree : ReadCsv
{
    public Tree spiecies;
    public bool everyEnableCheck;
    Text text;
    protected override void Awake()
    {
        fileName = "treename";
        CardMaster.HaveNewCards += Lock;
        text = GetComponent<Text>();
        base.Awake();
        Lock();
    }

    private void OnEnable()
    {
        if (everyEnableCheck)
        {
            Lock();
        }
    }

    private void OnDestroy()
    {
        CardMaster.HaveNewCards -= Lock;
    }

    /// <summary>
    /// text挂在未解锁的页面，CardMaster.unlockedTree：不为null时检查是否有spec>csv替换text
    /// </summary>
    void Lock()
    {
        if (CardMaster.unlockedTree.Contains(spiecies))
        {
            // The enum name of spiecies is used as the row id.
            text.text = GetStringByIdAndName(spiecies.ToString(), "tip");
            return;
        }
        text.text = "尚未解锁本页";
    }
}
