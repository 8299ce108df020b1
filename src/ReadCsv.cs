/*
 * Parses a CSV TextAsset from Resources into a jagged array whose row 0 holds column names and
 * whose column 0 holds row ids. A static list caches loaded readers by fileName. A later instance
 * with the same fileName loads nothing and points me at the cached reader, so every lookup reads
 * me.m_ArrayData rather than its own.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Ideafixxxer.CsvParser;

//读取csv到这个函数，调用时上方的index使用匹配到的多维数组
public class ReadCsv : MonoBehaviour
{
    [Tooltip("读取《Assets/Resouces》文件夹中一个csv文件的内容，无需输入后缀")]
    public string fileName;
    /// <summary>
    /// csv文件解析结果
    /// </summary>
    public string[][] m_ArrayData;
    /// <summary>
    /// /用于确认是否储存了相应的csv，用数组代替以防止对象丢失时，同名代码会有重新读取的现象
    /// </summary>
    public static List<ReadCsv> autoFillBooks;
    /// <summary>
    /// /用于判断是否使用过，显示对应的
    /// </summary>
    protected ReadCsv me;


    protected virtual void Awake()
    {
        if (autoFillBooks == null)
        {
            autoFillBooks = new List<ReadCsv>();
        }
        // AlreadyRead sets me when it finds a match; otherwise this instance loads the file,
        // registers itself and becomes its own me.
        if (!AlreadyRead())
        {
            LoadFile(fileName);
            autoFillBooks.Add(this);
            me = this;
        }

    }

    public void LoadFile(string fileName)
    {
        CsvParser csvp = new CsvParser();
        TextAsset csv = null;



            try
            {
                csv = Resources.Load<TextAsset>(fileName);
            }
            catch
            {
                Debug.Log("dont find");
                return;
            }
        
        // Resources.Load returns null for a missing asset, so this check handles a wrong fileName.
        // m_ArrayData then stays null and lookups return "".
        if (csv == null)
        {
            Debug.Log("dont find");
            return;
        }

        m_ArrayData = csvp.Parse(csv.text);
    }

    /// <summary>
    /// 通过第一列
    /// </summary>
    public string GetStringByIdAndName(string id,string name)
    {
        //检测是否储存了这个，本身不应该没储存过才对，检测处放外面
        if (me.m_ArrayData == null || id == "")
        {
            return "";
        }

        int maxLine = me.m_ArrayData.Length;
        int maxColumn = me.m_ArrayData[0].Length;

        // Finds the first row whose id matches, then the first column whose header equals name.
        // With headers id,name,desc, GetStringByIdAndName("3","desc") returns the desc cell of the
        // row with id "3", with '|' turned into line breaks.
        for (int i = 1; i < maxLine; i++)
        {
            if (me.m_ArrayData[i][0] == id)
            {
                for (int j = 0; j < maxColumn; j++)
                {
                    if (me.m_ArrayData[0][j] == name)
                    {
                        return me.m_ArrayData[i][j].Replace('|', '\n');
                    }
                }
            }

        }       
        return "";

        
    }

    /// <summary>
    /// 直接读第几行的名为什么
    /// </summary>
    public string RowReadName(int row,string name)
    {
        // Unlike the id lookup, this has no null or range check, so row must be a valid index into
        // loaded data; row 0 returns the header itself.
        int maxColumn = me.m_ArrayData[0].Length;

        for (int j = 0; j < maxColumn; j++)
        {
            if (me.m_ArrayData[0][j] == name)
            {
                return me.m_ArrayData[row][j];
            }
        }
        return "";
    }


    /// <summary>
    /// /检测本身的csv文件
    /// </summary>
    bool AlreadyRead()
    {
        //如果从未储存弱点情报
        if (autoFillBooks.Count == 0)
        {
            return false;
        }

        //检测是否读取过本情报
        foreach (var book in autoFillBooks)
        {

            if (book.fileName == fileName)
            {
                me = book;
                return true;
            }
        }

        return false;
    }
}
