/*
 * Shows the card at the static cardIndexNow from CardMaster.different_cards, with up to three
 * neighbour images on each side and a badge for duplicates from CardMaster.sameCards. LateUpdate
 * turns fast touch swipes from Slide into the ChangeCard coroutine. ChangeCard steps the index
 * with growing delays until it reaches an end, is stopped, or has made ten steps. corou and
 * stopChangeCard link the coroutine to touch handling, and tapping the card passes it to QA.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

//卡牌循环滚动

public class ShowCard : MonoBehaviour
{
    public static ShowCard instance;
    [Tooltip("左右两边的卡，越边缘序号越大")]
    public Image[] cardLeft;
    [Tooltip("左右两边的卡，越边缘序号越大")]
    public Image[] cardRight;
    [Tooltip("标记此时正在向左还是向右滑动")]
    public GameObject leftSign;
    [Tooltip("标记此时正在向左还是向右滑动")]
    public GameObject rightSign;
    [HideInInspector]
    public bool allowUpdate = true;
    private Image image;
    private GameObject count_obj;
    private Button button_me;
    private Text countText;
    private Touch touch;
    /// <summary>
    /// Static, so the shown position is shared by instances and kept while this object is disabled.
    /// </summary>
    private static int cardIndexNow;
    private bool stopChangeCard;
    private bool corou;//现在是否卡牌循环
    private int runTimes;
    private bool direction_right;
    private bool allowSildeCheck = true;
    // Use this for initialization
    void Awake()
    {
        // A duplicate only logs; it still wires its button and runs like the first.
        if(instance == null)
        {
            instance = this;
        }
        else
        {
            Debug.Log("ShowCard重复");
        }

        image = GetComponent<Image>();
        count_obj = transform.Find("NumberImage").gameObject;
        countText = count_obj.transform.Find("Number").GetComponent<Text>();
        button_me = GetComponent<Button>();
        button_me.onClick.AddListener(CardToQuestion);
    }

    void OnEnable()
    {
        CardMaster.HaveNewCards += ShowNowCard;
        ShowNowCard();
        stopChangeCard = false;
    }

    void OnDisable()
    {
        CardMaster.HaveNewCards -= ShowNowCard;
        rightSign.SetActive(false);
        leftSign.SetActive(false);
        // The string overload can stop ChangeCard because SlideCards starts it by name.
        StopCoroutine("ChangeCard");
        corou = false;
    }


    void LateUpdate()
    {
        //滑屏识别
        //导致ShowCard禁用一帧防止冲突
        if (!allowUpdate)
        {
            return;
        }

        if (Input.touchCount > 0)
        {
            touch = Input.GetTouch(0);
            // Lifting the finger always stops the carousel and clears corou after 0.2 s.
            if (touch.phase == TouchPhase.Ended)
            {
                StopCard();
                return;
            }
            //新的触摸按下时允许滑动识别
            if (touch.phase == TouchPhase.Began)
            {
                allowSildeCheck = true;
            }
            if (!allowSildeCheck)
            {
                return;
            }
            //滑动速度够快
            if (Vector2.SqrMagnitude(Slide.speed) > 10f)//速度大点才方便窜动
            {
                //窜动中引出相反滑动护体
                if (corou)
                {
                    //向左但是传入值向右
                    if (((Slide.speed.x < 0) && !direction_right) || (Slide.speed.x > 0 && direction_right))
                    {
                        // Swiping against a running carousel stops it and blocks further swipe
                        // checks until a new touch begins.
                        StopCard();
                        allowSildeCheck = false;
                        return;
                    }
                }
                //持续距离十个像素往上，即有持续意向
                if (Vector2.SqrMagnitude(Slide.distance) > 200f)
                {
                    // The thresholds are squared lengths: speed above about 3.2 and distance above
                    // about 14.1. A leftward swipe (negative x) moves toward higher indices.
                    if (Slide.speed.x < 0)
                        direction_right = true;
                    else
                        direction_right = false;
                    SlideCards();

                }

            }
        }
    }

    void SlideCards()
    {
        //根据方向显示是否有指示图标
        if (direction_right)
        {
            rightSign.SetActive(true);
            leftSign.SetActive(false);
        }
        else
        {
            rightSign.SetActive(false);
            leftSign.SetActive(true);
        }


        //判断左右滑的走向
        if (!corou)
        {
            runTimes = 0;
            StartCoroutine("ChangeCard");
        }
        else//肯定是一个方向相反
        {
            // This branch runs on every qualifying frame while a run is active; each call
            // subtracts 4, which lengthens the run and shortens its delays.
            runTimes += -4;
        }

    }

    void StopCard()
    {
        rightSign.SetActive(false);
        leftSign.SetActive(false);
        stopChangeCard = true;
        // corou stays true for 0.2 s after a stop, so a swipe in that window changes runTimes but
        // starts no new run.
        Invoke("AllowCorou", 0.2f);
    }

    void AllowCorou()
    {
        corou = false;
    }

    public void NextCard(bool right)
    {
        StopCard();
        int index = cardIndexNow;
        if (right)
        {
            index++;
        }
        else
        {
            index--;
        }
        cardIndexNow = Mathf.Clamp(index,0,CardMaster.different_cards.Count-1);
        ShowNowCard();
    }

    IEnumerator ChangeCard()
    {
        corou = true;
        stopChangeCard = false;
        CardRotate.CallRotate();


        while (runTimes < 10)
        {
            if (stopChangeCard|| CardMaster.different_cards.Count==0)
            {
                break;
            }
            runTimes++;
            if (direction_right)
                cardIndexNow++;
            else
                cardIndexNow--;
            ShowNowCard();
            // The delay grows with each step: step 1 waits 0.2 s, step 5 waits 1 s and step 9
            // waits 1.8 s. Zero or negative runTimes wait 0.1 s. The real-time wait ignores
            // Time.timeScale.
            yield return new WaitForSecondsRealtime(Mathf.Clamp(runTimes/5.0f,0.1f,2));
            // Stops once the clamped index reaches the first or last card.
            if (cardIndexNow <= 0 || cardIndexNow >= CardMaster.different_cards.Count - 1)
            {
                break;
            }
        }
        yield return null;
        CardRotate.CallRotateBack();
        rightSign.SetActive(false);
        leftSign.SetActive(false);
        corou = false;
    }

    public void ShowNowCard()
    {
        // With an empty deck, the card, its button and all side images are hidden. The button
        // stays disabled until a card exists, which keeps CardToQuestion from indexing an empty
        // list.
        if (CardMaster.different_cards.Count == 0)
        {
            button_me.interactable = false;
            image.enabled = false;
            foreach (Image card in cardRight) {
                card.enabled = false;
            }
            foreach (Image card in cardLeft)
            {
                card.enabled = false;
            }
            return;
        }
        //能显示牌就能按
        if (!button_me.interactable)
        {
            button_me.interactable = true;
            image.enabled = true;
        }
        //显示牌

        #region  取得当前牌组长度
        int maxLength = CardMaster.different_cards.Count;
        #endregion
        #region  设置当前显示的牌组
        cardIndexNow = Mathf.Clamp(cardIndexNow, 0, CardMaster.different_cards.Count - 1);
        image.sprite = CardMaster.different_cards[cardIndexNow].GetMySprite();

        int sameCardAmount;
        // The badge appears only when sameCards holds this card's image path with a count above 1.
        if (CardMaster.sameCards.TryGetValue(CardMaster.different_cards[cardIndexNow].my_image_path, out sameCardAmount) && sameCardAmount > 1)
        {
            count_obj.SetActive(true);
            countText.text = sameCardAmount.ToString();
        }
        else { count_obj.SetActive(false); }
        #endregion

        #region  设置两边当前页的牌是否显示
        // Left images are set only while the index is below 4. cardLeft[i] shows when i <
        // cardIndexNow, so index 1 shows only cardLeft[0]. From index 4 on, they keep their last
        // state.
        if (cardIndexNow < 4)
        {
            for (int i = 0; i < 3; i++)
            {
                if (i > cardIndexNow-1)
                {
                    cardLeft[i].enabled = false;
                }
                else { cardLeft[i].enabled = true; }
            }
        }
        for (int i = 0; i < 3; i++)
        {
            cardRight[i].enabled = true;
        }

        // Near the end the farthest right images are hidden: all three on the last card,
        // [1] and [2] one before it, [2] two before it.
        if (cardIndexNow == maxLength - 1)
        {
            for (int i = 0; i < 3; i++)
            {
                cardRight[i].enabled = false;
            }
        }else if (cardIndexNow == maxLength - 2)
        {
            // With a two-card deck, index 0 equals maxLength - 2, so only cardRight[0] stays
            // visible.
            for (int i = 1; i < 3; i++)
            {
                cardRight[i].enabled = false;
            }

        }
        else if (cardIndexNow == maxLength - 3)
        {
            cardRight[2].enabled = false;
        }
        else
        {
            for (int i = 0; i < 3; i++)
            {
                cardRight[i].enabled = true;
            }
        }
        #endregion
    }

    public void CardToQuestion()
    {
        QA.instance.GetQuestion(CardMaster.different_cards[cardIndexNow]);
    }
}
