/*
 * One button per hour of the day for choosing up to three reservation hours for today on a UTC+8
 * clock; all buttons share the static reservation records and count. The first button to start in
 * a scene reads the encrypted saves: a today_reserve dated today colours its hours, while one from
 * an earlier day becomes last_reserve, whose hours get a flower mark, red when it is from
 * yesterday. Choosing or clearing a button saves today_reserve at once, which GetCard reads when
 * it starts.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class HourButton : MonoBehaviour
{
    int testDay = 0;
    /// <summary>
    /// Rebuilt from the buttons, not loaded: after the saved copy colours them, the delayed refresh
    /// makes each blue button write its hour into its slot.
    /// </summary>
    static CardRecord today_reserve = new CardRecord(DateTime.Now, new[] { -1, -2, -3 });//记录今天的预约
    static CardRecord today_reserve_copy = new CardRecord(DateTime.Now, new[] { -1, -2, -3 });//上次记录
    static CardRecord last_reserve = new CardRecord(DateTime.Now, new[] { -1, -2, -3 });//之前更早的记录
    int maxBlueCount = 3;
    /// <summary>
    /// Count of blue buttons, also the slot the next choice fills; 99 means all three slots are
    /// full.
    /// </summary>
    static int blueCount = 0;
    /// <summary>
    /// Slot of today_reserve held by this button, or -99 when it is not chosen.
    /// </summary>
    int my_reserveHour_index = -99;
    [Tooltip("当前按钮代表的小时")]
    [Range(0, 23)]
    public int myHour = 0;
    /// <summary>
    /// The image colour doubles as the selected state that ChooseMe checks.
    /// </summary>
    Color yellow = new Color(0.92f, 0.64f, 0.2f);
    Color blue = new Color(0.35f, 0.42f, 0.12f);
    GameObject lastReserveMark;
    Image image;
    static string today_date = "";
    delegate void SelfCall();
    /// <summary>
    /// Raised to make every blue button rewrite its hour into its own slot.
    /// </summary>
    static event SelfCall Call_RefreshReserveHour;
    void Start()
    {
        if (testDay != 0)
            Debug.Log("测试预约！！！！！！！！！！！！！！！！");
        if (EntreScene.WrongTime())
        {
            return;
        }
        image = GetComponent<Image>();

        lastReserveMark = transform.Find("Flower").gameObject;

        image.color = yellow;
        Call_RefreshReserveHour += RefreshReserveHour;
        // today_date is static, so only the first button to start in a scene loads the saved data;
        // the others reuse it.
        if (today_date == "")//首次load，做数据同步
        {
            ES3Settings cardSetting = new ES3Settings(ES3.EncryptionType.AES, "ES3_PASSWORD_PLACEHOLDER");
            today_date = DateTime.Now.ToUniversalTime().AddHours(8).ToShortDateString();
            if (ES3.KeyExists("today_reserve", cardSetting))
            {
                if (ES3.Load<CardRecord>("today_reserve", cardSetting).my_date.ToShortDateString() == today_date)
                {
                    today_reserve_copy = ES3.Load<CardRecord>("today_reserve", cardSetting);
                    if (ES3.KeyExists("last_reserve", cardSetting))
                    {
                        last_reserve = ES3.Load<CardRecord>("last_reserve", cardSetting);
                    }
                    Invoke("RefreshInvoke", 0.2f);
                }
                else
                {
                    // A save from an earlier day becomes last_reserve, which GetCard queues once a
                    // reservation for today exists.
                    last_reserve = ES3.Load<CardRecord>("today_reserve", cardSetting);
                    ES3.Save("last_reserve", last_reserve, cardSetting);
                }

            }
        }
        foreach (var hour in today_reserve_copy.reserved_hours)
        {
            if (hour == myHour)
            {
                // TurnBlue takes the next slot by blueCount, so slot order follows the order in
                // which buttons start, not the saved order; the refresh 0.2 seconds later writes
                // the hours into those slots.
                TurnBlue();
            }
        }
        foreach (var hour in last_reserve.reserved_hours)
        {
            if (hour == myHour)
            {
                if (lastReserveMark != null)
                {
                    lastReserveMark.SetActive(true);
                    if (last_reserve.my_date.Date == DateTime.Now.ToUniversalTime().AddDays(-1).AddHours(8).Date)
                    {
                        lastReserveMark.GetComponent<Image>().color = Color.red;
                    }
                }
            }
        }
    }
    void OnDestroy()
    {
        // A static event keeps a reference to every subscriber, so each destroyed button removes
        // itself.
        Call_RefreshReserveHour -= RefreshReserveHour;
        // 场景卸载后，下次载入的按钮重新读取存档
        today_date = "";
        blueCount = 0;
        today_reserve = new CardRecord(DateTime.Now, new[] { -1, -2, -3 });
        today_reserve_copy = new CardRecord(DateTime.Now, new[] { -1, -2, -3 });
    }
    void RefreshInvoke()
    {
        if (Call_RefreshReserveHour != null)
            Call_RefreshReserveHour();
    }
    void RefreshReserveHour()//无论何时刷新都更新当前选中的hour
    {
        if (my_reserveHour_index < 0)
            return;
        today_reserve.reserved_hours[my_reserveHour_index] = myHour;
    }
    void ChooseMe()
    {
        if (EntreScene.WrongTime())
        {
            return;
        }
        // A new choice is accepted only while fewer than three slots are filled.
        if (image.color == yellow && blueCount < maxBlueCount)
        {
            ES3Settings cardSetting = new ES3Settings(ES3.EncryptionType.AES, "ES3_PASSWORD_PLACEHOLDER");
            image.color = blue;
            my_reserveHour_index = Mathf.Clamp(blueCount, 0, today_reserve.reserved_hours.Length - 1);

            today_reserve.reserved_hours[my_reserveHour_index] = myHour;
            today_reserve.my_date = DateTime.Now.AddDays(testDay).ToUniversalTime().AddHours(8);
            ES3.Save("today_reserve", today_reserve, cardSetting);
            Debug.Log(today_reserve.my_date.ToShortDateString() + "index: " + my_reserveHour_index + " hour: " + myHour);
            blueCount++;
            // Recomputes blueCount as the first free slot, or 99 when none is left. Example:
            // {9,-2,-3} gives 1, {9,14,20} gives 99.
            for (int i = 0; i < today_reserve.reserved_hours.Length; i++)
            {
                if (today_reserve.reserved_hours[i] < 0)
                {
                    blueCount = i;
                    break;
                }
                else
                {
                    blueCount = 99;
                }
            }
        }
        else if (image.color == blue)
        {
            image.color = yellow;
            my_reserveHour_index = -99;
            // Clearing wipes all three slots, then the broadcast lets every button still blue
            // rewrite its slot; this button has already given up its own. Example: {9,14,20} with
            // 14 cleared becomes {9,-66,20}, and blueCount 1 sends the next choice into slot 1.
            for (int i = 0; i < today_reserve.reserved_hours.Length; i++)
            {
                today_reserve.reserved_hours[i] = -66;
            }
            if (Call_RefreshReserveHour != null)
                Call_RefreshReserveHour();
            today_reserve.my_date = DateTime.Now.AddDays(testDay).ToUniversalTime().AddHours(8);
            ES3.Save("today_reserve", today_reserve, new ES3Settings(ES3.EncryptionType.AES, "ES3_PASSWORD_PLACEHOLDER"));
            for (int i = 0; i < today_reserve.reserved_hours.Length; i++)
            {
                if (today_reserve.reserved_hours[i] == -66)
                {

                    blueCount = i;
                    break;
                }
            }
        }
    }
    void TurnBlue()
    {
        image.color = blue;
        // Used while loading saved choices; unlike ChooseMe it does not save.
        my_reserveHour_index = Mathf.Clamp(blueCount, 0, today_reserve.reserved_hours.Length - 1);
        print(today_date + "index: " + my_reserveHour_index + " hour: " + myHour);
        blueCount++;
    }
}
