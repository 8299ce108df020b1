/*
 * Shows a paged announcement box once for each new text, reading fixed messages from the "dialog"
 * table. Start loads the last shown text from ES3, hides the box and schedules Check one second
 * later. Check shows the "post-first" message if no text was saved, and otherwise shows
 * GetDataFromServer.todayAnnounce when it differs from the saved text. Say saves the text as used
 * and splits it into pages. Each page resizes the box to fit its length and enables the next
 * button after one second, and FadeOff is sent after the last page.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 信件类
/// 需求：游戏开头的话，有登录成功退出后机烦的话，跟昨天不一样的信件
/// </summary>
public class ShowAnnounce : ReadCsv
{
    private Text text;
    public Button button;


    private string[] page;
    private int pageIndex = -1;

    public float rowCharactorMax = 15; //一行显示多少个字符
    public float rowHeight = 80;    //一行多高
    public float minHeight = 10;    //最小多高
    public float minWidth = 90;     //最小多宽
    public float characterWidth = 20;    //字符平均宽度
    public float rowlength = 800;    //一行最长宽度

    //用过的信件
    private string usedAnnouce = "";
    private RectTransform rectTransform;

    public static ShowAnnounce instance;

    protected override void Awake()
    {
        fileName = "dialog";
        base.Awake();
        if (instance == null) instance = this;
    }

    void Start()
    {
        rectTransform = GetComponent<RectTransform>();
        text = GetComponentInChildren<Text>();
        button.onClick.AddListener(NextPage);

        ES3Settings settings = new ES3Settings(ES3.EncryptionType.AES, "ES3_PASSWORD_PLACEHOLDER");
        if (ES3.KeyExists("usedAnnouce", settings))
        {
            usedAnnouce = ES3.Load<string>("usedAnnouce", settings);
        }
        Invoke(nameof(Check), 1);
        gameObject.SetActive(false);
    }

    private void Check()
    {
        // An empty saved text means nothing has been shown yet, so the first-run message takes
        // priority over the server announcement.
        if (usedAnnouce == "")
        {
            Say(GetStringByIdAndName("post-first", "say"));
            return;
        }

        string announceToday = GetDataFromServer.todayAnnounce;
        // The server text is ignored when EntreScene.WrongTime() is true or when it is empty.
        if (EntreScene.WrongTime()) return;
        if (announceToday == "") return;

        if (announceToday != usedAnnouce)
        {
            Say(announceToday);
        }
    }

    public void NeedUpDate()
    {
        Say(GetStringByIdAndName("post-version", "say"));
    }

    private void Say(string origin)
    {
        gameObject.SetActive(true);
        // The text is saved as used as soon as it appears, so Check will not show it again on a
        // later launch even if it was not read to the end.
        usedAnnouce = origin;

        ES3Settings settings = new ES3Settings(ES3.EncryptionType.AES, "ES3_PASSWORD_PLACEHOLDER");
        ES3.Save<string>("usedAnnouce", usedAnnouce, settings);

        GetPages(origin.Replace('|', '\n').Split('$'));
    }

    private void GetPages(string[] p)
    {
        page = p;

        pageIndex = 0;
        ChangeWords(page[pageIndex]);
    }

    private void ChangeWords(string word)
    {
        if (text == null)
        {
            text = GetComponentInChildren<Text>();
        }

        text.text = word;

        ResizeBox(word);
        Invoke(nameof(AllowFinishRead), 1);
    }

    private void NextPage()
    {
        // The button hides on each click and returns one second after the next page appears, which
        // limits how fast pages can be turned.
        button.gameObject.SetActive(false);

        if (page == null)
        {
            return;
        }

        pageIndex++;

        if (pageIndex < page.Length)
        {
            ChangeWords(page[pageIndex]);
        }
        else
        {
            // Without DontRequireReceiver, Unity logs an error if no component on this object has
            // FadeOff.
            SendMessage("FadeOff");
            page = null;
        }
    }

    private void AllowFinishRead()
    {
        button.gameObject.SetActive(true);
    }

    public void Content(string say)
    {
        // Width grows by 30 per counted unit from a base of 150; e.g. "ab" gives 210 × 135.
        rectTransform.sizeDelta = new Vector2(150 + StringLength(say) * 30, 135);
    }

    //取得字符串中字母数量
    private int StringLength(string sentence)
    {
        //string>>byte[]>>string
        if (sentence.Length == 0) return 0;
        // ASCIIEncoding turns each non-ASCII character into '?' (byte 63), so those characters,
        // and a literal '?', count as two units; e.g. "ab你" counts 4.
        System.Text.ASCIIEncoding asciiEncoding = new System.Text.ASCIIEncoding();
        int length = 0;
        byte[] b = asciiEncoding.GetBytes(sentence);
        foreach (byte i in b)
        {
            if (i == 63) length += 2;
            else length++;
        }
        return length;
    }

    //根据字母数量设置大小
    private void ResizeBox(string content)
    {

        int characterLength = StringLength(content);

        float rowOrg = 80;
        // Height uses the first row count i with length < rowCharactorMax × i + 1, giving
        // rowHeight × i + minHeight; e.g. 20 units at 15 per row gives i = 2 and height 170, and
        // empty text gives 10. Past 40 rows the height stays 80.
        for (int i = 0; i < 40; i++)
        {
            if (characterLength < rowCharactorMax * i + 1)
            {
                rowOrg = rowHeight * i + minHeight;
                break;
            }
        }

        // Width is minWidth plus characterWidth per unit, clamped between minWidth and rowlength;
        // e.g. 20 units gives 90 + 400 = 490.
        rectTransform.sizeDelta = new Vector2(
            Mathf.Clamp(minWidth + characterLength * characterWidth, minWidth, rowlength),
            rowOrg);
    }
}
