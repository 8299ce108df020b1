/*
 * Decides from the rows of the "date" table whether to request one new letter chapter from the
 * server, then hands the downloaded text to NewLettre. Awake sets the table name before the base
 * load and registers the static instance. Start, and LettreWriter after a letter is read, call
 * CheckNewLetter, which runs DoIHaveNewLetter after 30 seconds unless a letter is already waiting
 * or being read. That coroutine walks the rows in order and filters each one by inbox presence,
 * start and end dates and its sort rule, requesting at most one chapter. DemandLetterFormServer
 * polls GetDataFromServer.newLetter for a bounded number of frames and saves the result under the
 * shared originId.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LitJson;
using UnityEngine.Networking;

/// <summary>
/// 信件类
/// 读取周日历，计算需不需要申请新的信件，如果有，本地生成信件申请器，申请完自动删除
/// </summary>
public class DemandLetter : ReadCsv
{
    private bool test = false;
    public int testId = 99;
    public static DemandLetter instance;


    /// <summary>
    /// fileName is assigned before base.Awake so the base class runs with the "date" table name.
    /// </summary>
    protected override void Awake()
    {
        fileName = "date";
        base.Awake();
        // Only the first instance becomes the static instance; later ones still run but are not
        // registered.
        if(instance == null) instance = this;
        if (test)
        {
            Debug.Log("信件在测试！！！！！！！！！");
            Debug.Log("信件在测试！！！！！！！！！");
            Debug.Log("信件在测试！！！！！！！！！");
            Debug.Log("信件在测试！！！！！！！！！");
            Debug.Log("信件在测试！！！！！！！！！");
        }
    }

    // Start is called before the first frame update
    void Start()
    {
        // With test on, chapter testId is requested directly, skipping every date, tree and sort
        // check.
        if (test)
        {
            StartCoroutine(DemandLetterFormServer(testId.ToString()));
        }
        else
        {
            CheckNewLetter();
        }
    }

    /// <summary>
    /// Set for each row in DoIHaveNewLetter and read later by DemandLetterFormServer when saving,
    /// so the letter is stored under the row id, not idRequest; e.g. a choice row "A" that requests
    /// "A2" is saved as "A".
    /// </summary>
    string originId = "";


    /// <summary>
    /// 申请新的信件
    /// </summary>
    public void CheckNewLetter()
    {
        //已经有一封信件的话，就不检查了
        switch (NewLettre.lettreState)
        {
            // newLettre and reading both mean a letter is pending, so no check starts; none and
            // haveRead fall through.
            case NewLettre.State.newLettre:
                return;
            case NewLettre.State.reading:
                return;
        }

        StartCoroutine(DoIHaveNewLetter());
    }

    IEnumerator DoIHaveNewLetter()
    {
        // The 30-second wait comes before any check, and each CheckNewLetter call starts its own
        // independent coroutine.
        yield return new WaitForSeconds(30);
        if (EntreScene.WrongTime())
        {
            yield break;
        }
        Debug.Log("信件收取");
        // Without any tree, no letter is requested.
        if(TreeMaster.all_my_trees == null || TreeMaster.all_my_trees.Count<1)
        {
        yield break;
        }
        if (me.m_ArrayData == null)
            yield break;
        
        //按行遍历
        for (int i = 0; i < me.m_ArrayData.Length; i++)
        {
            // One row per frame spreads the scan over several frames.
            yield return null;
            //如果已经有阅读或者新的inbox里装的章节了，跳过
            if(NewLettre.instance.HaveChapter(me.m_ArrayData[i][0]))
            {
                continue;
            }

            //Start=xxx-xxx-xxx 是每个章节的开始时间，为空或者时间不对时，就不发信了
            DateTime startDate = StringToDate(RowReadName(i, "start"));
            // StringToDate returns default(DateTime) for a malformed date or a zero part, and such
            // rows are skipped.
            if (startDate == default(DateTime)) continue;

            // The current time is taken as UTC plus eight hours; a start date later than that
            // gives negative days, e.g. a start tomorrow gives about -1, and the row is skipped.
            TimeSpan days = DateTime.Now.ToUniversalTime().AddHours(8) - startDate;
            if (days.TotalDays < 0) continue;
            
            //End=xxx-xxx-xxx 是结束时间，为空（""）时会一直申请，时间不对或者已经过了就不发信
            if (RowReadName(i, "end") != "")
            {
                DateTime endDate = StringToDate(RowReadName(i, "end"));
                if (endDate == default(DateTime)) continue;

                days = DateTime.Now.ToUniversalTime().AddHours(8) - endDate;
                // End dates parse to midnight, so a positive difference, which includes any time
                // during the end day itself, skips the row.
                if (days.TotalDays > 0) continue;
            }
            
            //sort一共只有以下几种值
            //                                                                      一个都没有                         一个
            //main           主线章节：特定时间才发送，且无先后顺序，没有之前章节的概念 ，从不申请，发送一次后每一个新章节inbox暂存  ，从"start=1"开始申请
            //serial         顺序章节：依赖之前章节，但如果中途断掉的话，就从第一章重新开始，                 申请第一章,       从"serial-x1"开始申请
            //choice         分支章节：从0或者随机一章发送，当玩家同时拥有xx树时，额外再发送一章               申请随机章节,    有任意的树就不申请
            //如果sort为空或者申请的调用途径出现错误，将这一意外报告信发送到本地（sort的开头和结尾都是空格）

            string sort = RowReadName(i, "sort");

            //0.如果sort不是main或者serial或者choice中的一种
            yield return null;
            originId = me.m_ArrayData[i][0];
            string idRequest = "";



            switch (sort)
            {
                case "main":
                    //1.开始时间就是ID，会起到很多其他作用，现在用于信件申请
                    //main类型的信件不用检查是不是刚刚读完main前排的文章，initialize也不需要，也不会重复申请，因为start get了Id并保存了
                    idRequest = me.m_ArrayData[i][0];
                    break;
                case "serial":
                    //2.如果是serial开头的篇章,自动申请此篇章的第一章
                    //如果ID最后一位不是1，判定为并非第一章，
                    if (originId[originId.Length -1] != '1')
                    {
                        Debug.Log(originId + "有没有第一篇?");
                        //看是不是第一章已经申请了？不是就算了
                        if (!NewLettre.instance.HaveChapter(originId.Substring(0,originId.Length - 1) + "1"))
                        {
                            continue;
                        }
                    }
                    //demand1-5 这些章节的申请条件，如果中途断掉，这些并不会检查，#为间隔号
                    else if (RowReadName(i, "demand") != "")
                    {
                        // Checked only for ids ending in '1'. demand is a ';'-separated list of
                        // "tree>count" pairs, each checked against TreeMaster.sameTrees; e.g.
                        // "3>2;5>1" needs at least two trees of value 3 and one of value 5. Pairs
                        // that are malformed or have tree number 0 are skipped, and if all are
                        // skipped, allow stays false and the row is dropped.
                        string[] ss = RowReadName(i, "demand").Split(';');
                        bool allow = false;
                        foreach (string s in ss)
                        {
                            if (s.Split('>').Length != 2) continue;
                            string need = s.Split('>')[0];
                            Tree needTree = default(Tree);
                            string have = s.Split('>')[1];
                            int haveNum = 0;
                            int.TryParse(need, out int treeNumber);
                            int.TryParse(have, out haveNum);
                            needTree = (Tree)treeNumber;
                            if (treeNumber == 0) continue;
                            TreeMaster.sameTrees.TryGetValue(needTree, out int num);
                            Debug.Log(originId + "需要" + needTree + haveNum + "我有" + num);
                            // One unmet pair sets allow to false and stops the loop, so every
                            // counted pair must be met.
                            if (num >= haveNum)
                            {
                                allow = true;
                            }
                            else
                            {
                                allow = false;
                                break;
                            }
                        }
                        if (!allow)
                        {
                            continue;
                        }
                    }
                    //如果一切满足，申请第一章
                    idRequest = me.m_ArrayData[i][0];
                    break;

                case "choice":
                    //3.如果是choice随机孢子，且拥有至少一棵树,申请随机本类节号为"1"或者"2"
                    //暂时只考虑选择类有1或者2的情况
                    if (TreeMaster.oldestTree == null)
                    {
                        continue;
                    }
                    idRequest = me.m_ArrayData[i][0] + UnityEngine.Random.Range(1, 3).ToString();
                    break;
                // An unknown sort is logged and leaves idRequest empty, so that row requests
                // nothing.
                default:
                    Debug.Log("date.csv中有条目属性出错！！行：" + i);
                    break;
            }

            //如果有任何一条满足条件，申请新信件
            if (idRequest != "")
            {
                Debug.Log("请求章节：" + idRequest);
                StartCoroutine(DemandLetterFormServer(idRequest));
                // Stopping after the first request means a check asks for at most one chapter.
                break;
            }
            //否则，无事发生
        }
    }

    /// <summary>
    /// 从服务器申请新增信件
    /// </summary>
    /// <param name="postId">请求章节的id</param>
    /// <returns></returns>
    private IEnumerator DemandLetterFormServer(string postId)
    {
        GetDataFromServer.instance.GetNewLetter(postId);
        yield return null;

        int beginFrame = 0;
        // Polls each frame until newLetter is non-empty or 2 × normalWaitFrame frames pass; if it
        // is still empty after that, nothing is saved.
        while (GetDataFromServer.newLetter == "")
        {
            if (++beginFrame > GetDataFromServer.normalWaitFrame * 2) break;
            yield return null;
        }
        if (GetDataFromServer.newLetter != "")
        {
            NewLettre.instance.SaveOneLettre(originId, GetDataFromServer.newLetter);
        }
    }

    /// <summary>
    /// Parses "year-month-day". Any part count other than three, or a part that fails to parse or
    /// is zero, gives default(DateTime). Values out of range, such as month 13, make the DateTime
    /// constructor throw.
    /// </summary>
    DateTime StringToDate(string date)
    {
        string[] ss = date.Split('-');
        if (ss.Length != 3)
        {
            return default(DateTime);
        }
        int year = 0;
        int month = 0;
        int day = 0;
        int.TryParse(ss[0], out year);
        int.TryParse(ss[1], out month);
        int.TryParse(ss[2], out day);
        if (year == 0 || month == 0 || day == 0) return default(DateTime);
        return new DateTime(year, month, day);
    }
}
