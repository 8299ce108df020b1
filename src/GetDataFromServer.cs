/*
 * Fetches cards, the clock, announcements, ads, weather and story letters from an HTTP server,
 * storing each result in a static field that other scripts read. GetRequest and HttpPost do the
 * transfer and report through a wait/done/error callback plus a JSON callback. Each fetch
 * coroutine starts one of them and polls the resulting State once per frame for up to
 * normalWaitFrame frames, then parses the reply with a JSON mapper. A per-kind bool flag makes a
 * second call exit while one is running, and messCoro caps GetMessage at five concurrent runs. Any
 * transport error also clears EntreScene.realTime.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;
using System.Text;

public class GetDataFromServer : MonoBehaviour
{
    /// <summary>
    /// The first instance wins. Later copies leave instance unchanged but are not destroyed.
    /// </summary>
    public static GetDataFromServer instance = null;

    public int mrf_test_id = 99;
    public int annouce_test_id = 99;
    [Tooltip("服务器地址")]
    public string serverUrl = "http://203.0.113.10:8080";
    [Tooltip("请在服务器列表输入id从1~max的内容，没有内容会报错！")]
    int mrf_ads_index_max = 21;

    private enum Dialog
    {
        today,
        random,
        defaulte
    }

    private enum State
    {
        wait,
        done,
        error
    }
    /// <summary>
    /// Counted in frames, not seconds: 1000 frames is about 16.7 s at 60 fps.
    /// </summary>
    public static int normalWaitFrame = 1000;

    bool test;
    /// <summary>
    /// "n" means not yet fetched, and GetClock stores "x" when the request failed.
    /// </summary>
    public static Clock realClock = new Clock("n", "n");
    /// <summary>
    /// -1 marks a card request that is pending or timed out, and -7 marks a server error.
    /// </summary>
    public static int[] treeSpecies = new int[] { -1 };
    public static int[] sixTreeSpecies = null;
    public static string todayAnnounce = "";
    public static string todayMRFsay = "";
    public static string newLetter = "";
    public static int weatherNum = -6;

    private bool getcardCoro;
    private bool sixCoro;
    private bool clockCoro;
    private bool adsCoro;
    private bool annCoro;
    public bool weaCoro;
    /// <summary>
    /// A counter rather than a flag: the number of GetMessage coroutines currently running.
    /// </summary>
    private int messCoro;
    private bool letterCoro;

    void Awake ()
    {
        if (instance == null)
        {
            instance = this;
        }

        if (test)
        {
            Debug.Log("【Server测试！！！】");
        }
    }

    void Start ()
    {
    }

    /// <summary>
    /// Reports wait at once. When the GET finishes it reports either error, or done followed by the
    /// body. Callers pass lambdas that write into their own local variables, which is how their
    /// polling loops see the result.
    /// </summary>
    IEnumerator GetRequest(string uri, System.Action<State> dataState, System.Action<string> jsonData)
    {
        dataState(State.wait);

        using (UnityWebRequest webRequest = UnityWebRequest.Get(uri))
        {
            // Request and wait for the desired page.
            yield return webRequest.SendWebRequest();

            // The last path segment is used only to label log lines. For the endpoints ending in a
            // slash it is empty; for message URLs it is the id.
            string[] pages = uri.Split('/');
            int page = pages.Length - 1;

            if (webRequest.isNetworkError || webRequest.isHttpError)
            {
                dataState(State.error);
                // Any network or HTTP failure turns real-time mode off in EntreScene.
                EntreScene.realTime = false;
                Debug.Log(pages[page] + ": Error: " + webRequest.error);
            }
            else
            {
                string json = webRequest.downloadHandler.text;
                Debug.Log(pages[page] + ":\n从网络收到: " + json);

                // An empty body, or one starting with a quote (a JSON string and not an object),
                // is treated as a server error.
                if (json == "" || json[0] == '"')
                {
                    dataState(State.error);
                }
                else
                {
                    // done and the body are delivered in the same step, so a caller polling on the
                    // next frame already has the JSON stored.
                    dataState(State.done);
                    jsonData(json);
                }
            }
        }
    }

    /// <summary>
    /// Same contract as GetRequest, but it sends bePostJson as a UTF-8 body with a JSON content
    /// type. The request is disposed explicitly after the reply.
    /// </summary>
    IEnumerator HttpPost(string uri, string bePostJson, System.Action<State> dataState, System.Action<string> jsonData)
    {
        byte[] postBytes = Encoding.UTF8.GetBytes(bePostJson);

        UnityWebRequest unityWeb = new UnityWebRequest(uri, "POST");
        unityWeb.uploadHandler = new UploadHandlerRaw(postBytes);
        unityWeb.SetRequestHeader("Content-Type", "application/json;charset=utf-8");
        unityWeb.downloadHandler = new DownloadHandlerBuffer();
        dataState(State.wait);

        yield return unityWeb.SendWebRequest();

        if (!unityWeb.isNetworkError && !unityWeb.isHttpError)
        {
            string json = unityWeb.downloadHandler.text;
            if (json == "" || json[0] == '"')
            {
                dataState(State.error);
            }
            else
            {
                dataState(State.done);
                jsonData(json);
            }
            Debug.Log("从网络收到: " + json);
        }
        else
        {
            dataState(State.error);
            EntreScene.realTime = false;
            Debug.Log("Http 请求失败");
            Debug.Log(unityWeb.error);
        }
        unityWeb.Dispose();
    }

    public void GetCard (System.DateTime date, params int[] hours)
    {
        #region CardTime
        // Serializes a CardTime for the day after date with the given hours. The id array that
        // comes back replaces treeSpecies.
        CardTime cardTime = new CardTime(date, hours);
        Debug.Log(cardTime.Time[0].Day);

        string bePostJson = LitJson.JsonMapper.ToJson(cardTime);
        #endregion

        StartCoroutine(GetCards(bePostJson, (int[] index) =>
        {
            treeSpecies = index;
        }));
    }

    IEnumerator GetCards(string bePostJson, System.Action<int[]> index)
    {
        // A call made while a card request is running ends at once without invoking index.
        if (!getcardCoro)
        {
            string jsonString = "";
            getcardCoro = true;
            Debug.Log("开始获取卡牌");

            int[] ids = { -1 };
            // Resets treeSpecies to -1 right away, so readers see the pending marker for the whole
            // request.
            treeSpecies = ids;

            State dataState = State.wait;

            string uri = serverUrl + "/v1/cards/";

            StartCoroutine(HttpPost(uri, bePostJson,
                (State state) => 
                {
                    dataState = state;
                },
                (string json) => 
                {
                    jsonString = json;
                }));

            // HttpPost has already reported wait by now; the yield lets the request begin before
            // polling.
            yield return null;

            int times = 0;
            while (dataState == State.wait)
            {
                ++times;

                // On timeout the state stays wait, and ids keeps -1.
                if (times > normalWaitFrame)
                {
                    break;
                }
                yield return null;
            }

            Debug.Log("本次连接服务器用时：" + times);

            if (dataState == State.done)
            {
                // Example: a reply {"IDs":[3,5]} makes ids [3,5].
                ids = TreeIndex.CreateFromJSON(jsonString).IDs;
            }

            if (dataState == State.error)
            {
                // -7 distinguishes a failed request from the -1 left by a timeout.
                ids = new int[] { -7 };
            }

            index(ids);

            getcardCoro = false;
        }
    }

    public void GetSixCard ()
    {
        StartCoroutine(SixCard());
    }

    IEnumerator SixCard ()
    {
        // Retries a GET on the cards endpoint up to 10 times, one second apart, until
        // sixTreeSpecies is set. While sixTreeSpecies is non-null, further calls fetch nothing.
        if (!sixCoro)
        {
            sixCoro = true;

            string json_ = "";
            string uri = serverUrl + "/v1/cards/";

            int times = 0;
            while (sixTreeSpecies == null)
            {
                ++times;

                if (times > 10)
                {
                    break;
                }

                State dataState = State.wait;

                StartCoroutine(GetRequest(uri, (State state) => dataState = state, (string json) => json_ = json));

                yield return null;

                int wait = 0;

                while (dataState == State.wait)
                {
                    ++wait;

                    if (wait > normalWaitFrame) //长时间等待会卡顿的
                    {
                        break;
                    }

                    yield return null;
                }

                // A timeout leaves the state at wait and simply uses up one of the ten tries.
                if (dataState == State.done)
                {
                    sixTreeSpecies = TreeIndex.CreateFromJSON(json_).IDs;
                }
                else if (dataState == State.error)
                {
                    // Ends at the first error; a later call may try again.
                    sixCoro = false;
                    yield break;
                }

                yield return new WaitForSeconds(1);
            }

            sixCoro = false;
        }
    }

    public void ClockData()
    {
        StartCoroutine(GetClock((Clock my_clockData) =>
        {
            realClock = my_clockData;
        }));
    }

    IEnumerator GetClock(System.Action<Clock> clockData)
    {
        // realClock is reset to n/n before the request. Readers see "not fetched" until the
        // callback assigns the server value or the x/x failure marker, and a timeout leaves n/n.
        if (!clockCoro)
        {
            Debug.Log("开始矫正时间");

            string json_ = "1";
            realClock = new Clock("n", "n");
            clockCoro = true;

            State dataState = State.wait;

            string uri = serverUrl + "/v1/clock/";

            StartCoroutine(GetRequest(uri, (State state) => dataState = state , (string json) => json_ = json));

            yield return null;

            int times = 0;
            while (dataState == State.wait)
            {
                ++times;
                if (times > normalWaitFrame)
                {
                    break;
                }
                yield return null;
            }

            Debug.Log("本次连接服务器用时：" + times);

            if (dataState == State.done)
            {
                clockData(Clock.CreateFromJSON(json_));
            }
            else if (dataState == State.error)
            {
                clockData(new Clock("x", "x"));
            }

            // The flag stays set one more second, so calls made within that second are ignored.
            yield return new WaitForSeconds(1);

            clockCoro = false;
        }
    }

    public void GetTodayMessage()
    {
        // The announcement and ad fetches start only while their text is still empty. A weather
        // fetch always starts, using today's date string plus "00" as its id.
        if (test)
        {
            StartCoroutine(GetAnnounce(annouce_test_id.ToString()));
        }
        else if (todayAnnounce == "")
        {
            StartCoroutine(GetAnnounce(":"));
        }

        if (todayMRFsay == "")
        {
            StartCoroutine(GetAds());
        }

        StartCoroutine(GetWeather(DateToString()+"00"));
    }

    string DateToString ()
    {
        // No zero padding: month 3, day 7 give the year followed by "37", unlike the padded
        // CardTime format.
        return System.DateTime.Now.Year.ToString() + System.DateTime.Now.Month.ToString()
                           + System.DateTime.Now.Day.ToString();
    }

    IEnumerator GetAds()
    {
        // Up to five tries, half a second apart. The first asks for today's date id. After a
        // failure it uses a random id from 1 to mrf_ads_index_max, and after further failures it
        // uses ":", so the ids run date, random, ":", ":", ":".
        if (!adsCoro)
        {
            adsCoro = true;
            Dialog dia = Dialog.today;

            string id = ":";

            int tries = 0;
            while (todayMRFsay == "")
            {
                ++tries;
                if (tries > 5)
                {
                    break;
                }

                if (test)
                {
                    id = mrf_test_id.ToString();
                }
                else
                {
                    switch (dia)
                    {
                        case Dialog.today:

                            id = DateToString();
                            break;

                        case Dialog.random:

                            int n = Random.Range(1, mrf_ads_index_max + 1);
                            id = n.ToString();
                            break;

                        default:

                            id = ":";
                            break;
                    }


                }

                Debug.Log("今日慕容富："+id);

                todayMRFsay = "";

                int times = 0;
                string js = "";
                StartCoroutine(GetMessage(serverUrl + "/v1/messages/ads/", id,
                    (string messageJs) =>
                    {
                        js = messageJs;
                    }));

                // js stays "" until GetMessage calls back, so this wait ends on the first callback
                // or after normalWaitFrame frames.
                while (js == "")
                {
                    ++times;
                    if (times > normalWaitFrame) //长时间等待会卡顿的
                    {
                        break;
                    }
                    yield return null;
                }
                // "error" is GetMessage's failure marker. Folding it into "" sends failures and
                // timeouts down the same retry path.
                if (js == "error")
                {
                    js = "";
                }

                if (js != "")
                {
                    todayMRFsay = AdsContent.CreateFromJSON(js).Ads;
                }
                else
                {
                    switch (dia)
                    {
                        case Dialog.today:
                            dia = Dialog.random;
                            break;
                        default:
                            dia = Dialog.defaulte;
                            break;
                    }
                }

                yield return new WaitForSeconds(.5f);
            }

            adsCoro = false;
        }
    }

    IEnumerator GetAnnounce(string id)
    {
        if (!annCoro)
        {
            annCoro = true;

            // Only one try: todayAnnounce is cleared first and stays empty after an error or a
            // timeout.
            todayAnnounce = "";

            int times = 0;
            string js = "";
            StartCoroutine(GetMessage(serverUrl + "/v1/messages/announce/", id,
                (string messageJs) =>
                {
                    js = messageJs;
                }));

            while (js == "")
            {
                ++times;
                if (times > normalWaitFrame) //长时间等待会卡顿的
                {
                    break;
                }
                yield return null;
            }
            if (js == "error")
            {
                js = "";
            }

            if (js != "")
            {
                todayAnnounce = TodayAnnounce.CreateFromJSON(js).Announce;
            }

            annCoro = false;
        }
    }

    IEnumerator GetWeather (string id)
    {
        if (!weaCoro)
        {
            weaCoro = true;

            int times = 0;
            string js = "";
            // The weather value is read from the announce endpoint by id, and its Announce text is
            // treated as a number.
            StartCoroutine(GetMessage(serverUrl + "/v1/messages/announce/", id,
                (string messageJs) =>
                {
                    js = messageJs;
                }));

            while (js == "")
            {
                ++times;
                if (times > normalWaitFrame) //长时间等待会卡顿的
                {
                    break;
                }
                yield return null;
            }
            if (js == "error")
            {
                js = "";
            }

            if (js != "")
            {
                // int.TryParse writes 0 to weatherNum when the text is not an integer, replacing
                // -6.
                int.TryParse(TodayAnnounce.CreateFromJSON(js).Announce, out weatherNum);
            }

            weaCoro = false;
        }
    }

    IEnumerator GetMessage(string uri, string id, System.Action<string> messageJs)
    {
        // GETs uri+id, retrying one second apart up to five times while json_ is still "1", then
        // reports the body or "error". When five are already running it returns without any
        // callback, so callers fall back to their own frame timeout.
        if (messCoro < 5)
        {
            ++messCoro;

            string json_ = "1";

            int times = 0;
            // "1" marks nothing received yet. Any reply overwrites it and ends the loop, so
            // retries happen only after timeouts.
            while (json_ == "1")
            {
                ++times;

                if (times > 5)
                {
                    break;
                }

                State dataState = State.wait;

                string url = uri + id;

                StartCoroutine(GetRequest(url, (State state)=>dataState = state, (string json)=>json_=json));

                yield return null;

                int wait = 0;
                while (dataState == State.wait)
                {
                    ++wait;
                    if (wait > normalWaitFrame)
                    {
                        break;
                    }
                    yield return null;
                }

                if (dataState == State.done)
                {
                    messageJs(json_);
                }
                else if (dataState == State.error)
                {
                    messageJs("error");
                    // The counter is also released on this early exit; without that, the cap would
                    // stay filled.
                    --messCoro;
                    yield break;
                }

                yield return new WaitForSeconds(1);
            }

            --messCoro;
        }
    }

    public void GetNewLetter (string id)
    {
        StartCoroutine(GetLetter(id));
    }

    IEnumerator GetLetter (string id)
    {
        if (!letterCoro)
        {
            // Fetches a story item by id from the plot endpoint into newLetter. Clearing
            // todayAnnounce as well makes the next GetTodayMessage fetch the announcement again.
            letterCoro = true;

            newLetter = "";
            todayAnnounce = "";

            int times = 0;
            string js = "";
            StartCoroutine(GetMessage(serverUrl + "/v1/messages/plot/", id,
                (string messageJs) =>
                {
                    js = messageJs;
                }));

            while (js == "")
            {
                ++times;
                if (times > normalWaitFrame) //长时间等待会卡顿的
                {
                    break;
                }
                yield return null;
            }
            if (js == "error")
            {
                js = "";
            }

            if (js != "")
            {
                newLetter = Letter.CreateFromJSON(js).Plot;
            }

            letterCoro = false;
        }
    }
}
