/*
 * Decides from the system clock's hour whether it is night, sunrise, day or sunset, and switches
 * the night overlays, the stars and the sunrise object to match. It publishes the result in the
 * static day and sunRiseOrSeting flags and raises SunRise or SunSet at a transition, which
 * NightTeinte listens to. The day flag is saved next to today's date, so reopening on the same day
 * remembers whether the sunrise or sunset has already played. DayOrNight runs once in Awake and
 * then every 4000 frames.
 */
using UnityEngine;

public class TimeOnHill : MonoBehaviour
{
    public GameObject[] nights;
    public GameObject sunrise_set;
    public GameObject star;
    public float sunrise = 6, sunset = 18;
	public static bool day;
	public static bool sunRiseOrSeting;

	string today_timeOnHill;

    public delegate void Dele();
    public static event Dele SunRise;
    public static event Dele SunSet;

    void Awake()
    {
		today_timeOnHill = System.DateTime.Now.ToShortDateString();

		ES3Settings settings = new ES3Settings(ES3.EncryptionType.AES, "YOUR_ENCRYPTION_PASSWORD");
		// On the same date the saved day flag is restored; otherwise only the new date is saved,
		// and day keeps its current static value.
		if (ES3.KeyExists("today_timeOnHill") && ES3.Load<string>("today_timeOnHill", settings) == today_timeOnHill)
		{   //同一天打开的不用记录存档，依靠时区判断是白天还是夜晚
			day = ES3.Load<bool>("today_timeOnHill_day", settings);
		}
		else
		{   //存档并不是今天的
			ES3.Save<string>("today_timeOnHill", today_timeOnHill, settings);
		}

		DayOrNight();
	}

	void Update()
	{
		if (Time.frameCount % 4000 == 0)
		DayOrNight();
	}

	void OnEnable()
    {

	}

    void DayOrNight()
    {
        int hour = System.DateTime.Now.Hour;

        // hour is a whole number, so with the default values 0–5 is night, 6 is sunrise, 7–17 is
        // day, 18 is sunset and 19–23 is night.
        if (hour < sunrise)     //夜
        {
            print("晚上");
			sunRiseOrSeting = false;
            Night();
            day = false;
        }
        else if(hour == sunrise && !day)            // 日出
        {
            print("日出");
			sunRiseOrSeting = true;
			if (SunRise != null) SunRise();
			
            foreach (var night in nights)
            {
				if (night.activeInHierarchy)
					break;
				night.GetComponent<SpriteAutoFade>().appearAtOnce = true;
                night.SetActive(true);
            }
            // Needs at least two entries in nights; the second is hidden at once, the rest fade
            // out after 1 s, and the sunrise object appears after 17 s.
            nights[1].SetActive(false);
            star.GetComponent<SpriteAutoFade>().appearAtOnce = true;
            star.SetActive(true);
            star.GetComponent<SpriteAutoFade>().FadeOff();
            
            Invoke("NightOff", 1);
            Invoke("SunriseOrSet", 17);
            
            day = true;
        }
        else if (hour < sunset)    //白天
        {
            day = true;
			sunRiseOrSeting = false;
			print("白天"); 
        }
        else if(hour == sunset && day)            //日落
        {
            print("日落");
            day = false;

			if (SunSet != null) SunSet();

			sunRiseOrSeting = true;
			foreach (var night in nights)
            {
                night.GetComponent<SpriteAutoFade>().appearAtOnce = false;
                night.SetActive(true);
            }
            SunriseOrSet();
            Invoke("StarsON", 20);
        }
        else
        {
            day = false;
			sunRiseOrSeting = false;
			print("晚上");
			Night();
        }

		ES3Settings settings_ = new ES3Settings(ES3.EncryptionType.AES, "YOUR_ENCRYPTION_PASSWORD");
        // Saving on every call keeps the stored flag current for the same-day check in Awake.
        ES3.Save("today_timeOnHill_day", day, settings_);
	}

    void Night()
    {
		foreach (var night in nights)
		{
			// Stops at the first overlay that is already active and leaves the entries after it
			// unchanged.
			if (night.activeInHierarchy)
				break;
			night.GetComponent<SpriteAutoFade>().appearAtOnce = true;
			night.SetActive(true);
		}
		star.GetComponent<SpriteAutoFade>().appearAtOnce = true;
		star.SetActive(true);
    }

    void NightOff()
    {
        foreach (var night in nights)
        {
            night.GetComponent<SpriteAutoFade>().FadeOff();
        }
    }

    void SunriseOrSet()
    {
        sunrise_set.SetActive(true);
    }

    void StarsON()
    {
        star.GetComponent<SpriteAutoFade>().appearAtOnce = false;
        star.SetActive(true);
    }
}
