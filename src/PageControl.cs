/*
 * Shows one page at a time from pages, moved by the next and last buttons or by the Slide swipe
 * events it subscribes to while enabled. Next and Last shift index by one and clamp it to the
 * array bounds. AllClose then hides every page and shows or hides each arrow depending on whether
 * index sits at an end, after which the current page is activated.
 */
using UnityEngine;
using UnityEngine.UI;

public class PageControl : MonoBehaviour
{
    public GameObject[] pages ;
    public Button lastButton, nextButton;
    int index = 0;
    private void Start()
    {
        lastButton.onClick.AddListener(Last);
        nextButton.onClick.AddListener(Next);
        if (pages != null)
        {
            // Start sets index one below the middle and calls Next, so the middle page shows
            // first: with 5 pages index becomes 1 and Next shows page 2; with a single page it
            // goes from -1 to 0.
            index = pages.Length / 2 - 1;
        }
        Next();
    }
    private void OnEnable()
    {
        Slide.SlideToRight += Last;
        // Each subscription is removed in OnDisable, so an inactive pager does not react to
        // swipes.
        Slide.SlideToLeft += Next;
    }
    private void OnDisable()
    {
        Slide.SlideToRight -= Last;
        Slide.SlideToLeft -= Next;
    }

    void Next()
    {
        
        if(pages == null)
        {
            return;
        }

        index++;

        if (index >= pages.Length)
        {
            index = pages.Length - 1;
        }

        AllClose();
        pages[index].SetActive(true);

    }
    void Last()
    {
        if (pages == null)
        {
            return;
        }

        index--;

        if (index < 0)
        {
            index = 0;
        }

        AllClose();
        pages[index].SetActive(true);
    }

    /// <summary>
    /// Must run after index is updated, because arrow visibility depends on the new index.
    /// </summary>
    void AllClose()
    {
        if(index == pages.Length - 1)
        {
            nextButton.gameObject.SetActive(false);
        }
        else
        {
            nextButton.gameObject.SetActive(true);
        }
        if(index == 0)
        {
            lastButton.gameObject.SetActive(false);
        }
        else
        {
            lastButton.gameObject.SetActive(true);
        }
        foreach(var g in pages)
        {
            g.SetActive(false);
        }
    }
}
