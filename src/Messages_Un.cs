/*
 * Data shapes for the ads, announcement and story-plot replies. Each is filled from JSON by
 * LitJson, so field names must match the reply keys.
 */
using System;
using UnityEngine;

[Serializable]
public class AdsContent
{
    public int Id;
    public string Ads;

    public static AdsContent CreateFromJSON(string jsonString)
    {
        return LitJson.JsonMapper.ToObject<AdsContent>(jsonString);
    }
}

[Serializable]
public class TodayAnnounce
{
    /// <summary>
    /// GetWeather also uses this type, parsing Announce as a number.
    /// </summary>
    public string Announce;
    public int Id;

    public static TodayAnnounce CreateFromJSON(string jsonString)
    {
        return LitJson.JsonMapper.ToObject<TodayAnnounce>(jsonString);
    }
}

[Serializable]
public class Letter
{
    public int Id;
    public string Plot;

    public static Letter CreateFromJSON(string jsonString)
    {
        return LitJson.JsonMapper.ToObject<Letter>(jsonString);
    }
}
