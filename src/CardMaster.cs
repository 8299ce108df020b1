/*
 * Keeps the player's card collection in static lists, restores it from an AES-encrypted ES3 save
 * in Start, and gives a new game two random cards. AddNewCards asks AddCard for each card, appends
 * it to the collection and to the unlocked-tree list, extends the per-sprite-path counts, shows
 * the new-card panel, raises HaveNewCards and saves both lists. DeleteCard removes one card and
 * saves. The counts and the two distinct-card lists stay in step with the collection only when
 * they are built from it through CheckSameCard.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class CardMaster: MonoBehaviour
{
    public static CardMaster instance = null;

    public static List<Card> all_my_cards = new List<Card>();  //存放所有点亮的卡片
    public static List<Card> my_different_cards = new List<Card>(); //不同种类的树的卡片的集合
    /// <summary>
    /// Keyed by sprite path; the value is how many collected cards share that path.
    /// </summary>
    public static Dictionary<string, int> sameCards = new Dictionary<string, int>(); //不同种类树的相同卡片集
    public static List<Card> different_cards = new List<Card>();
    public static List<Tree> unlockedTree = new List<Tree>();    //已点亮的树木
    public static List<Card> newCards = new List<Card>();   //获得的新卡片
    [Tooltip("向玩家展示新获得卡片的ui panel")]
    public GameObject showCardPanel;

    public delegate void Dele();
    /// <summary>
    /// Raised after a batch is added, while newCards holds only that batch.
    /// </summary>
    public static Dele HaveNewCards;

    bool adding, deleting;   //主要用于抽卡的动画播放时卡片堆叠问题

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else if (instance != this)
        {
            Debug.Log("卡组控制器多余！！");
            // Destroys only this component, not its GameObject.
            Destroy(this);
        }
        
    }

    void Start()
    {
        ES3Settings settings = new ES3Settings(ES3.EncryptionType.AES, "YOUR_ENCRYPTION_PASSWORD");
        if (ES3.KeyExists("unlockedTree", settings))
        {
            unlockedTree = ES3.Load<List<Tree>>("unlockedTree", settings);
        }
        if (ES3.KeyExists("all_my_cards", settings))
        {
            all_my_cards = ES3.Load<List<Card>>("all_my_cards", settings);
            // The counts and distinct lists are built from the loaded cards.
            CheckSameCard(all_my_cards);
        }
        else
        {
            /*===如果是游戏初期没有卡片====*/
            if (EntreScene.WrongTime()) return;               //若存档造假，则不赠卡

            Debug.Log("新游戏赠卡");
            // Random.Range(1, 10) never returns 10, so the two checks after it never change
            // firstTree or secondTree.
            int firstTree = Random.Range(1, 10);
            int secondTree = Random.Range(1, 10);
            if (firstTree == 10) firstTree = 1;
            if (secondTree == 10) secondTree = 2;
            // Each of the two drawn tree numbers becomes one card.
            AddNewCards(firstTree, secondTree); //添加2张卡片 
        }
    }

    private void CheckSameCard(List<Card> cards)
    {
        // The first card with a given sprite path starts its count at 1 and is added to both
        // distinct lists; later ones only raise the count. For example, cards with paths A, B, A
        // give A=2 and B=1, and distinct lists [A, B].
        foreach (var card in cards)
        {
            if (!sameCards.TryGetValue(card.my_image_path, out int v))
            {
                sameCards.Add(card.my_image_path, 1);      //记录是否是同种卡片
                my_different_cards.Add(card);
                different_cards.Add(card);

            }
            else
            {
                sameCards[card.my_image_path] += 1;
            }
        }
    }

    public void AddNewCards(params int[] treeIndex)  //增加1张或多张卡片
    {
        adding = true;

        int i;
        Tree tree = Tree.none;
        // A new list on each call, so newCards and HaveNewCards listeners see only this batch.
        newCards = new List<Card>();

        foreach (var t in treeIndex)
        {
            // Numbers outside 1–10 are logged and replaced by a random 1–9; numbers in 1–10 are
            // cast straight to Tree.
            if (t < 1 || t > 10)
            {
                i = Random.Range(1, 10);
                Debug.Log("有无效树序号:" + t);
            }
            else
                i = t;

            tree = ( Tree )i;
            Card card = AddCard.instance.AddOneCard(tree);
            all_my_cards.Add(card);
            newCards.Add(card);
            if (!unlockedTree.Contains(tree))
            {
                unlockedTree.Add(tree);
            }
        }

        // Only the new cards are counted here, which extends the existing counts instead of
        // rebuilding them.
        CheckSameCard(newCards);

        //让玩家看一看
        showCardPanel.SetActive(true);

        // Listeners run after the panel is shown and before the collection is saved.
        if (HaveNewCards != null)
        {
            HaveNewCards();
        }

        ES3Settings settings = new ES3Settings(ES3.EncryptionType.AES, "YOUR_ENCRYPTION_PASSWORD");
        ES3.Save<List<Card>>("all_my_cards", all_my_cards, settings);
        ES3.Save<List<Tree>>("unlockedTree", unlockedTree, settings);
        Debug.Log("新获得卡片【数目】：" + newCards.Count);
        Debug.Log("【总数目】：" + all_my_cards.Count);
        adding = false;
    }

    public void DeleteCard(Card _card)
    {
        // The deleting flag makes a call that arrives while a deletion is running return without
        // doing anything.
        if (deleting) return;

        deleting = true;

        if (all_my_cards.Contains(_card))
        {
            // Card does not override equality, so Contains and Remove match only this exact
            // object, never a different card with the same fields.
            all_my_cards.Remove(_card);
            ES3Settings settings = new ES3Settings(ES3.EncryptionType.AES, "YOUR_ENCRYPTION_PASSWORD");
            ES3.Save<List<Card>>("all_my_cards", all_my_cards, settings);
            // After a removal, the path counts and both lists of distinct cards are rebuilt from
            // all_my_cards.
            sameCards.Clear();
            different_cards.Clear();
            my_different_cards.Clear();
            CheckSameCard(all_my_cards);

        }

        deleting = false;

    }

}
