/*
 * Runs a visiting character's dialog as a state machine over State, with lines taken from the
 * dialog table by GetDialog and pages handed to the typewriter. Start loads saved values from an
 * AES-encrypted ES3 save. Half a second later, CheckDate uses the saved visit date and the
 * affection value mrfLike to decide whether the character appears today, at once or after waiting
 * for an ad. Clicks on the character, clicks anywhere and the public button methods move stateNow
 * along. MRF_AdsLoad and MuRongFuDialogWriter also read and change stateNow, from ad events and at
 * the end of each text.
 */
using System;
using UnityEngine;
using System.Collections;

public class MRFsay : ReadCsv
{
    public enum State
    {
        firstCome,//第一次来
        secondeCome,//跨日期20%概率
        watchAdsOrNot,//当前在打招呼状态，询问玩家是否看广告，会有2s的角色回应时间
        bye,//Mrf自己走掉了
        playerWaitAds,//玩家等待广告状态
        playerWatching,//玩家在看广告中
        noGift,//玩家没有选中太阳或视频
        toChooseGift,//看完广告东西出来后
        choosingGift,//看完广告后选择具体某东西的状态
        finishJob,//当前事件已经说完了，含更改好感度
        walking,//跨日期时的延迟状态
        afterReloadAds,//加载广告失败回应chat
    }

    bool testNewWords;//测试新台词开关
    [HideInInspector]
    public State stateNow=State.walking;
    public TypewriterEffect typewriter;
    public GameObject choiceGift;
    public GameObject chooceCardButton;
    public GameObject mrfNotYetComeTip;
    public MRF_AdsLoad mRF_AdsLoad;
    bool beforePlayerReply = true;//玩家回话前，即第一个对话

    /// <summary>
    /// Second-visit lines are drawn as ids mrf21 to mrf269, since Range with ints excludes the
    /// upper bound 70.
    /// </summary>
    int dialog_mrf2_indexMax=69;//Mrf闲聊第二台词数量

    /// <summary>
    /// Affection, kept between 0 and 20 by every change; 15 applies until a saved value is loaded.
    /// </summary>
    int mrfLike = 15;//mrf基础好感度
    string originSay;//缓存一段台词
    string[] paragraphSay;//缓存情境台词

    /// <summary>
    /// Saved as a short date plus ";1" for a visit or ";8" after GoAway; empty means the character
    /// has never come.
    /// </summary>
    string mrfComeDate = "";
    /// <summary>
    /// Ad affection: raised by each accepted ad, reset by GoAway, and GiveVideo needs at least 6.
    /// </summary>
    int likeAds;
    bool firstViedo;
    bool todayFisrtCome;//今天第一次来
    bool historyFirstCome;//历史第一次来
    bool save;
    public bool adsLoaded;
    /// <summary>
    /// Static so other components can read it; saved per day and reset by CheckDate on a new day.
    /// </summary>
    public static int todayAdsCount;
    int todayVideoCount;
    string secondSay = "";
    bool sayDialogFromServer;//今天第二台词是否是来自远端的台词
    protected override void Awake()
    {
        fileName = "dialog";
        base.Awake();
        typewriter.defaultText = "^_^";

        //判断时间点
        if (EntreScene.WrongTime() || DateTime.Now.Hour < 5 || DateTime.Now.Hour >= 21)
        {
            this.gameObject.SetActive(false);
        }

        if (testNewWords)
        {
            print("慕容富测试新台词！！！！！");

        }
    }

