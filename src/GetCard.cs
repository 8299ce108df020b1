/*
 * Grants the cards a player reserved for chosen hours, by asking the server for a tree index per
 * date and hour and handing each valid index to CardMaster. At start it loads, from AES-encrypted
 * ES3 saves, the history of granted cards, the queue of reservations still to claim and the date
 * of the last processed reservation. StartGetCards then turns the saved today_reserve into queue
 * entries, picks yesterday's record as wait_to_be_got and claims past hours in one batch through
 * GetOldCard. AutoCheckCard checks once a minute whether the current UTC+8 hour is reserved in
 * wait_to_be_got and claims it through HourToCard and GetHourCard. Each grant is written to
 * all_got_cards by NoteHaveGotThisCard, and CheckIfHaveThisCard is used to close hours the history
 * already holds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LitJson;
using System;

public class GetCard : MonoBehaviour
{
    /// <summary>
    /// Singleton reference set in Awake; a second instance removes its own component.
    /// </summary>
    public static GetCard instance = null;
    /// <summary>
    /// Yesterday's reservation that AutoCheckCard claims hour by hour; it starts with no hour in
    /// 0–23, so if StartGetCards assigns nothing, the minute check finds it invalid and stops.
    /// </summary>
    private static CardRecord wait_to_be_got = new CardRecord(DateTime.Now, new[] { -2, -2, -3 });
    /// <summary>
    /// Persisted history of granted cards: each record holds up to three granted hours for one
    /// date, and a further record is appended for that date once one is full.
    /// </summary>
    private static List<CardRecord> all_got_cards = new List<CardRecord>();
    /// <summary>
    /// Persisted queue of reservation records that still hold an unclaimed hour;
    /// AddRecordInWaitingList adds at most one record per date.
    /// </summary>
    private static List<CardRecord> waiting_list = new List<CardRecord>();

    /// <summary>
    /// Accepted range for a tree index from the server; an index above validIndexMax shows the
    /// update notice instead of granting a card.
    /// </summary>
    public int validIndexMin = 1;
    public int validIndexMax = 10;
    bool test = false;
    /// <summary>
    /// Keeps AutoCheckCard looping; StartGetCards sets it, and the loop clears it once
    /// wait_to_be_got has no open hour.
    /// </summary>
    bool today_need_get_cards;
    /// <summary>
    /// Date of the last saved reservation already turned into queue entries, persisted so an old
    /// reservation is not queued again on a later launch.
    /// </summary>
    DateTime lastReserveTime;
    /// <summary>
    /// True while GetHourCard is requesting one hour, so the minute check does not start a second
    /// request.
    /// </summary>
    bool waitingCard;
    bool allowUpdate;
    /// <summary>
    /// Guard so only one AutoCheckCard loop runs at a time.
    /// </summary>
    bool autoCoro;
    /// <summary>
    /// Copies of the queued records passed to GetOldCard, so the batch works on its own arrays.
    /// </summary>
    List<CardRecord> onceGetAllRecords = new List<CardRecord>();
    /// <summary>
    /// Sentinel meaning no reply yet; the waits compare against this exact instance, so a reply has
    /// to arrive as a different array.
    /// </summary>
    int[] blankTreeIndex = new int[] { -1 };
    void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else if (instance != this)//使本脚本只能存在一次，若已存在则删除。
        {
            // Destroy(this) removes only this component; the GameObject stays.
            Destroy(this);
            return;
        }
    }
    void Start()
    {
        // When EntreScene reports a wrong time and test is off, nothing is loaded and neither
        // coroutine starts, so no card is granted in this session.
        if (!test && EntreScene.WrongTime())
        {
            return;
        }


        ES3Settings cardSetting = new ES3Settings(ES3.EncryptionType.AES, "ES3_PASSWORD_PLACEHOLDER");
        if (ES3.KeyExists("all_got_cards", cardSetting))
        {
            all_got_cards = ES3.Load<List<CardRecord>>("all_got_cards", cardSetting);
        }
        if (ES3.KeyExists("waiting_list", cardSetting))
        {
            waiting_list = ES3.Load<List<CardRecord>>("waiting_list", cardSetting);
        }
        if (ES3.KeyExists("lastReserveTime", cardSetting))
        {
            lastReserveTime = ES3.Load<DateTime>("lastReserveTime", cardSetting);
        }

        // Trims the history: past 25 records the 10 oldest are dropped; the lookups below only
        // scan the newest five to seven records.
        if (all_got_cards.Count > 25)
        {
            all_got_cards.RemoveRange(0, 10);
        }
        StartCoroutine(StartGetCards());
        StartCoroutine(AutoCheckCard());
    }
    /// <summary>
    /// Queues a copy for GetOldCard only when the record still has an hour in 0–23; the hours are
    /// copied element by element so later changes to the queued record do not reach the copy.
    /// </summary>
    void PutRecordsInListForReceiveTogether(CardRecord cc)
    {
        if (CheckCardRecordIsValid(cc))
        {
            int[] newHours = new int[cc.reserved_hours.Length];
            for (int i = 0; i < cc.reserved_hours.Length; i++)
            {
                newHours[i] = cc.reserved_hours[i];
            }
            onceGetAllRecords.Add(new CardRecord(cc.my_date, newHours));
        }
    }
    /// <summary>
    /// Adds a reservation unless it has no open hour or a record of the same calendar date is
    /// already queued; hours already received are overwritten with a negative value in the passed
    /// record itself.
    /// </summary>
    void AddRecordInWaitingList(CardRecord new_record)
    {
        if (!CheckCardRecordIsValid(new_record))
            return;
        if (waiting_list.Count > 0)
        {
            foreach (var cc in waiting_list)
            {
                if (cc.my_date.Date == new_record.my_date.Date)
                {
                    return;
                }
            }
        }
        for (int i = 0; i < new_record.reserved_hours.Length; i++)
        {
            if (CheckIfHaveThisCard(new_record.my_date.ToShortDateString(), new_record.reserved_hours[i]))
            {
                new_record.reserved_hours[i] = -88;
            }
        }
        // Checked again because closing received hours can leave nothing to claim, e.g. {9,14,-3}
        // with 9 and 14 already received.
        if (!CheckCardRecordIsValid(new_record))
            return;
        waiting_list.Add(new_record);

    }
    /// <summary>
    /// Decides from the saved today_reserve what can be claimed: one dated today cannot be claimed
    /// yet, so the earlier one saved as last_reserve is queued instead; one from yesterday is
    /// queued as is; an older one is queued together with a copy re-dated to yesterday.
    /// </summary>
    IEnumerator StartGetCards()
    {
        ES3Settings cardSetting = new ES3Settings(ES3.EncryptionType.AES, "ES3_PASSWORD_PLACEHOLDER");
        CardRecord lastRecord = null;
        if (ES3.KeyExists("today_reserve", cardSetting))
        {
            lastRecord = ES3.Load<CardRecord>("today_reserve", cardSetting);
        }
        yield return null;
        List<CardRecord> need_remove = new List<CardRecord>();
        if (lastRecord != null)
        {
            // Dates are compared as short date strings on the UTC+8 clock, the same clock
            // HourButton uses when it dates its saves.
            if (lastRecord.my_date.ToShortDateString() == DateTime.Now.ToUniversalTime().AddHours(8).ToShortDateString())//今天预约了
            {
                Debug.Log("最新记录是今天,不领卡");
                if (ES3.KeyExists("last_reserve", cardSetting))
                {
                    AddRecordInWaitingList(ES3.Load<CardRecord>("last_reserve", cardSetting));

                }
            }
            else
            {
                // A reservation from before today exists, so the minute check has to run.
                today_need_get_cards = true;
                if (lastRecord.my_date.ToShortDateString() == DateTime.Now.ToUniversalTime().AddHours(8).AddDays(-1).ToShortDateString())//昨天预约了
                {
                    Debug.Log("#昨天预约了，先领过去的时间");
                    AddRecordInWaitingList(lastRecord);

                }
                else//更早预约了
                {
                    // Example: an old record {8,12,20} gives a copy {8,12,-886} dated yesterday,
                    // so 8 and 12 become claimable for yesterday while the old record keeps its
                    // own date.
                    int[] tempHours = new int[lastRecord.reserved_hours.Length];
                    for (int i = 0; i < lastRecord.reserved_hours.Length; i++)
                    {
                        tempHours[i] = lastRecord.reserved_hours[i];
                    }
                    CardRecord special_record = new CardRecord(lastRecord.my_date, tempHours);
                    special_record.my_date = DateTime.Now.ToUniversalTime().AddHours(8).AddDays(-1);

                    special_record.reserved_hours[special_record.reserved_hours.Length - 1] = -886;
                    Debug.Log("#更早预约了，发放全部+赠卡");
                    // Skips re-queuing the old record when lastReserveTime shows it was processed
                    // on an earlier launch; the yesterday-dated copy is still queued, and
                    // AddRecordInWaitingList drops it if that date is already queued.
                    if (lastReserveTime.Date != lastRecord.my_date.Date)
                    {
                        AddRecordInWaitingList(lastRecord);
                    }
                    AddRecordInWaitingList(special_record);

                }
                lastReserveTime = lastRecord.my_date;
                ES3.Save("lastReserveTime", lastReserveTime, cardSetting);
            }
        }

        yield return null;

        // Closes every hour received since the record was queued and collects records left with no
        // open hour; removal waits until after the loop because changing waiting_list inside
        // foreach would throw.
        if (waiting_list.Count > 0)
        {
            foreach (var cc in waiting_list)
            {
                yield return null;
                for (int i = 0; i < cc.reserved_hours.Length; i++)
                {
                    if (CheckIfHaveThisCard(cc.my_date.ToShortDateString(), cc.reserved_hours[i]))
                    {
                        cc.reserved_hours[i] = -5166;
                    }
                }
                if (!CheckCardRecordIsValid(cc))
                {
                    need_remove.Add(cc);
                }
            }
        }
        if (need_remove.Count > 0)//删除无用卡组
        {
            foreach (var cc in need_remove)
            {
                if (waiting_list.Contains(cc))
                    waiting_list.Remove(cc);
            }
        }

        yield return null;
        // Saved after pruning, so the stored queue holds only records with something left to
        // claim.
        ES3.Save("waiting_list", waiting_list, cardSetting);

        // The record dated yesterday becomes wait_to_be_got; it is the same object as the queue
        // entry, so closing its hours later also changes that entry.
        foreach (var cc in waiting_list)
        {
            if (cc.my_date.Date == DateTime.Now.ToUniversalTime().AddHours(8).AddDays(-1).Date)
            {
                wait_to_be_got = cc;
                today_need_get_cards = true;
            }
        }
        foreach (var cc in waiting_list)
        {
            PutRecordsInListForReceiveTogether(cc);//把可用时间加在领取列表

        }
        if (onceGetAllRecords.Count > 0)
        {
            // GetOldCard claims the past hours of every queued record in one batch; later hours of
            // yesterday's record are left to AutoCheckCard.
            StartCoroutine(GetOldCard(onceGetAllRecords.ToArray()));
        }
    }
    void AllowUpdate()
    {
        allowUpdate = true;
    }
    void Update()
    {

    }
    /// <summary>
    /// Once a minute, while wait_to_be_got has open hours, compares the current UTC+8 hour with
    /// them and claims the first match; a failed claim leaves the hour open, so the next tick
    /// within the same hour tries again.
    /// </summary>
    IEnumerator AutoCheckCard()
    {
        if (!autoCoro)
        {
            autoCoro = true;
            while (true)
            {
                yield return new WaitForSeconds(60);
                if (!today_need_get_cards)
                {
                    break;
                }
                if (!waitingCard)
                {
                    // Clearing the flag ends the loop at the next tick; continue skips the hour
                    // check for now.
                    if (!CheckCardRecordIsValid(wait_to_be_got))
                    {
                        today_need_get_cards = false;
                        continue;
                    }
                    foreach (var hour in wait_to_be_got.reserved_hours)
                    {
                        if (hour == DateTime.Now.ToUniversalTime().AddHours(8).Hour)
                        {
                            if (!test)
                            {
                                // Outside test mode the clock is rechecked first, and a wrong time
                                // after the 10-second wait cancels this tick's claim.
                                EntreScene.instance.ManualCheckTime();
                                yield return new WaitForSeconds(10);
                                if (EntreScene.WrongTime())
                                {
                                    break;
                                }
                            }
                            waitingCard = true;
                            // Array.IndexOf gives the first slot holding this hour.
                            HourToCard(Array.IndexOf(wait_to_be_got.reserved_hours, hour));
                            break;

                        }
                    }
                }
            }
            autoCoro = false;
        }
    }
    /// <summary>
    /// Requests the card for one slot unless the history already holds it; then the slot is closed
    /// and waitingCard cleared so the loop can move on.
    /// </summary>
    void HourToCard(int hourIndex)
    {
        //检查是否领过
        if (!CheckIfHaveThisCard(wait_to_be_got.my_date.ToShortDateString(), wait_to_be_got.reserved_hours[hourIndex]))
        {
            StartCoroutine(GetHourCard(wait_to_be_got.my_date, hourIndex));
        }
        else
        {
            wait_to_be_got.reserved_hours[hourIndex] = -886;
            waitingCard = false;
        }
    }
    /// <summary>
    /// Asks the server for the tree index of one reserved hour, up to five times with one second
    /// between tries; a reply of -99 or -88, or an index above validIndexMax (which shows the
    /// update notice), ends the tries. An index in range is granted, recorded and its slot closed,
    /// and waitingCard is cleared in every case.
    /// </summary>
    IEnumerator GetHourCard(DateTime date, int hourIndex)
    {
        int tree = -9;
        int count = 0;
        int[] result = blankTreeIndex;
        int _hour = wait_to_be_got.reserved_hours[hourIndex];
        // Example: a first reply of 0 is out of range, so after one second another request is
        // sent; a reply of 4 ends the loop and is granted.
        while (tree < validIndexMin || tree > validIndexMax)
        {
            if (test)
            {
                tree = 1;
                Debug.Log("测试模式！！！！！！！！！！！");
                break;
            }
            if (++count > 5)
            {
                break;
            }
            // The callback replaces result, which ends the frame wait below; if no call comes
            // within normalWaitFrame + 1 frames the try counts as failed.
            StartCoroutine(GetTreeIndexFromServer((int[] ints) => { result = ints; tree = result[0]; }, date, _hour));
            int wait = 0;
            while (result == blankTreeIndex)
            {
                if (++wait > GetDataFromServer.normalWaitFrame + 1)
                {
                    break;
                }
                yield return null;
            }
            if (tree == -99)//超时或者未发卡
            {
                Debug.Log("【超时或者未发卡，获取卡片失败！】" + date.ToShortDateString() + " " + _hour);
                // Reset so the grant check below fails.
                tree = -9;
                break;
            }
            if (tree == -88)//非法预约
            {
                Debug.Log("【非法预约！】" + date.ToShortDateString() + " " + _hour);
                break;
            }
            if (tree > validIndexMax)
            {
                ShowAnnounce.instance.NeedUpDate();
                break;
            }
            yield return new WaitForSeconds(1);
        }
        if ((tree > 0 && tree <= validIndexMax))
        {
            int wait = 0;
            // Delays the grant while a letter is being read, giving up after 120 one-second waits.
            while (NewLettre.lettreState == NewLettre.State.reading)
            {
                if (++wait > 120)
                {
                    break;
                }
                yield return new WaitForSeconds(1);
            }
            CardMaster.instance.AddNewCards(new int[] { tree });
            Debug.Log("【按时】领取卡片" + wait_to_be_got.my_date.ToShortDateString() + " " + _hour);
            NoteHaveGotThisCard(wait_to_be_got.my_date, _hour);
            wait_to_be_got.reserved_hours[hourIndex] = -886;

        }
        waitingCard = false;


    }

    /// <summary>
    /// 直接传入卡组记录，由自己判断日期领取
    /// </summary>
    IEnumerator GetOldCard(CardRecord[] records)
    {
        //先领取之前的记录的卡片
        List<int> trees = new List<int>();
        // Grants collected here are added in one CardMaster call after all records, then each is
        // noted in the history.
        List<CardInfo> haveGotThem = new List<CardInfo>();
        Debug.Log("【GetOldCard收到卡组数目】" + records.Length);
        foreach (CardRecord record in records)
        {
            Debug.Log("【GetOldCard是否领取卡组】" + record.my_date);

            yield return new WaitForSeconds(1);
            // Hours already received were closed by StartGetCards before the copies were made, so
            // this loop does not check the history itself.
            if (CheckCardRecordIsValid(record))
            {
                for (int hourIndex = 0; hourIndex < record.reserved_hours.Length; hourIndex++)
                {
                    int hour = record.reserved_hours[hourIndex];
                    Debug.Log("检查是否领取旧卡片：" + record.my_date + " " + hour);
                    // Skips closed slots and, for yesterday's record, hours later than the current
                    // UTC+8 hour, which AutoCheckCard claims when they come. Example: yesterday's
                    // {9,14,20} at 11:30 claims only 9.
                    if (hour < 0 || (record.my_date.ToShortDateString() == DateTime.Now.ToUniversalTime().AddHours(8).AddDays(-1).ToShortDateString() && hour > DateTime.Now.ToUniversalTime().AddHours(8).Hour)) continue;
                    int tree = -9;
                    int count = 0;
                    int[] result = blankTreeIndex;
                    // Same retry rules as GetHourCard: at most five requests, ending early on -99,
                    // -88 or an index above validIndexMax.
                    while (tree < validIndexMin || tree > validIndexMax)
                    {
                        if (test)
                        {
                            tree = 1;
                            Debug.Log("测试模式！！！！！！！！！！！");
                            break;
                        }
                        if (++count > 5)
                        {
                            break;
                        }
                        StartCoroutine(GetTreeIndexFromServer((int[] ints) => { result = ints; tree = result[0]; }, record.my_date, hour));
                        int wait = 0;
                        while (result == blankTreeIndex)
                        {
                            if (++wait > GetDataFromServer.normalWaitFrame + 1)
                            {
                                break;
                            }
                            yield return null;
                        }
                        if (tree == -99)//超时或者未发卡
                        {
                            Debug.Log("【超时或者未发卡，获取卡片失败！】" + record.my_date.ToShortDateString() + " " + hour);
                            tree = -9;
                            break;
                        }
                        if (tree == -88)//非法预约
                        {
                            Debug.Log("【非法预约！】" + record.my_date.ToShortDateString() + " " + hour);
                            break;
                        }
                        if (tree > validIndexMax)
                        {
                            ShowAnnounce.instance.NeedUpDate();
                            break;
                        }
                        yield return new WaitForSeconds(1);
                    }
                    if (tree > 0 && tree <= validIndexMax)
                    {
                        Debug.Log("领取旧卡片一张：" + record.my_date.ToShortDateString() + " " + hour);
                        // The records here are copies: the one dated as wait_to_be_got gets its slot
                        // closed there, so the automatic check does not ask again for it.
                        if (record.my_date == wait_to_be_got.my_date)
                        {
                            wait_to_be_got.reserved_hours[hourIndex] = -886;
                        }
                        trees.Add(tree);
                        haveGotThem.Add(new CardInfo(record.my_date, hour));
                    }
                }
            }
        }
        // Waits, at most 120 seconds, while a letter is being read, then adds all cards at once.
        if (trees.Count > 0)
        {
            int wait = 0;
            while (NewLettre.lettreState == NewLettre.State.reading)
            {
                if (++wait > 120)
                {
                    break;
                }
                yield return new WaitForSeconds(1);
            }
            CardMaster.instance.AddNewCards(trees.ToArray());
            foreach (var cardInfo in haveGotThem)
            {
                NoteHaveGotThisCard(cardInfo.time, cardInfo.hour);
            }
        }
    }

    /// <summary>
    /// Date and hour of one batch grant, kept until the cards are added.
    /// </summary>
    class CardInfo
    {
        public DateTime time;
        public int hour;
        public CardInfo(DateTime _time,int _hour)
        {
            time = _time;
            hour = _hour;
        }
    }
    /// <summary>
    /// Starts a request through GetDataFromServer and waits up to normalWaitFrame + 1 frames for
    /// treeSpecies[0] to differ from the sentinel's -1; the callback always fires, with treeSpecies
    /// or with the sentinel.
    /// </summary>
    IEnumerator GetTreeIndexFromServer(System.Action<int[]> result, DateTime date, params int[] hours)
    {
        int count = 0;
        GetDataFromServer.instance.GetCard(date, hours);
        bool got = false;
        while (GetDataFromServer.treeSpecies[0] == blankTreeIndex[0])
        {
            if (++count > GetDataFromServer.normalWaitFrame + 1)
            {
                break;
            }
            yield return null;
        }
        // Compares array references, not contents, so a different array still holding -1 is passed
        // on and reads as an out-of-range index.
        if (GetDataFromServer.treeSpecies != blankTreeIndex)
        {
            got = true;
        }
        if (got)
        {

            result(GetDataFromServer.treeSpecies);

        }
        else
        {
            result(blankTreeIndex);
        }
    }
    /// <summary>
    /// True when any slot holds an hour from 0 to 23; every negative marker counts as closed.
    /// Example: {-886,14,-3} is valid, {-2,-2,-3} is not.
    /// </summary>
    bool CheckCardRecordIsValid(CardRecord record)
    {
        foreach (var hour in record.reserved_hours)
        {
            if (hour > -1 && hour < 24)
            {
                return true;
            }
        }
        Debug.Log("无效卡组：" + record.my_date);
        return false;
    }
    /// <summary>
    /// 当收到新卡牌后调用，记录已经领取过当前卡片
    /// </summary>
    bool NoteHaveGotThisCard(DateTime date, int hour)//记录已经领取过当前卡片
    {
        ES3Settings cardSetting = new ES3Settings(ES3.EncryptionType.AES, "ES3_PASSWORD_PLACEHOLDER");
        // Scans only the newest seven records, newest first, and stops at the first with the same
        // date: an existing hour returns false, otherwise the first negative slot takes the hour.
        // Example: {9,-2,-3} plus 14 becomes {9,14,-3}; a full {9,14,20} plus 21 leads to a new
        // record {21,-2,-3}.
        for (int i = all_got_cards.Count - 1; i > all_got_cards.Count - 8 && i >= 0; i--)
        {
            if (all_got_cards[i].my_date.ToShortDateString() == date.ToShortDateString())
            {
                foreach (var hor in all_got_cards[i].reserved_hours)
                {
                    if (hor == hour)
                    {
                        return false;
                    }
                }
                foreach (var hor in all_got_cards[i].reserved_hours)
                {
                    if (hor < 0)
                    {
                        all_got_cards[i].reserved_hours[Array.IndexOf(all_got_cards[i].reserved_hours, hor)] = hour;
                        Debug.Log("在空位记录已领取卡:" + date.ToShortDateString() + " " + hour);
                        ES3.Save("all_got_cards", all_got_cards, cardSetting);
                        return true;
                    }
                }
                break;

            }
        }
        // Reached when no recent record has this date or the matching one is full.
        Debug.Log("记录新条目：已领取卡 " + date.ToShortDateString() + " " + hour);
        all_got_cards.Add(new CardRecord(date, new int[] { hour, -2, -3 }));
        ES3.Save("all_got_cards", all_got_cards, cardSetting);
        return true;
    }
    /// <summary>
    /// 当判断是否领取之前必须调用，检查记录是否存在,date:ToShortDateString()
    /// </summary>
    bool CheckIfHaveThisCard(string date, int hour)//true:已领取
    {
        if (all_got_cards.Count == 0)
        {
            return false;
        }
        // Looks at the newest five records and only at the first with the given date: the hour
        // counts as received if listed there or if that record has no negative slot left. Example:
        // {9,-2,-3} gives true for 9 and false for 14; {9,14,20} gives true for any hour.
        for (int i = all_got_cards.Count - 1; i > all_got_cards.Count - 6 && i >= 0; i--)
        {
            if (all_got_cards[i].my_date.ToShortDateString() == date)
            {
                Debug.Log("日期：" + date + "已领取");
                foreach (var hor in all_got_cards[i].reserved_hours)
                {
                    if (hor == hour)
                    {
                        return true;
                    }
                }

                foreach (var hor in all_got_cards[i].reserved_hours)
                {
                    if (hor < 0)
                    {
                        return false;
                    }
                }
                return true;
            }
        }
        return false;
    }
}
