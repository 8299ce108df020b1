/*
 * Holds the player's item counts in a static dictionary saved with ES3 under the key
 * "all_my_objects" with AES settings. Start registers the first instance and loads any saved
 * dictionary. AddObject and RemoveObject change one count, save the whole dictionary and raise
 * ObjectsChange so listeners such as LongerDayButton refresh. RemoveObject acts only while
 * beUsedObject is set.
 */
using System.Collections.Generic;
using UnityEngine;
/// <summary>
/// 海拜自家控制显示各物体数量,木板take控制,longerdaysbutton.cs读取
/// </summary>
public class ObjectsMaster : MonoBehaviour
{
    public static ObjectsMaster instance = null;              // ObjectsMaster的单例

    /// <summary>
    /// Static, so the counts persist across scene loads in a session; Start replaces them with the
    /// saved copy when one exists.
    /// </summary>
    public static Dictionary<Objects, int> all_my_objects = new Dictionary<Objects, int>();

    public static Objects beUsedObject = Objects.none;

    /// <summary>
    /// 临死前松果帮你
    /// 棋盘界面后向100种子分享一个木板
    /// </summary>
    public static bool mrf_gift = false;

    public delegate void Dele();
    public static event Dele ObjectsChange;

    void Start()
    {
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            Debug.Log("ObjectsMaster重复！！！！！");
        }

        if (mrf_gift)
        {
            Debug.Log("白送礼物？！！");
        }
        ES3Settings settings = new ES3Settings(ES3.EncryptionType.AES, "ES3_PASSWORD_PLACEHOLDER");
        if (ES3.KeyExists("all_my_objects", settings))
        {
            all_my_objects = ES3.Load<Dictionary<Objects, int>>("all_my_objects", settings);
        }
    }

    public void AddObject(Objects obj)
    {
        if (all_my_objects.TryGetValue(obj, out int value))
        {
            // Video is capped at five: at 5 or more, AddObject returns without saving or raising
            // the event.
            if (obj == Objects.Video)
            {
                if (value >= 5) return;
            }
            all_my_objects[obj] += 1;
        }
        else
        {
            // A new key starts at 1.
            all_my_objects.Add(obj, 1);
        }

        ES3Settings settings = new ES3Settings(ES3.EncryptionType.AES, "ES3_PASSWORD_PLACEHOLDER");
        ES3.Save<Dictionary<Objects, int>>("all_my_objects", all_my_objects, settings);

        if (ObjectsChange != null)
        {
            ObjectsChange();
        }
    }

    public void RemoveObject(Objects obj)
    {
        //LongerDayButton时调用的，其他地方不会调我，只有nope
        if (beUsedObject == Objects.none) return;
        // An absent key or a count of 0 or less changes nothing and raises no event.
        if (all_my_objects.TryGetValue(obj, out int value))
        {
            if (value <= 0) return;
            if (obj == Objects.BirdSongs)
            {
                // BirdSongs are spent fifty at a time, and never below zero, e.g. 30 becomes 0.
                all_my_objects[obj] = Mathf.Max(0, value - 50);
            }
            else
            {
                // Every item other than BirdSongs drops by one per call.
                all_my_objects[obj] -= 1;
            }
            ES3Settings settings = new ES3Settings(ES3.EncryptionType.AES, "ES3_PASSWORD_PLACEHOLDER");
            ES3.Save<Dictionary<Objects, int>>("all_my_objects", all_my_objects, settings);
            if (ObjectsChange != null)
            {
                ObjectsChange();
            }
        }
    }
}
