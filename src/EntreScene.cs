/*
 * Checks the server clock at startup, decides whether the device time can be trusted, and then
 * loads the hill scene. CheckInternet polls GetDataFromServer.realClock, where a Day of "n" means
 * no reply yet, and stores the result in the static realTime, boardTime and lastRealTime, which
 * WrongTime reads. LoadScene waits on nextScene and newPlayer before switching scenes. Those flags
 * are changed by the server result, LoadOffLineScene and PlayerFinishGuid.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class EntreScene: MonoBehaviour
{
    public static EntreScene instance = null;
    public static string letterPath = "/test1.csv";
    //判断时间真实性
    public static bool realTime = false;
    public static DateTime boardTime = default;
    public static DateTime lastRealTime = new DateTime(2020, 2, 4);
    public string hillSceneName = "";
    //点击直接跳转时用
    public GameObject[] befade;
    public GameObject guide;
    private GameObject black;
    [Tooltip("无网络模式")]
    private GameObject noInternet;
    private bool nextScene;
    private bool newPlayer;
    private bool timeCoro;

    /// <summary>
    /// Only the first instance survives scene loads. A later copy destroys its whole object and
    /// returns before looking up children, so the static instance keeps pointing at the original.
    /// </summary>
    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else if (instance != this)
        {
            Debug.Log("EntreScene多余！");
            Destroy(gameObject);
            return;
        }
        DontDestroyOnLoad(gameObject);
        
        black = transform.Find("black").gameObject;
        noInternet = transform.Find("noInternet").gameObject;
    }

    private void Start()
    {
        StartCoroutine("CheckInternet");
        ES3Settings settings = new ES3Settings(ES3.EncryptionType.AES, "YOUR_SAVE_PASSWORD");
        // A save without the card key marks a new player, which makes LoadScene show the guide and
        // hold the scene load.
        if (!ES3.KeyExists("all_my_cards", settings))
        {
            newPlayer = true;
        }
    }

    /// <summary>
    /// Releases LoadScene when the server check failed and nextScene was never set.
    /// </summary>
    public void LoadOffLineScene()
    {
        nextScene = true;
    }

    public void Quit()
    {
        Application.Quit();
    }

    //尝试连接
    IEnumerator CheckInternet()
    {
        //如果失败则重复或短暂延迟下再次重复
        int i = 0;
        bool connect = false;
        realTime = false;
        bool reGet = false;
        while (!connect)
        {
            if (i > 0)
            {
                yield return new WaitForSeconds(1);
            }
            if (++i > GetDataFromServer.normalWaitFrame * 2)
            {
                break;
            }
            
            // After new clock data is requested, the inner loop yields frame by frame until Day
            // changes from "n" or the shared counter passes normalWaitFrame + 1.
            GetDataFromServer.instance.ClockData();
            //等待获取反馈
            while (GetDataFromServer.realClock.Day == "n")
            {
                if (++i > GetDataFromServer.normalWaitFrame + 1)
                {
                    break;
                }
                //等待直到重新取得
                yield return null;
            }
            //检查是否与服务器沟通成功
            if (GetDataFromServer.realClock.Day != "n")
            {
                connect = true;
            }
            //检查日期是否真实
            if (GetDataFromServer.realClock.StandardDay() == GetNowDay() && GetDataFromServer.realClock.Hour() == GetNowHour())
            {
                // The device clock counts as real only when the server's day and hour strings
                // exactly equal the local time shifted to UTC+8.
                realTime = true;
            }
            //只有一方失败
            if (!connect && realTime && !reGet)
            {
                // Reached at most once (reGet), when no reply came but the time still matched; it
                // adds one extra second before the next attempt.
                connect = false;
                reGet = true;
                //延迟时间避免连接的服务器还没有读取
                yield return new WaitForSeconds(1);
            }

        }
        print("尝试与服务器沟通：" + connect + " 检查时间结果为：" + realTime);
        //无时间的是从没储存过，退出游戏
        ES3Settings settings = new ES3Settings(ES3.EncryptionType.AES, "YOUR_SAVE_PASSWORD");
        // On failure, the no-internet panel is shown and the last saved verified time is restored
        // if present. nextScene stays false, so LoadScene waits for LoadOffLineScene.
        if (!realTime)
        {
            //每个Canvas都调用一下解脸锁，不然界面出来之前一张闪过会非常影响体验
            noInternet.SetActive(true);
            if (ES3.KeyExists("lastRealTime", settings))
            {
                lastRealTime = ES3.Load<DateTime>("lastRealTime", settings);
            }
        }
        //有时间进行存储
        else
        {
            // On success, the verification time is stored and saved, the day's cards and message
            // are requested, and the scene load is released.
            boardTime = System.DateTime.Now;
            lastRealTime = System.DateTime.Now;
            ES3.Save<DateTime>("lastRealTime", lastRealTime, settings);
            GetDataFromServer.instance.GetSixCard();
            GetDataFromServer.instance.GetTodayMessage();
            nextScene = true;
        }

        //跳转场景
        StartCoroutine("LoadScene");
    }

    /// <summary>
    /// Returns the hour of the current UTC+8 time as two digits; for example, 7 becomes "07".
    /// </summary>
    string GetNowHour()
    {
        int hour;
        DateTime now = DateTime.Now;
        now = now.ToUniversalTime();
        now = now.AddHours(8);
        hour = now.Hour;
        if (hour < 10)
        {
            return "0" + hour.ToString();
        }
        else
        {
            return hour.ToString();
        }
    }
    /// <summary>
    /// Returns the current UTC+8 date as year/month/day without zero padding, so month 3 appears as
    /// "3".
    /// </summary>
    string GetNowDay()
    {
        DateTime now = DateTime.Now;
        now = now.ToUniversalTime();
        now = now.AddHours(8);
        string y, m, d;
        y = now.Year.ToString(); m = now.Month.ToString(); d = now.Day.ToString();
        return y + "/" + m + "/" + d;
    }

    public void ManualCheckTime()
    {
        //如果该协程不在运行则开始
        if (!timeCoro)
        {
            StartCoroutine(OnlyCheckTime());
        }
    }

    /// <summary>
    /// Repeats the CheckInternet retry loop with a five-second extra wait, guarded by timeCoro so
    /// that only one run exists at a time. Success only refreshes boardTime and lastRealTime;
    /// nothing is saved or loaded.
    /// </summary>
    IEnumerator OnlyCheckTime()
    {
        if (!timeCoro)
        {
            timeCoro = true;
            int i = 0;
            bool connect = false;
            realTime = false;
            bool reGet = false;
            //如果失败则重复或短暂延迟下再次重复
            while (!connect)
            {
                if (i > 0)
                {
                    yield return new WaitForSeconds(1);
                }
                if (++i > GetDataFromServer.normalWaitFrame * 2)
                {
                    break;
                }

                GetDataFromServer.instance.ClockData();
                //等待获取反馈
                while (GetDataFromServer.realClock.Day == "n")
                {
                    if (++i > GetDataFromServer.normalWaitFrame + 1)
                    {
                        break;
                    }
                    //等待直到重新取得
                    yield return null;
                }
                //检查是否与服务器沟通成功
                if (GetDataFromServer.realClock.Day != "n")
                {
                    connect = true;
                }
                //检查日期是否真实
                if (GetDataFromServer.realClock.StandardDay() == GetNowDay() && GetDataFromServer.realClock.Hour() == GetNowHour())
                {
                    realTime = true;
                }
                //只有一方失败
                if (!connect && realTime && !reGet)
                {
                    connect = false;
                    reGet = true;
                    //延迟时间避免连接的服务器还没有读取
                    yield return new WaitForSeconds(5);
                }

            }
            //只成功一次就够
            if (realTime)
            {
                boardTime = System.DateTime.Now;
                lastRealTime = System.DateTime.Now;
            }
            print("尝试与服务器沟通：" + connect + " 检查时间结果为：" + realTime);

            timeCoro = false;
        }
    }

    //用于让自带时间检查的对象生成前检查时间
    public static bool WrongTime()
    {
        //没验证过下认为错误
        if (!realTime || boardTime == default)
        {
            return true;
        }

        //合法时间内转到设备时间检查环节
        TimeSpan span = DateTime.Now - boardTime;
        // A verification lasts two hours. With boardTime at 10:00, a check at 12:30 gives 2.5 h
        // and fails. A clock set back before boardTime gives a negative span. Either case clears
        // realTime, so later calls fail until a new check succeeds.
        if (span.TotalHours < 0 || span.TotalHours > 2)
        {
            realTime = false;
            return true;
        }
        return false;
    }


    IEnumerator LoadScene()
    {
        //LoadScene部分
        if (hillSceneName == "")
        {
            StopCoroutine("LoadScene");
            yield return null;
        }
        black.SetActive(true);
        if (newPlayer)
        {
            guide.SetActive(true);
        }
        // Holds until nextScene is set and, for a new player, until PlayerFinishGuid clears
        // newPlayer.
        while (!nextScene || newPlayer)
        {
            yield return null;
        }
        
        AsyncOperation asyncLoad = SceneManager.LoadSceneAsync(hillSceneName);
        asyncLoad.allowSceneActivation = false;
        asyncLoad.allowSceneActivation = true;
        while (!asyncLoad.isDone)
        {
            yield return null;
        }
        // Two seconds after the new scene finishes loading, sends FadeOff to the black overlay and
        // to every befade object; SendMessage expects each of them to have that method.
        yield return new WaitForSeconds(2);
        black.SendMessage("FadeOff");
        if (befade != null)
        {
            foreach (GameObject g in befade)
            {
                g.SendMessage("FadeOff");
            }
        }    
    }

    //新玩家选择过其中一张情报就退出指导并允许载入场景
    public void PlayerFinishGuid()
    {
        newPlayer = false;
    }
}
