/*
 * Shows the reward message for a correct answer, naming the tree on QA.instance's current card by
 * looking its id up in the "treename" table loaded by ReadCsv.
 */
using UnityEngine;
using UnityEngine.UI;

public class SeedName : ReadCsv
{
    Text text;
    protected override void Awake()
    {
        // Set before base.Awake so the base class loads this table.
        fileName = "treename";
        text = GetComponent<Text>();
        base.Awake();
    }
    private void OnEnable()
    {
        // Without a current card the message names a generic seed instead of a species.
        if (QA.instance.CurrentCard() != null)
            text.text = "(≧∇≦)ﾉ 答对啦！\n获得「" + TreeName(QA.instance.CurrentCard().my_tree.ToString())+"」的种子！";
        else
            text.text = "(≧∇≦)ﾉ 答对啦！\n获得「一颗种子」！";
    }
    public string TreeName(string tree)
    {
        return GetStringByIdAndName(tree, "name");
    }
}
