/*
 * Builds Card objects for a given tree: it picks a season from the tree's numeric value, a random
 * image number whose sprite exists under Resources, and the question-and-answer entries for that
 * tree and number from the table in m_ArrayData. CardMaster calls AddOneCard when it hands out
 * cards, and GetQAFromCard runs the same lookup again for a card that already exists.
 */
using System;
using System.Collections;
using UnityEngine;

public class AddCard : ReadCsv
{
    public static AddCard instance;

    protected override void Awake()
    {
        // Only the first instance becomes the shared instance; later ones still run base.Awake but
        // cannot be reached through it.
        if (instance == null)
        {
            instance = this;
        }

        fileName = "cardsqa"; //存放卡片问题和答案的csv表格名

        base.Awake();
    }

    public Card AddOneCard(Tree t)
    {
        Season s;
        // Tree values above 30 give winter, 21–30 autumn, 11–20 summer, and anything lower spring;
        // for example, a value of 7 gives spring.
        if ((int)t > 30)
        {
            s = Season.winter;
        }
        else if ((int)t > 20)
        {
            s = Season.autume;
        }
        else if ((int)t > 10)
        {
            s = Season.summer;
        }
        else
        {
            s = Season.spring;
        }

        // Random.Range with int arguments excludes the upper bound, so i is 1–9 and the path ends
        // in 01–09.
        int i = UnityEngine.Random.Range(1, 10);
        string path = "Cards/" + t.ToString() + "0" + i.ToString();
        int timeout = 0;

        // Redraws until the sprite loads; after 101 failed loads it logs and keeps the last number
        // drawn, so the card can name a sprite that does not load.
        while ((Resources.Load<Sprite>(path)) == null)
        {
            timeout++;
            if (timeout > 100)
            {
                Debug.Log("无法找到卡片" + t);
                break;
            }

            i = UnityEngine.Random.Range(1, 10);
            path = "Cards/" + t.ToString() + "0" + i.ToString();
        }

        // The question-and-answer key is the tree name plus the number without the "0" that the
        // sprite path uses.
        return new Card(s, t, i, GetQALine(t.ToString() + i.ToString()));

    }

    private string[] GetQALine(string id)
    {
        ArrayList result = new ArrayList();
        // An empty table or id gives a one-element array holding an empty string, not an empty
        // array.
        if (me.m_ArrayData.Length == 0 || id == "")
        {
            return new string[]  { "" };
        }

        int maxLine = me.m_ArrayData.Length;
        int maxColumn = me.m_ArrayData[0].Length;
        // Row 0 holds the column headers and is skipped; every row whose first cell equals id adds
        // entries, so a duplicated id adds them twice. A cell of "1" or "2" becomes
        // "header;value", so header Q3 with cell 2 gives "Q3;2".
        for (int i = 1; i < maxLine; i++)
        {
            if (me.m_ArrayData[i][0] == id)
            {
                for (int j = 0; j < maxColumn; j++)
                {
                    if (me.m_ArrayData[i][j] == "1" || me.m_ArrayData[i][j] == "2")
                    {
                        string type = me.m_ArrayData[i][j];
                        result.Add(me.m_ArrayData[0][j] + ";" + type);
                    }
                }
            }

        }

        return (string[])result.ToArray(typeof(string));
    }

    public string[] GetQAFromCard(Card card)
    {
        return GetQALine(card.my_tree.ToString() + card.card_index.ToString());
    }

}
