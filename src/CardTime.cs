/*
 * Builds the request body for a card lookup. It holds one Body per requested hour, and each Body
 * carries the day after the given date as a zero-padded year-month-day string. GetDataFromServer
 * serializes it with LitJson and posts it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class CardTime
{
    public Body[] Time;

    public CardTime(DateTime date, params int[] hours)
    {
        List<Body> list = new List<Body>();

        foreach (int h in hours)
        {
            list.Add(new Body(date, h));
        }

        // Hours keep their given order, and passing no hours gives an empty array.
        Time = list.ToArray();
    }

    public class Body
    {
        public string Day; //日期的Today，这样显示的才是现在，然后今天的19点就是明天的19点
        public int Hour;

        public Body(DateTime date, int hour)
        {
            Day = DateToTomorrowString(date);

            Hour = hour;
        }

        private string DateToTomorrowString(DateTime date)
        {
            // AddDays rolls months and years over, so the last day of a month yields day 01 of the
            // next month.
            DateTime tomorrow = date.AddDays(1);

            string _year = tomorrow.Year.ToString();
            string _month;
            // Single-digit values get a leading 0, e.g. month 3 becomes "03", so every result has
            // the same fixed width.
            if (tomorrow.Month < 10)
            {
                _month = "0" + tomorrow.Month.ToString();
            }
            else
            {
                _month = tomorrow.Month.ToString();
            }
            string _day;
            if (tomorrow.Day < 10)
            {
                _day = "0" + tomorrow.Day.ToString();
            }
            else
            {
                _day = tomorrow.Day.ToString();
            }

            return _year + "-" + _month + "-" + _day;
        }
    }
}
