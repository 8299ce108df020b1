/*
 * Hides this object when the date of the "today_reserve" record, loaded from ES3 with AES
 * settings, equals today's date, where today is counted as UTC plus eight hours.
 */
using UnityEngine;
using System;
public class NotYetReserveSigh : MonoBehaviour
{
    private void OnEnable()
    {
        ES3Settings settings = new ES3Settings(ES3.EncryptionType.AES, "YOUR_SAVE_ENCRYPTION_PASSWORD");
        if (ES3.KeyExists("today_reserve", settings))
        {
            CardRecord record = ES3.Load<CardRecord>("today_reserve", settings);
            var reserveDay =record.my_date;
            reserveDay = reserveDay.Date;

            var today = DateTime.Now;
            // The reserved date keeps only its date part, while now is shifted first: 20:00 UTC
            // becomes 04:00 the next day, so "today" changes at 16:00 UTC.
            today = today.ToUniversalTime();
            today = today.AddHours(8);
            today = today.Date;
            if (reserveDay == today)
            {
                gameObject.SetActive(false);
            }
        }
    }
}