    private void Start()
    {
        ES3Settings settings = new ES3Settings(ES3.EncryptionType.AES, "ES3_PASSWORD_PLACEHOLDER");
        // Each key is read only if present, so a first run keeps the field defaults.
        if (ES3.KeyExists("likeAds", settings))
        {
            likeAds = ES3.Load<int>("likeAds", settings);
        }
        if (ES3.KeyExists("mrfLike", settings))
        {
            mrfLike = ES3.Load<int>("mrfLike", settings);
        }
        if (ES3.KeyExists("mrfComeDate", settings))
        {
            mrfComeDate = ES3.Load<string>("mrfComeDate", settings);
        }
        if (ES3.KeyExists("firstViedo", settings))
        {
            firstViedo = ES3.Load<bool>("firstViedo", settings);
        }

        Invoke("CheckDate", 0.5f);
        secondSay = "mrf2" + UnityEngine.Random.Range(1,dialog_mrf2_indexMax+1);
        // Hidden until ComeOnMRF shows the sprite.
        GetComponent<SpriteRenderer>().enabled = false;


    }
    /// <summary>
    /// Polls every 2 seconds for up to 150 rounds, about 300 seconds, and brings the character in
    /// once an ad is ready, the daily count has passed 5, or time runs out; stateNow stays walking
    /// meanwhile.
    /// </summary>
    IEnumerator WaitAds(bool second)
    {
        stateNow = State.walking;
        for (int i = 0; i < 150; i++)
        {
            yield return new WaitForSeconds(2f);
                       
            if (adsLoaded|| todayAdsCount>5)                            
            {
                break;

            }
            
        }
        ComeOnMRF(second);
            
        
       
    }
    void ComeOnMRF(bool second)
    {
        if (second)
        {
            stateNow = State.secondeCome;
        }
        else
        {
            stateNow = State.firstCome;
        }
        GetComponent<SpriteRenderer>().enabled = true;
        gameObject.SetActive(true);
    }
    void CheckDate()
    {
        GetComponent<SpriteRenderer>().enabled = false;
        string[] date = { "" };
        ES3Settings settings = new ES3Settings(ES3.EncryptionType.AES, "ES3_PASSWORD_PLACEHOLDER");
        // No earlier visit: historyFirstCome selects the first-ever greeting and the character
        // appears at once.
        if (mrfComeDate == "")
        {
            historyFirstCome = true;
            mrfComeDate = DateTime.Now.ToShortDateString() + ";1";
            ComeOnMRF(false);

        }
        else
        {
            date = mrfComeDate.Split(';');
            if (date[0] == DateTime.Now.ToShortDateString())
            {
                //mrf跨日期
                if (date[1] == "8" && UnityEngine.Random.Range(-4, 24) > mrfLike)//概率减少
                {
                    this.gameObject.SetActive(false);
                    return;

                }
                //首次来不加载，增加永久生存时间

                if (ES3.KeyExists("todayAdsCount", settings))
                {
                    todayAdsCount = ES3.Load<int>("todayAdsCount", settings);
                }
                if (ES3.KeyExists("todayVideoCount", settings))
                {
                    todayVideoCount = ES3.Load<int>("todayVideoCount", settings);
                }
                // A return visit the same day waits for an ad, then comes as secondeCome.
                StartCoroutine(WaitAds(true));


            }

            else
            {
                //生成完全新的日子
                //mrf判定是否加载 概率增加
                if (UnityEngine.Random.Range(-4, 24) > mrfLike)
                {
                    // Every new day uses the same roll; with mrfLike 20 only 21 to 23 (3 of 28)
                    // keep the character away.
                    print("好感度:" + mrfLike);
                    this.gameObject.SetActive(false);
                    return;

                }
                // A new day's counts start at zero, in memory and in the save.
                todayAdsCount = 0;
                ES3.Save("todayAdsCount", 0, settings);
                ES3.Save("todayVideoCount", 0, settings);
                // Writing ";1" replaces any ";8" from a walk-off, so later sessions today skip the
                // roll.
                mrfComeDate = DateTime.Now.ToShortDateString() + ";1";
                ComeOnMRF(false);

            }
        }
        // Reached unless a roll returned early; the visit date is saved each time.
        this.gameObject.SetActive(true);
        ES3.Save("mrfComeDate", mrfComeDate, settings);

    }

