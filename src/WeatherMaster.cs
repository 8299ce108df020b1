/*
 * Decides the day's weather and drives clouds, rain and the rainbow. Start waits for server
 * numbers and loads the saved record, then WhatWeather picks the weather from test mode, today's
 * saved record, the server value or the sum of six numbers. Rain is held until stopRainTime, and
 * then GoToSunny may open a morning or evening rainbow. GoToSunny saves the outcome and raises
 * CloudsGoAway so clouds fade and rain stops.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WeatherMaster : MonoBehaviour
{
    bool test;
    public Weather testW;
    public static WeatherMaster instance;
    public GameObject[] rain;
    public GameObject[] cloud;
    public GameObject rainbow;


    public TimeOnHill timeOnHill;

    public Transform rainbow_dayPos; //极早彩虹时有时无的位置

    public int stopRainTime = 6;


    public delegate void Dele();
    /// <summary>
    /// Raised only in GoToSunny, and the clouds and rain makers subscribe to it.
    /// </summary>
    public static Dele CloudsGoAway;

    int[] weatherNumber = { 1 }; //计算天气的数字数组

    Weather today_weather;//今日的天气

    /// <summary>
    /// Stored as today's short date, ';' and the integer value of a Weather.
    /// </summary>
    string saveTodayWeather = "";

    bool moringRainbow;
    bool afternoonRainbow;

    IEnumerator Start()
    {
        // The first instance becomes the singleton, and later ones only log and still run.
        if (instance == null) instance = this;
        else Debug.Log("天气多余！！！！！！");
        if (test)
        {
            Debug.Log("测试天气！！！！！！！！！！！！！！！！！！！");
        }
        else
        {
            //等待今日的卡牌与天气
            int wait = 0;
            // Waits for the six numbers and the server's weather coroutine, for at most
            // normalWaitFrame + 1 frames.
            while (GetDataFromServer.sixTreeSpecies == null || (GetDataFromServer.instance != null && GetDataFromServer.instance.weaCoro))
            {
                if (++wait > GetDataFromServer.normalWaitFrame + 1) break;
                yield return null;
            }
            weatherNumber = GetDataFromServer.sixTreeSpecies;
            // Without exactly six numbers, no weather is chosen and no objects are activated.
            if (weatherNumber == null || weatherNumber.Length != 6) yield break;
        }

        ES3Settings setting = new ES3Settings(ES3.EncryptionType.AES, "ENCRYPTION_PASSWORD_PLACEHOLDER");
        if (ES3.KeyExists("saveTodayWeather", setting)) saveTodayWeather = ES3.Load<string>("saveTodayWeather", setting);
        WhatWeather();
    }

    /// <summary>
    /// 判断今天的天气
    /// </summary>
    void WhatWeather()
    {
        if (test)
        {
            today_weather = testW;
        }
        else if (saveTodayWeather.StartsWith(System.DateTime.Now.ToShortDateString() + ";"))
        {
            string[] str = saveTodayWeather.Split(';');
            if (str.Length == 2 && str[0] == System.DateTime.Now.ToShortDateString())
            {
                Debug.Log("读取今日天气！ " + str[1]);
                int wn = 0;
                // If parsing fails, wn stays 0, so the weather becomes (Weather)0.
                int.TryParse(str[1], out wn);
                today_weather = (Weather)wn;
                if (today_weather == Weather.rainbow_mor)
                {
                    moringRainbow = true;
                    Rainbow();
                }
                else if (today_weather == Weather.rainbow_aft)
                {
                    afternoonRainbow = true;
                    Rainbow();
                }
            }
        }
        else if (GetDataFromServer.weatherNum > 0)
        {
            today_weather = (Weather)GetDataFromServer.weatherNum;
        }
        else
        {
            // For example, {3,5,7,2,9,1} sums to 27, and 27 % 10 = 7 gives rain. Digits not listed
            // leave today_weather as it was.
            int num = 0;
            foreach (int i in weatherNumber)
            {
                num += i;
            }
            int wea = num % 10;
            Debug.Log("今日天气：" + wea);

            switch (wea)
            {
                case 1:
                    today_weather = Weather.rain; break;
                case 2:
                    today_weather = Weather.rain; break;
                case 6:
                    today_weather = Weather.rain; break;
                case 7:
                    today_weather = Weather.rain; break;
                case 5:
                    today_weather = Weather.cloud; break;
                case 4:
                    today_weather = Weather.cloud; break;
            }
            // For a sum of 27, 27 % 24 = 3, so rain stops at hour 3. A remainder of 0 is raised to
            // 1.
            stopRainTime = Mathf.Clamp(num % 24, 1, 23);
        }

        if (today_weather == Weather.rain)
        {
            int hour = System.DateTime.Now.Hour;
            // Rain past its stop hour becomes sun and activates no rain objects.
            if (hour > stopRainTime)//若超过
            {
                today_weather = Weather.sun;
            }
            else if (hour == stopRainTime) Invoke("GoToSunny", 10f);//即将
            else StartCoroutine(WaitUntilRainStop());
        }


        // Only cloud and rain activate objects here, and the rainbow is shown separately.
        switch (today_weather)
        {
            case Weather.cloud: foreach (GameObject item in cloud) { item.SetActive(true); }
                break;
            case Weather.rain: foreach (GameObject item in rain) { item.SetActive(true); }
                break;
        }
    }

    IEnumerator WaitUntilRainStop()
    {
        while (System.DateTime.Now.Hour < stopRainTime)
        {
            // Rechecks the hour every 66 seconds.
            yield return new WaitForSeconds(66f);
        }
        GoToSunny();
    }

    /// <summary>
    /// 阳光乍现
    /// </summary>
    public void GoToSunny()
    {
        if (today_weather == Weather.rain)
        {
            MorningOrNightRainbow();
        }

        // When no rainbow is allowed, sun is saved for today, and Rainbow has already saved any
        // rainbow record.
        if (!AllowRainbow())
        {
            today_weather = Weather.sun;
            saveTodayWeather = System.DateTime.Now.ToShortDateString() + ";" + (int)Weather.sun;
            ES3Settings setting = new ES3Settings(ES3.EncryptionType.AES, "ENCRYPTION_PASSWORD_PLACEHOLDER");
            ES3.Save<string>("saveTodayWeather", saveTodayWeather, setting);
        }
        if (CloudsGoAway != null) CloudsGoAway();
    }

    /// <summary>
    /// 早晚是否有彩虹
    /// </summary>
    void MorningOrNightRainbow()
    {
        int hour = System.DateTime.Now.Hour;
        // With sunrise 6 and sunset 18, hours before 8 mark a morning rainbow and hours from 16
        // mark an evening one.
        if (hour < timeOnHill.sunrise + 2)
        {
            //早彩虹
            moringRainbow = true;
        }
        else if (hour >= timeOnHill.sunset - 2)
        {
            afternoonRainbow = true;
        }
        Rainbow();
    }

    void Rainbow()
    {
        if (!AllowRainbow()) return;

        if (today_weather == Weather.rain)
        {
            // A rainbow that follows rain fades in, while one restored from the saved record keeps
            // the component's own setting.
            rainbow.GetComponent<SpriteAutoFade>().appearAtOnce = false;
            if (moringRainbow)
            {
                saveTodayWeather = System.DateTime.Now.ToShortDateString() + ";" + (int)Weather.rainbow_mor;
            }
            else if (afternoonRainbow)
            {
                saveTodayWeather = System.DateTime.Now.ToShortDateString() + ";" + (int)Weather.rainbow_aft;
            }
            ES3Settings setting = new ES3Settings(ES3.EncryptionType.AES, "ENCRYPTION_PASSWORD_PLACEHOLDER");
            ES3.Save<string>("saveTodayWeather", saveTodayWeather, setting);
        }

        rainbow.SetActive(true);

        StartCoroutine(RainbowCheck());
    }

    /// <summary>
    /// Returns false at night. The morning window runs from sunrise to sunrise + 2 and also moves
    /// the rainbow to rainbow_dayPos, and the evening window runs from sunset − 2 to sunset.
    /// </summary>
    bool AllowRainbow()
    {
        int hour = System.DateTime.Now.Hour;
        if (!TimeOnHill.day) return false;
        if (moringRainbow && hour < timeOnHill.sunrise + 2 && hour >= timeOnHill.sunrise)
        {
            rainbow.transform.position = rainbow_dayPos.position;
            return true;
        }
        else if (afternoonRainbow && hour < timeOnHill.sunset && hour >= timeOnHill.sunset - 2)
        {

            return true;
        }
        else return false;
    }

    IEnumerator RainbowCheck()
    {
        // Checks once a minute. A morning rainbow ends at sunrise + 2, and an evening one lasts
        // until night, then fades out.
        while (TimeOnHill.day)
        {
            yield return new WaitForSeconds(1 * 60);
            if (moringRainbow)
            {
                if (System.DateTime.Now.Hour >= timeOnHill.sunrise + 2) break;
            }
        }

        SpriteAutoFade sp = rainbow.GetComponent<SpriteAutoFade>();
        sp.appearAtOnce = false;
        sp.FadeOff();
    }
    void Update()
    {
    }


}
