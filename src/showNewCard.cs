/*
 * Reveals a batch of newly obtained cards, one per click. CardMaster.HaveNewCards calls On, which
 * resets and shows the panel, and each button press advances through CardMaster.newCards. After
 * the last card, the batch list is replaced with an empty one and the panel slides off to the left
 * before hiding.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ShowNewCard : MonoBehaviour
{
    public GameObject newCardPanel;
    public GameObject beChoosedCard;
    public GameObject star;
    public AudioClip newCardsAudio;
    public AudioClip frog;
    public Text amount;
    private Button button;
    private Image image;
    private Sprite defaultSprite;
    private int index;
    private Vector3 touchPosition = Vector3.zero;
    private RectTransform rectP;
    void Awake()
    {
        image = GetComponent<Image>();
        defaultSprite = image.sprite;
        button = GetComponent<Button>();
        button.onClick.AddListener(NextCard);
        // Subscribed here and removed in OnDestroy rather than on enable, so On still runs after
        // the object deactivates itself just below.
        CardMaster.HaveNewCards += On;
        gameObject.SetActive(false);
        rectP = newCardPanel.GetComponent<RectTransform>();
    }

    //点击启动
    private void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            touchPosition = Input.mousePosition;
            StarsBling();
        }
    }

    void StarsBling()
    {
        var star_now = Instantiate(star, newCardPanel.transform);
        star_now.GetComponent<RectTransform>().anchoredPosition = touchPosition;
    }

    void OnDestroy()
    {
        CardMaster.HaveNewCards -= On;
    }

    void On()
    {
        // Cancels an unfinished slide-out, so a batch arriving mid-close is shown from the start.
        StopCoroutine("ClosePanel");
        rectP.offsetMax = Vector2.zero;
        SoundMaster.instance.PlayAudio(1f, newCardsAudio);

        // Starting at -1 makes the first press show newCards[0].
        index = -1;
        beChoosedCard.SetActive(true);
        gameObject.SetActive(true);
        button.interactable = true;
        transform.parent.parent.gameObject.SetActive(true);
        if (amount)
        {
            amount.text = CardMaster.newCards.Count.ToString() + "张！";
        }
        
    }

    void NextCard()
    {
        index++;
        // With 3 new cards, presses show indexes 0, 1 and 2; the fourth press makes index 3 and
        // finishes.
        if (CardMaster.newCards.Count < index + 1)
        {
            Finish();
            return;
        }
        SoundMaster.instance.PlayAudio(1f,frog);
        image.sprite = CardMaster.newCards[index].GetMySprite();
    }

    void Finish()
    {
        button.interactable = false;
        CardMaster.newCards = new List<Card>();
        index = 0;
        StartCoroutine("ClosePanel");
    }


    IEnumerator ClosePanel()
    {
        // Moves the panel's right edge 100 units per frame until it passes -3000, about 30 frames.
        // It then restores the default sprite and resets the offset for the next batch.
        while (rectP.offsetMax.x > -3000)
        {
            rectP.offsetMax -= Vector2.right * 100;
            yield return null;
        }
        image.sprite = defaultSprite;
        newCardPanel.SetActive(false);
        this.gameObject.SetActive(false);
        rectP.offsetMax = Vector2.zero;
    }
}