    private void OnMouseDown()
    {
        if (!HouseMenu.allow_houseMenu) { return; }

        // Saves the date once per session on the first click; GoAway saves its own walk-off date.
        if (!save)
        {
            save = true;
            ES3Settings settings = new ES3Settings(ES3.EncryptionType.AES, "ES3_PASSWORD_PLACEHOLDER");
            ES3.Save("mrfComeDate", mrfComeDate, settings);
        }
        switch (stateNow)
        {
            case State.afterReloadAds:
                // afterReloadAds only picks the next state; the following click speaks it.
                if (todayAdsCount < 5)
                {
                    stateNow = State.secondeCome;
                }
                else
                {
                    stateNow = State.finishJob;                    
                }
                break;

            case State.firstCome:
                if (historyFirstCome)
                {
                    Say(GetDialog("mrf-first"));
                }
                else
                {
                    // Range(1, 6) picks greeting mrf-hello1 to mrf-hello5, and GiveVideo may add a
                    // tape.
                    Say(GetDialog("mrf-hello" + UnityEngine.Random.Range(1, 6)));
                    GiveVideo();
                }
                todayFisrtCome = true;
                // Range(1, 5) gives 1 to 4, so without a ready ad the no-ads remark comes one time
                // in four.
                if (!adsLoaded && UnityEngine.Random.Range(1, 5) == 2)
                {
                    Say(GetDialog("mrf-noadsyet"));
                }

                stateNow = State.watchAdsOrNot;

                break;
            case State.secondeCome:
                Say(GetDialog(secondSay));

                // Half the time the later finishJob reply uses the server line instead of a
                // second-visit line.
                if (UnityEngine.Random.Range(0, 2) == 1)
                {
                    sayDialogFromServer = true;
                }

                // A new second-visit line is drawn now for the next return.
                secondSay = "mrf2" + UnityEngine.Random.Range(1,dialog_mrf2_indexMax+1);
                stateNow = State.watchAdsOrNot;

                GiveVideo();
                break;
            case State.finishJob:
                if (todayFisrtCome || sayDialogFromServer)
                {
                    if (GetDataFromServer.todayMRFsay != "")
                    {
                        Say(GetDataFromServer.todayMRFsay);
                    }
                    else
                        Say(GetDialog("mrf-default"));
                }
                else//今日重复来求广告的台词
                {
                  

                    Say(GetDialog(secondSay));
                }
               
                // WatchAds caps the count at 5, so this runs once; raising it to 6 also makes
                // WaitAds stop early in a later session today.
                if (todayAdsCount == 5)//第5次请求显示广告后
                {
                    Say(GetDialog("mrf-nomoreads"));
                    todayAdsCount++;
                    ES3Settings settings = new ES3Settings(ES3.EncryptionType.AES, "ES3_PASSWORD_PLACEHOLDER");
                    ES3.Save("todayAdsCount", todayAdsCount, settings);
                }
                if (testNewWords)
                {
                    if (GetDataFromServer.todayMRFsay != "")
                    {
                        Say(GetDataFromServer.todayMRFsay);
                    }
                    else
                        Say(GetDialog("mrf-default"));

                }
               
                break;

            case State.walking:
                // Clicked before the character has arrived.
                mrfNotYetComeTip.SetActive(true);
                break;
            case State.playerWaitAds:
                Say(GetDialog("mrf-waitads"));
                break;
            case State.watchAdsOrNot:
                break;

            case State.bye:
                break;
            default:
                break;   
        }
    }
    private void Update()
    {
        // Any left click, not only one on the character, advances the gift states.
        if (Input.GetMouseButtonDown(0))
        {
            switch (stateNow)
            {
                case State.noGift:
                    Say(GetDialog("mrf-noGift"));
                    stateNow = State.finishJob;
                    break;

                case State.toChooseGift:
                    Say(GetDialog("mrf-AdsGift"));
                    // Without the species list there is no card to give, so the card button is
                    // hidden and Gift_Card falls back to light.
                    if (GetDataFromServer.sixTreeSpecies == null)
                    {
                        Say(GetDialog("mrf-nocard"));
                        chooceCardButton.SetActive(false);
                    }
                    choiceGift.SetActive(true);
                    stateNow = State.choosingGift;
                    break;

                default:
                    break;
            }
        }
    }
    public void ChooseOneGift()
    {
        Say(GetDialog("mrf-gift"));
        stateNow = State.finishJob;
    }
    //给卡
    public void Gift_Card()
    {


        // mrf_gift is set by a finished ad in MRF_AdsLoad and cleared after one gift, so each ad
        // pays once.
        if (!ObjectsMaster.mrf_gift) { return; };
        if (GetDataFromServer.sixTreeSpecies == null)
        {
            Gift_Light();
            return;
        }
        // The card is added one second later through AddCard; the flag is cleared now so a second
        // call returns at the guard.
        Invoke("AddCard", 1f);
        ObjectsMaster.mrf_gift = false;
    }
    void AddCard()
    {
        // Picks one random entry of sixTreeSpecies; Range with ints excludes Length, so every
        // index is in range.
        CardMaster.instance.AddNewCards(new int[] { GetDataFromServer.sixTreeSpecies[UnityEngine.Random.Range(0, GetDataFromServer.sixTreeSpecies.Length)] });

    }
    //给行星光
    public void Gift_Light()
    {
        if (!ObjectsMaster.mrf_gift) { return; };

        // Range(0, 10) > 5 holds for 6 to 9, so star light comes 40% of the time and sun light
        // 60%.
        if (UnityEngine.Random.Range(0, 10) > 5)
        {
            ObjectsMaster.instance.AddObject(Objects.StarLight);
        }

        else
        {
            ObjectsMaster.instance.AddObject(Objects.SunLight);

        }
        ObjectsMaster.mrf_gift = false;
    }

    
    void Say(string origin)
    {
        originSay = origin;
        // '|' becomes a line break and '$' splits pages: "a|b$c" gives the pages "a\nb" and "c".
        paragraphSay = originSay.Replace('|', '\n').Split('$');
        typewriter.GetPages(paragraphSay);
    }

