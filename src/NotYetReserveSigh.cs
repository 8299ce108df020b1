using UnityEngine;
using System;
/// <summary>
/// Hides this hint when the saved "today_reserve" record is dated today.
/// </summary>
public class NotYetReserveSigh : MonoBehaviour
{
    private void OnEnable()
    {
        ES3Settings set = new ES3Settings(ES3.EncryptionType.AES, "YOUR_SAVE_ENCRYPTION_PASSWORD");
        if (ES3.KeyExists("today_reserve", set))
        {
            CardRecord record = ES3.Load<CardRecord>("today_reserve", set);
            var a =record.my_date;
            a = a.Date;

            var b = DateTime.Now;
            // Today is counted in UTC+8, so the day changes at 16:00 UTC whatever the device's
            // time zone.
            b = b.ToUniversalTime();
            b = b.AddHours(8);
            b = b.Date;
            if (a == b)
            {
                gameObject.SetActive(false);
            }
        }
    }
}
