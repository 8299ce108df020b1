/*
 * JSON-mapped server time holding a day string and a time string. Helpers reformat the day as
 * year/month/day without leading zeros and pull out the hour field. StandardDay returns "n" for
 * any Day without a dash, which covers the "n" and "x" markers GetDataFromServer stores.
 */
using System;
using UnityEngine;


[Serializable]
public class Clock
{
    //标准化日期 yyyy-mm-dd
    public string Day;

    //hh:mm:ss 时分秒
    public string Time;

    public static Clock CreateFromJSON(string jsonString)
    {
        return JsonUtility.FromJson<Clock>(jsonString);
    }

    public Clock(string day, string time)
    {
        Day = day;
        Time = time;
    }

    public string StandardDay()
    {
        if (!Day.Contains("-"))
        {
            return "n";
        }

        string[] date_num = Day.Split('-');
        // Example: the parts "Y", "03", "07T" become "Y/3/7", and the trailing T on the day part
        // is removed.
        date_num[1] = date_num[1].TrimStart('0');
        date_num[2] = date_num[2].TrimStart('0');
        date_num[2] = date_num[2].TrimEnd('T');

        return date_num[0] + "/" + date_num[1] + "/" + date_num[2];
    }

    public string Hour()
    {
        if (!Time.Contains(":"))
        {
            Debug.Log(Time);
        }

        // If Time has no colon, the whole Time string is returned as the hour.
        return Time.Split(':')[0];
    }
}