    /// <summary>
    /// 增加对话
    /// </summary>
    public void Welcome()
    {
        //添加好感度
        mrfLike += 1;
        mrfLike= Mathf.Clamp(mrfLike, 0, 20);
        //保存好感度
        ES3Settings settings = new ES3Settings(ES3.EncryptionType.AES, "ES3_PASSWORD_PLACEHOLDER");
        ES3.Save("mrfLike", mrfLike, settings);
        // Range(1, 4) picks mrf-thanks1 to mrf-thanks3.
        int id = UnityEngine.Random.Range(1, 4);
        Say(GetDialog("mrf-thanks" + id));
        stateNow = State.finishJob;
    }
    /// <summary>
    /// 回应好
    /// </summary>
    public void WatchAds()
    {
        // Once five ads are counted for today, the request does nothing.
        if (todayAdsCount >= 5)
        {
            return;
        }
        // Each accepted ad counts 1 or 2, clamped to 5: from 4, adding 2 gives 6, stored as 5.
        todayAdsCount += UnityEngine.Random.Range(1, 3);
        todayAdsCount = Mathf.Clamp(todayAdsCount, 0, 5);
        //添加好感度
        likeAds += 1;
        mrfLike += 2;
        likeAds = Mathf.Clamp(likeAds, 0, 20);
        mrfLike = Mathf.Clamp(mrfLike, 0, 20);
        //保存好感度
        ES3Settings settings = new ES3Settings(ES3.EncryptionType.AES, "ES3_PASSWORD_PLACEHOLDER");
        ES3.Save("likeAds", likeAds, settings);
        ES3.Save("mrfLike", mrfLike, settings);
        ES3.Save("todayAdsCount", todayAdsCount, settings);
        stateNow = State.playerWatching;

        // Without a ready ad the player waits; otherwise the dialog box is faded through
        // SendMessage and the state stays playerWatching for the ad events.
        if (!adsLoaded)
        {
            Say(GetDialog("mrf-waitads"));

            stateNow = State.playerWaitAds;

        }
        else
        {
            typewriter.transform.parent.gameObject.SendMessage("FadeOff");
        }

        // The method invoked by name after 250 seconds ends the visit if the player is still
        // waiting.
        Invoke("Fix", 250f);
    }

    void Fix()
    {
        //250秒后仍然未加载
        if (stateNow == State.playerWaitAds)
        {
            Say(GetDialog("mrf-noads"));

            stateNow = State.finishJob;
        }
    }

    /// <summary>
    /// 消失
    /// </summary>
    public void GoAway()
    {
        mrfLike -=5;
        mrfLike = Mathf.Clamp(mrfLike, 0, 20);
        likeAds = 0;
        ES3Settings settings = new ES3Settings(ES3.EncryptionType.AES, "ES3_PASSWORD_PLACEHOLDER");
        ES3.Save("mrfLike", mrfLike, settings);
        ES3.Save("likeAds", likeAds, settings);
        Say(GetDialog("mrf-bye"));
        stateNow = State.bye;

        // The ";8" marks a walk-off, so CheckDate rolls against mrfLike before any later visit
        // today.
        mrfComeDate = DateTime.Now.ToShortDateString() + ";8";
        ES3.Save("mrfComeDate", mrfComeDate, settings);
    }

    /// <summary>
    /// 概率性赠送录像带，类似于先锋彩蛋，录像带功能
    /// </summary>
    /// <returns></returns>
    bool GiveVideo()
    {
        // Three checks in order: likeAds of at least 6, a 3-in-5 roll (0 to 2 out of 0 to 4), and
        // at most 11 tapes a day, since counts 0 to 10 pass.
        if (likeAds < 6)//好感度检测
        { return false; }
        if (UnityEngine.Random.Range(0, 5) > 2)
        { return false; }
        if (todayVideoCount > 10)//每日赠送限制
        { return false; }
        todayVideoCount++;
        ES3Settings settings = new ES3Settings(ES3.EncryptionType.AES, "ES3_PASSWORD_PLACEHOLDER");
        // Only the first tape ever gets its explanation line; the flag is saved at once.
        if (!firstViedo)
        {
            firstViedo = true;
            ES3.Save("firstViedo", firstViedo, settings);
            Say(GetDialog("mrf-video"));

        }

        ES3.Save("todayVideoCount", todayVideoCount, settings);

        ObjectsMaster.instance.AddObject(Objects.Video);

        return true;
    }

    string GetDialog(string id)
    {
        string dialog = GetStringByIdAndName(id, "say");
        // An empty result falls back to the mrf-default line.
        if (dialog == "")
        {
            return GetStringByIdAndName("mrf-default", "say");
        }
        return dialog;
    }
}
