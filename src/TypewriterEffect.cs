/*
 * Reveals an array of text pages one character at a time on a Text component and turns pages on
 * mouse clicks. Start records the base speed, clamps pageIndexBegin to -1 or 0 and hides the
 * parent. GetPages loads the pages and, when pageIndexBegin is 0, starts the first page at once.
 * Each Update drives OnStartWriter: a click while typing speeds up to 0.02 s per character, and a
 * click after a page finishes moves to the next one. After the last page finishes, the next click
 * calls End, which subclasses extend.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 打字机效果脚本，用数封装起来
/// </summary>
public class TypewriterEffect : MonoBehaviour
{
    [Range(0.02f,0.1f)]
    public float secondPerChars = 0.1f;
    private int pageIndex = -1;
    public int pageIndexBegin = -1;
    //waitFinishClick=true>>进入最后的文本并全部显示后，下一次点击就会调用End()

    public string defaultText = "";

    public bool clearWhenFinish = true;
    public GameObject finishSign;
    public AudioClip nextPage;

    private float originSpeed;
    private string words;
    private string[] page;
    private bool isActive = false;
    private float timer = 0.0f;
    private Text myText;
    private int currentPos = 0;
    private bool waitFinishClick = false;
    // Start is called before the first frame update
    protected virtual void Start()
    {
        originSpeed = secondPerChars;
        myText = GetComponent<Text>();
        myText.text = defaultText;
        // With -1, the first click shows page 0 because pageIndex is incremented before use; with
        // 0, GetPages shows page 0 at once.
        pageIndexBegin= Mathf.Clamp(pageIndexBegin, -1, 0);
        pageIndex = pageIndexBegin;
        finishSign.SetActive(false);
        transform.parent.gameObject.SetActive(false);
    }

    /// <summary>
    /// 禁用后激活
    /// </summary>
    protected void WakeUp()
    {
        transform.parent.gameObject.SetActive(true);
    }

    public virtual void GetPages(string[] p)
    {
        waitFinishClick = false;
        page = p;
        pageIndex = pageIndexBegin;
        if(pageIndex==0) ChangeWords(page[pageIndex]);
    }

    private void ChangeWords(string word)
    {
        words = word;
        currentPos = 0;
        SoundMaster.instance.PlayAudio(1, nextPage);
        Initialize();
    }

    private void Initialize()
    {
        if (page == null) return;

        finishSign.SetActive(false);
        timer = 0;
        isActive = true;
        // Each new page starts at the normal speed, with a floor of 0.02 s per character.
        secondPerChars = Mathf.Max(0.02f, originSpeed);
        myText.text = "";
    }

    // Update is called once per frame
    protected virtual void Update()
    {
        OnStartWriter();
        // The return keeps this click from also turning the page.
        if (isActive && Input.GetMouseButtonDown(0))
        {
            secondPerChars = 0.02f;
            return;
        }
        if (page != null && !isActive && pageIndex < page.Length && Input.GetMouseButtonDown(0))
        {
            if (waitFinishClick == true)
            {
                End();
                return;
            }
            pageIndex++;
            if (pageIndex == page.Length)
            {
                return;
            }
            ChangeWords(page[pageIndex]);
        }
    }

    private void OnStartWriter()
    {
        if (isActive)
        {
            if (words=="")
            {
                Debug.Log("打字机无内容");
                // An empty page counts as typed, so the next click turns it.
                OnFinish();
                if (pageIndex == page.Length - 1)
                    waitFinishClick = true;
                return;
            }
            timer += Time.deltaTime;

            //如果信带富文本标签，就别逐字打了，直接调用Finish
            if (words.Contains("<") && words.Contains(">"))
            {
                myText.text = words;
                OnFinish();
                if (pageIndex == page.Length - 1)
                    waitFinishClick = true;
                return;
            }

            // At most one character per frame and one per secondPerChars; e.g. a 20-character page
            // takes about 2 s at 0.1 s, or 0.4 s after a click switches to 0.02.
            if (timer >= secondPerChars)
            {
                timer = 0f;
                currentPos++;
                myText.text = words.Substring(0, currentPos);
                if (currentPos >= words.Length)
                {
                    // Finishing the last page sets waitFinishClick, so the next click ends the
                    // text instead of advancing.
                    OnFinish();
                    if (pageIndex == page.Length - 1)
                        waitFinishClick = true;
                }
            }
        }
    }

    protected virtual void OnFinish()
    {
        finishSign.SetActive(true);
        secondPerChars = originSpeed;//打完了之后恢复原速度
        isActive = false;
        timer = 0f;
        currentPos = 0;
    }

    /// <summary>
    /// With clearWhenFinish, the pages and text are reset and FadeOff goes to the parent. Otherwise
    /// only the finish sign hides and pageIndex keeps its value, so further clicks do nothing until
    /// GetPages is called again.
    /// </summary>
    protected virtual void End()
    {
        waitFinishClick = false;
        finishSign.SetActive(false);
        if (clearWhenFinish)
        {
            page = null;
            myText.text = "";
            pageIndex = pageIndexBegin;
            words = "";
            transform.parent.SendMessage("FadeOff",SendMessageOptions.DontRequireReceiver);
        }
    }
}
