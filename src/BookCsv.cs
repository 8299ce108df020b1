/*
 * Loads the letter CSV from the app's persistent data folder through the ReadCsvInFile cache and
 * turns its rows into one rich-text string for the TurnPage on the same object. Each enable
 * rebuilds the whole text and then, 0.05 s later, asks TurnPage to repaginate.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

//从本地储存文件中读取数据，【fullPath】被短暂读取为externalPath内的详细路径
[RequireComponent(typeof(TurnPage))]
public class BookCsv : ReadCsvInFile
{
    public static BookCsv instance;
    
    private TurnPage turnPage;
    
    protected override void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else if (instance != this)
        {
            Destroy(this);
        }

        // fullPath must be set before base.Awake, because base.Awake both loads the file from this
        // path and matches the shared cache by it.
        fullPath = Application.persistentDataPath + EntreScene.letterPath;
        
        base.Awake();
        turnPage = GetComponent<TurnPage>();
    }

    private void OnEnable()
    {
        if (me.m_ArrayData == null)
        {
            print("???");
        }

        
        turnPage.wholeText = GetAllString("text");

        Invoke("CheckPage", 0.05f);

    }
    
    //强制翻页检查
    void CheckPage()
    {
        turnPage.CheckPage();
    }

    Color pale = new Color(0.600f, 0.50f, 0.34f);

    /// <summary>
    /// Uses the same layout as GetAllString but stops at the row whose first column equals id,
    /// reading from that row's column for name. If id or name is not found, j and k stay 1 and only
    /// the first data row is built, from columns 0 and 1.
    /// </summary>
    public string GetAllStringUntil(string id, string name)
    {
        //检测是否储存了这个，本身不应该没储存过才对，检测处放外面
        if (me.m_ArrayData == null || id == "")
        {
            return "";
        }
        //找到对应列数
        int j = 1;
        int k = 1;
        for (int i = 1; i < me.m_ArrayData.Length; i++)
        {
            if (me.m_ArrayData[i][0] == id)
            {
                for (int l = 0; l < me.m_ArrayData[0].Length; l++)
                {
                    if (me.m_ArrayData[0][l] == name)
                    {
                        j = i; k = l;
                        break;
                    }
                }
                break;
            }
        }
        //字符串拼接
        string words = "";
        for (int i = 1; i < j+1; i ++)
        {
            words += ("<color=#BA9261><size=50>"+me.m_ArrayData[i][k - 1]+ "</size></color>\n");
            words += me.m_ArrayData[i][k] + "\n";
            words += "\n";
        }
        words = words.Replace('$', '\n');
        return words.Replace('|', '\n');

    }


    /// <summary>
    /// Builds one block per data row: column k-1 as a coloured size-50 heading, then column k as
    /// the body, then a blank line. '$' and '|' become line breaks. If name is not a header, k
    /// stays 1. For example, with headers id,title,text and the name "text", k = 2, so the titles
    /// become the headings.
    /// </summary>
    public string GetAllString(string name)
    {
        //检测是否储存了这个，本身不应该没储存过才对，检测处放外面
        if (me.m_ArrayData == null)
        {
            return "";
        }
        //找到对应列数
        int k = 1;
        int j = me.m_ArrayData.Length - 1;
        for (int l = 0; l < me.m_ArrayData[0].Length; l++)
        {
            if (me.m_ArrayData[0][l] == name)
            {
                k = l;
                break;
            }
        }
        //字符串拼接
        string words = "";
        for (int i = 1; i < j + 1; i++)
        {
            words += ("<color=#BA9261><size=50>" + me.m_ArrayData[i][k - 1] + "</size></color>\n");
            words += me.m_ArrayData[i][k] + "\n";
            words += "\n";
        }
        words = words.Replace('$', '\n');
        return words.Replace('|', '\n');

    }
}
