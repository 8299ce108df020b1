/*
 * Uses the same cache scheme as ReadCsv, but reads the CSV from an absolute file path with
 * File.OpenText and keys the static list by fullPath. It also lets a subclass reload its file on
 * demand.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Ideafixxxer.CsvParser;
using UnityEngine;

//从本地储存文件中读取数据，【fullPath】被短暂读取为externalPath内的详细路径
public class ReadCsvInFile : MonoBehaviour
{
    [Tooltip("读取《Assets/Resouces》文件夹中一个csv文件的内容，无需输入后缀")]
    public string fullPath;
    /// <summary>
    /// csv文件解析结果
    /// </summary>
    public string[][] m_ArrayData;
    /// <summary>
    /// /用于确认是否储存了相应的csv，用数组代替以防止对象丢失时，同名代码会有重新读取的现象
    /// </summary>
    public static List<ReadCsvInFile> autoFillBooks;
    /// <summary>
    /// /用于判断是否使用过，显示对应的
    /// </summary>
    protected ReadCsvInFile me;


    protected virtual void Awake()
    {
        if (autoFillBooks == null)
        {
            autoFillBooks = new List<ReadCsvInFile>();
        }
        if (!AlreadyRead())
        {
            LoadFile(fullPath);
            autoFillBooks.Add(this);
            me = this;
        }

    }


    /// <summary>
    /// Reloads this instance's own data and re-registers it at the end of the list. me is left
    /// unchanged, so lookups keep reading whichever reader me already points to.
    /// </summary>
    protected void ReRead()
    {
        print("Reread");
        if (autoFillBooks.Contains(this))
        {
            autoFillBooks.Remove(this);
        }
        LoadFile(fullPath);
        autoFillBooks.Add(this);
    }


    public void LoadFile(string fullPath)
    {
        CsvParser csvp = new CsvParser();
        StreamReader csv = null;
        try
        {
            // If the file cannot be opened, m_ArrayData keeps its previous value, which is null on
            // the first load, and lookups then return "".
            csv = File.OpenText(fullPath);
        }
        catch
        {
            Debug.Log("dont find:"+ fullPath);
            return;
        }
        
        m_ArrayData = csvp.Parse(csv.ReadToEnd());
        csv.Close();
        csv.Dispose();
    }

    /// <summary>
    /// 通过第一列
    /// </summary>
    public string GetStringByIdAndName(string id, string name)
    {
        //检测是否储存了这个，本身不应该没储存过才对，检测处放外面
        if (me.m_ArrayData == null || id == "")
        {
            return "";
        }

        int maxLine = me.m_ArrayData.Length;
        int maxColumn = me.m_ArrayData[0].Length;

        // Row 0 is skipped as the header row. The first row whose column 0 equals id wins, and '|'
        // in the found cell becomes a line break.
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

            // Paths are compared as exact strings, so the same file reached through a differently
            // written path is loaded again.
            if (book.fullPath == fullPath)
            {
                me = book;
                return true;
            }
        }

        return false;
    }
}
