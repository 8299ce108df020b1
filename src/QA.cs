/*
 * Asks a question about a card with two picture answers and rewards the first answer given.
 * GetQuestion opens the panel, picks one of the card's question entries at random, takes the text
 * before ';' as the question id and loads the two choice images from Resources. The first click
 * removes the card through CardMaster and refreshes ShowCard; a right answer also adds a seed of
 * the card's tree, a wrong one adds a Water object. After 1.2 seconds the matching tip appears and
 * the panel hides itself.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class QA : ReadCsv
{
    public Text questionText;
    public Image card;
    public Image choice1;
    public Image choice2;
    public GameObject rightRewardTip;
    public GameObject WrongGiftTip;
    Button button1;
    Button button2;
    string question;
    string answer1;
    string answer2;
    string real_answer;
    public static QA instance;
    GameObject right1;
    GameObject wrong1;
    GameObject right2;
    GameObject wrong2;
    Card mycard;
    /// <summary>
    /// Only the first answer per opening counts; OnEnable resets it.
    /// </summary>
    bool used = false;
    bool right = false;
    Card beObservedCard;
    protected override void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else if (instance != this)
        {
            Debug.Log("销毁重复脚本！");
            Destroy(this);
        }
        base.Awake();
        button1 = choice1.GetComponent<Button>();
        button2 = choice2.GetComponent<Button>();
        button1.onClick.AddListener(ChooseAnswer1);
        button2.onClick.AddListener(ChooseAnswer2);
        right1 = choice1.transform.Find("right").gameObject;
        right2 = choice2.transform.Find("right").gameObject;
        wrong1 = choice1.transform.Find("wrong").gameObject;
        wrong2 = choice2.transform.Find("wrong").gameObject;
    }
    void OnEnable()
    {
        used = false;
        right1.SetActive(false);
        right2.SetActive(false);
        wrong1.SetActive(false);
        wrong2.SetActive(false);
        // ShowCard stops updating while the question is open and resumes when it closes.
        ShowCard.instance.allowUpdate = false;
    }
    void OnDisable()
    {
        ShowCard.instance.allowUpdate = true;
    }
    public void GetQuestion(Card myCard)
    {
        gameObject.SetActive(true);

        mycard = myCard;
        string[] all_qas = AddCard.instance.GetQAFromCard(myCard);
        string qa = all_qas[UnityEngine.Random.Range(0, all_qas.Length)];
        card.sprite = myCard.GetMySprite();
        // Example: an entry "q3;2" gives question id "q3", images "QA/q3-1" and "QA/q3-2" and real
        // answer "q3-2", so the second choice is right.
        question = qa.Split(';')[0];
        answer1 = question + "-1";
        answer2 = question + "-2";
        real_answer = qa.Replace(';', '-');
        questionText.text = GetStringByIdAndName(question, "question");
        choice1.sprite = Resources.Load<Sprite>("QA/" + answer1);
        choice1.SetNativeSize();
        choice2.sprite = Resources.Load<Sprite>("QA/" + answer2);
        choice2.SetNativeSize();

    }
    void ChooseAnswer1()
    {
        if (real_answer == answer1)
        {
            Right();

            right1.SetActive(true);
        }
        else
        {
            Wrong();
            wrong1.SetActive(true);
        }
    }
    void ChooseAnswer2()
    {
        if (real_answer == answer2)
        {
            Right();
            right2.SetActive(true);
        }
        else
        {
            Wrong();
            wrong2.SetActive(true);
        }
    }

    void Right()
    {
        if (used)
            return;
        beObservedCard = mycard;
        right = true;
        used = true;
        Debug.Log("正确！");
        GetSeed();
        RemoveCard();
        // The delay lets the right or wrong mark show before the tip replaces the panel.
        Invoke("Tip", 1.2f);
    }
    void Wrong()
    {
        if (used)
            return;
        beObservedCard = mycard;
        right = false;
        used = true;
        Debug.Log("错误！");
        RemoveCard();
        ObjectsMaster.instance.AddObject(Objects.Water);
        Invoke("Tip", 1.2f);
    }
    void Tip()
    {
        if (right)
        {
            rightRewardTip.SetActive(true);
        }
        else
        {
            WrongGiftTip.SetActive(true);
        }
        gameObject.SetActive(false);
    }
    void RemoveCard()
    {
        CardMaster.instance.DeleteCard(mycard);
        ShowCard.instance.ShowNowCard();
    }
    void GetSeed()
    {
        SeedMaster.instance.AddOneSeed(mycard.my_tree);
    }
    /// <summary>
    /// Returns the card of the last answered question; before any answer it is null.
    /// </summary>
    public Card CurrentCard()
    {
        return beObservedCard;
    }
}
