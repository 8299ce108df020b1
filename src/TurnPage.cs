/*
 * Splits a long string into pages that fit this object's Text and shows one page at a time, moving
 * forward or back on the static Slide swipe events. Pagination measures real layout: it sets the
 * text, forces a canvas update and reads line start indices from cachedTextGenerator.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

//信件翻页
//自动分页
public class TurnPage : MonoBehaviour
{
    private int pagelines = 11;
    private Text text;
    private List<string> pageContents = new List<string>();
    private int currentPage;
    [HideInInspector]
    public string wholeText = "";
    private string lastText = "nothing";

    private float direction = -1;

    private void Awake()
    {
        text = GetComponent<Text>();
        // The static events keep a reference to this component, so OnDestroy must remove both
        // handlers.
        Slide.SlideToRight += Last;
        Slide.SlideToLeft += Next;
    }

    private void OnDestroy()
    {
        Slide.SlideToRight -= Last;
        Slide.SlideToLeft -= Next;
    }


    //有必要的情况下检查
    public void CheckPage()
    {
        // Repaginates only when the text changed. currentPage is kept across changes, held to the
        // last page of a shorter text.
        if (lastText != wholeText)
        {
            CurrentContent(wholeText);
        }
    }

    void Update()
    {
    }

    void CurrentContent(string allText)
    {

        // An empty string leaves the old pages and lastText unchanged, so the next CheckPage with
        // a non-empty text repaginates.
        if (allText == "")
        {
            return;
        }
        //复原当前text的内容到整体内容，这样即使切换界面中途切换多一页文本的CanvaUpdate可能缺少部分文本
        SeperateToPage(allText);
        // SeperateToPage always adds at least one page, so Count - 1 is never negative here.
        currentPage = Mathf.Clamp(currentPage, 0, pageContents.Count - 1);
        text.text = pageContents[currentPage];

        lastText = wholeText;

    }

    void SeperateToPage(string allText)
    {
        //额，不知道为什么这句话一开始有被报错过
        if (text == null)
        {
            text = GetComponent<Text>();
        }
        pageContents.Clear();
        text.text = allText;
        Canvas.ForceUpdateCanvases();
        //得到总页数
        pagelines = text.cachedTextGenerator.lineCount;
        //判断如果是总行数小于页数线的一页文本
        if (pagelines < 3)
        {
            Debug.Log("只有几行文字");
            pageContents.Add(allText);
            return;
        }
        //否则，取得末三行的文本
        text.text = allText.Substring(text.cachedTextGenerator.lines[pagelines - 1].startCharIdx);
        Canvas.ForceUpdateCanvases();
        // If the text from its last counted line onward lays out as a single line, the whole text
        // is treated as one page.
        if (text.cachedTextGenerator.lineCount == 1)
        {
            Debug.Log("只有一页文字");
            pageContents.Add(allText);
            return;
        }
        text.text = allText;       
        Canvas.ForceUpdateCanvases();

        int maxLoop = 0;
        do
        {
            // Caps the split at 51 loop passes.
            if (maxLoop > 50)
            {
                break;
            }
            maxLoop++;
            pageContents.Add(text.text.Substring(0, text.cachedTextGenerator.lines[pagelines - 1].startCharIdx));
            text.text = text.text.Substring(text.cachedTextGenerator.lines[pagelines - 1].startCharIdx);            
            Canvas.ForceUpdateCanvases();
        } while ((text.cachedTextGenerator.lineCount >= pagelines));

        // Whatever is left after the loop, now fewer than pagelines lines, becomes the final page.
        pageContents.Add(text.text);

    }



    void Next()
    {
        if (pageContents.Count == 0)
        {
            return;
        }
        if (currentPage < pageContents.Count - 1)
        {
            currentPage++;
            
        }
        else
        {
            return;
        }
        text.text = pageContents[currentPage];
    }

    void Last()
    {
        if (pageContents.Count == 0)
        {
            return;
        }

        if (currentPage > 0)
        {
            currentPage--;
        }
        else
        {
            return;
        }
        text.text = pageContents[currentPage];
    }
}
