/*
 * Holds the single pending letter and the local inbox CSV of delivered chapters. Awake points the
 * base reader at the inbox under persistentDataPath, creating it with an "id,date,text" header if
 * it is absent. DemandLetter calls SaveOneLettre, which keeps the text in memory, sets the shared
 * state to newLettre and shows the letter button. Clicking the button runs ShowNewLetter: the
 * chapter is appended to the CSV unless its id is already there, the text is split into pages for
 * the typewriter, NewLetter is raised and the state becomes reading. LettreWriter later sets the
 * state to haveRead.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 信件类
/// 需求：主线剧情
/// </summary>
public class NewLettre : ReadCsvInFile
{
    /// <summary>
    /// Static so DemandLetter and LettreWriter read and set it without an instance; it starts as
    /// none.
    /// </summary>
    public static State lettreState;

    public static NewLettre instance;

    //未读信件的原文
    private string originText = "";


    //日期来源
    private string myid = "0";

    public delegate void Dele();
    public static event Dele NewLetter;

    public enum State
    {
        none,
        newLettre,
        haveRead,
        reading
    }

    public LettreWriter typewriter;

    protected override void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }

        // The file is created before base.Awake runs, so the base class is given an existing path.
        fullPath = Application.persistentDataPath + EntreScene.letterPath;
        CreatCsv();
        base.Awake();
    }

    public Button letterButton;

    // Start is called before the first frame update
    void Start()
    {
        letterButton.onClick.AddListener(Show);
    }

    // Update is called once per frame
    void Update()
    {
    }

    private void Show()
    {
        // Nothing happens until SaveOneLettre has stored text, and only in the newLettre state, so
        // a click while reading does nothing.
        if (originText == "")
        {
            return;
        }
        if (lettreState == State.newLettre)
            ShowNewLetter(myid, originText);
    }

    /// <summary>
    /// 下载信件后，先存一下再暂停
    /// </summary>
    /// <param name="id">信件id</param>
    /// <param name="originalLetter">没分页的信件</param>
    public void SaveOneLettre(string id, string originalLetter)
    {
        lettreState = State.newLettre;
        originText = originalLetter;
        myid = id;
        letterButton.gameObject.SetActive(true);
    }

    /// <summary>
    /// 收到新信件的时候调用的,显示信
    /// </summary>
    /// <param name="id">信件id</param>
    /// <param name="originalLetter">文本信息</param>
    private void ShowNewLetter(string id, string originalLetter)
    {
        print(id);
        // If the id is already stored, the letter is not shown and the state stays newLettre.
        if (!SaveNewChapter(id, originalLetter))
        {
            return;
        }
        SplitToPage(originalLetter);
        print(typewriter);
        typewriter.GetPages(pageText);

        if (NewLetter != null)
        {
            NewLetter.Invoke();
        }
        lettreState = State.reading;
    }

    private string[] pageText;
    private void SplitToPage(string text)
    {
        // '|' becomes a line break and '$' separates pages; e.g. "a|b$c" gives the pages "a\nb"
        // and "c".
        pageText = text.Replace('|', '\n').Split('$');
    }

    /// <summary>
    /// 保存新信件章节到本地
    /// </summary>
    /// <param name="id">id号</param>
    /// <param name="text">文本</param>
    /// <returns></returns>
    private bool SaveNewChapter(string id, string text)
    {
        if (HaveChapter(id))
        {
            return false;
        }

        SaveCSV(id, text);//存一下ID和文本
        Invoke(nameof(ReRead), 1);
        return true;
    }

    public bool HaveChapter(string id)
    {
        // A chapter counts as present when looking up its id in the "id" column returns non-empty
        // text; DemandLetter uses this to skip stored chapters.
        if (GetStringByIdAndName(id, "id") != "")
        {
            Debug.Log(id + "章节已存在");
            return true;
        }
        return false;
    }

    /// <summary>
    /// 申请新信件的时候调用。
    /// </summary>
    /// <param name="id">日历中的ID</param>
    /// <param name="text">处理过的跟CSV格式相符的文本</param>
    public static void SaveCSV(string id, string text)
    {
        // Appends one row and writes the header first only when the file had to be created here.
        bool creatMod = false;

        string fullPath = Application.persistentDataPath + EntreScene.letterPath;
        FileInfo file = new FileInfo(fullPath);
        //构建file的目录组装
        if (!file.Directory.Exists)
            file.Directory.Create();

        //确保有这个文件
        FileStream fileStream;
        if (!file.Exists)
        {
            creatMod = true;
            fileStream = new FileStream(fullPath, FileMode.Create, FileAccess.Write);
        }
        else
        {
            fileStream = file.OpenWrite();
        }
        // OpenWrite starts at position 0, so moving to the end makes the write an append instead
        // of overwriting the first rows.
        fileStream.Position = fileStream.Length;

        StreamWriter sw = new StreamWriter(fileStream, System.Text.Encoding.UTF8);

        //检查text中有没有逗号什么的
        string StringAfterReplaceCharacter = text;
        // CSV quoting: inner quotes are doubled, then the field is wrapped in quotes if it
        // contains a comma, quote, CR or LF; e.g. say "hi" becomes "say ""hi""" in the file.
        StringAfterReplaceCharacter = StringAfterReplaceCharacter.Replace("\"", "\"\"");
        if (StringAfterReplaceCharacter.Contains(','.ToString()) ||
            StringAfterReplaceCharacter.Contains('"'.ToString()) ||
            StringAfterReplaceCharacter.Contains('\r'.ToString()) ||
            StringAfterReplaceCharacter.Contains('\n'.ToString()))
            StringAfterReplaceCharacter = string.Format("\"{0}\"", StringAfterReplaceCharacter);

        DateTime now = DateTime.Now;
        if (creatMod == true)
        {
            //新文件没有表头，要在前面加上去
            sw.WriteLine("id,date,text");
        }
        // The date is the local short date string, so its format follows the device culture.
        sw.WriteLine(id + "," + now.ToShortDateString() + "," + StringAfterReplaceCharacter);

        sw.Close();
        fileStream.Close();
        Debug.Log("CSV信件保存成功！");
    }

    /// <summary>
    /// 没[inbox.csv]就创建一个
    /// </summary>
    void CreatCsv()
    {
        string fullPath = Application.persistentDataPath + EntreScene.letterPath;
        FileInfo file = new FileInfo(fullPath);
        //构建file的目录组装
        if (!file.Directory.Exists)
            file.Directory.Create();

        //确保有这个文件
        if (file.Exists)
        {
            return;
        }
        // Runs only when the file is missing, so an existing inbox is never overwritten.
        FileStream fileStream = new FileStream(fullPath, FileMode.Create, FileAccess.Write);
        StreamWriter sw = new StreamWriter(fileStream, System.Text.Encoding.UTF8);
        sw.WriteLine("id,date,text");
        sw.Close();
        fileStream.Close();
        Debug.Log("创建CSV信件！");
    }
}
