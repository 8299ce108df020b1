/*
 * Switches between the plant book's index panel and its numbered pages, showing at most one page
 * at a time. The plant button returns to the index, Slide events step one page back or forward
 * within bounds, and ToPage, called from page buttons, jumps to a page and hides the index.
 * page_num tracks the current page and starts at 0.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 所有面板挂在TimelapsCanvas下的PlantBook上，进入PlantBook时，SendMessage通知每一个页面进行更新
/// </summary>
public class PlantBookPageControl : MonoBehaviour
{
    public static PlantBookPageControl instance;

    [Tooltip("小花标签")]
    public Button plant_button;

    public GameObject button_panel;
    public GameObject[] pages;

    int page_num;
    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else if (instance != this)
        {
            Debug.Log("删除多余脚本！");
            Destroy(this);
        }

        plant_button.onClick.AddListener(MainPage);

        // SlideToRight goes back a page and SlideToLeft goes forward.
        Slide.SlideToRight += PageLast;
        Slide.SlideToLeft += PageNext;
    }
    private void OnDestroy()
    {
        Slide.SlideToRight -= PageLast;
        Slide.SlideToLeft -= PageNext;
    }
    // Update is called once per frame
    void Update()
    {

    }

    void MainPage()
    {
        foreach (var pa in pages)
        {
            pa.SetActive(false);
        }
        button_panel.SetActive(true);
    }


    void PageNext()
    {
        // At the last page nothing changes; PageLast does the same at page 0.
        if (page_num == pages.Length - 1)
        {
            return;
        }
        foreach (var pa in pages)
        {
            pa.SetActive(false);
        }
        page_num = page_num + 1;
        pages[Mathf.Clamp(page_num, 0, pages.Length - 1)].SetActive(true);
    }
    void PageLast()
    {
        if (page_num == 0)
        {
            return;
        }
        foreach (var pa in pages)
        {
            pa.SetActive(false);
        }
        page_num = page_num - 1;
        pages[Mathf.Clamp(page_num, 0, pages.Length - 1)].SetActive(true);
    }

    public void ToPage(int page)
    {
        page_num = page;
        button_panel.SetActive(false);
        foreach (var pa in pages)
        {
            pa.SetActive(false);
        }
        // The shown index is clamped into range; e.g. ToPage(7) with five pages shows pages[4].
        pages[Mathf.Clamp(page, 0, pages.Length - 1)].SetActive(true);
    }
}
