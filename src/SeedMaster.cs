/*
 * Keeps the number of seeds per tree species in a static dictionary. It is loaded from an
 * AES-encrypted Easy Save entry in Awake and saved after each change. A first run with no saved
 * entry grants one random seed. AddOneSeed raises AddSeed so seed buttons refresh, while
 * RemoveOneSeed raises no event.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

/// <summary>
/// 保存种子的脚本
/// </summary>
public class SeedMaster : MonoBehaviour
{
    public static SeedMaster instance = null;
    public static Dictionary<Tree, int> all_my_seeds = new Dictionary<Tree, int>();

    public delegate void Dele();
    public static event Dele AddSeed;

    /// <summary>
    /// Guards that make a nested call to the same method, for example from an AddSeed handler,
    /// return at once without changing counts.
    /// </summary>
    bool adding, removing;
    private void Awake()
    {
        if (instance == null)
            instance = this;
        else
            Debug.Log("SeedMaster多余！！！！！！");

        var settings = new ES3Settings(ES3.EncryptionType.AES, "SAVE_PASSWORD_PLACEHOLDER");
        if (ES3.KeyExists("all_my_seeds",settings))
        {
            all_my_seeds = ES3.Load<Dictionary<Tree, int>>("all_my_seeds", settings);
        }
        else
        {
            Debug.Log("赠送一颗种子");
            // Integer Random.Range gives 1 to 9, which is cast to a Tree value for the free seed.
            int r = UnityEngine.Random.Range(1, 10);
            if (r == 10)
                r = 1;
            all_my_seeds.Add((Tree)r, 1);
            ES3.Save("all_my_seeds", all_my_seeds, settings);
        }
    }

    public int HowManySeed(Tree species)
    {
        // Linear scan over the dictionary; a species that was never added yields 0.
        foreach (var pair in all_my_seeds)
        {
            if (pair.Key == species)
                return pair.Value;
        }
        return 0;
    }
    public void AddOneSeed(Tree species)
    {
        if (adding)
            return;
        adding = true;
        if (all_my_seeds.ContainsKey(species))
        {
            all_my_seeds[species]++;
        }
        else
        {
            all_my_seeds.Add(species, 1);
        }
        // Raised before saving, so listeners read the new count before it is written.
        if (AddSeed != null)
            AddSeed();
        var settings = new ES3Settings(ES3.EncryptionType.AES, "SAVE_PASSWORD_PLACEHOLDER");
        ES3.Save("all_my_seeds", all_my_seeds, settings);
        adding = false;
    }
    public void RemoveOneSeed(Tree species)
    {
        if (removing)
            return;
        removing = true;
        // A species not in the dictionary is left unchanged but the dictionary is still saved; a
        // count already at 0 stays 0 and the method returns without saving.
        if (all_my_seeds.ContainsKey(species))
        {
            if (all_my_seeds[species] > 0)
            {
                all_my_seeds[species]--;
            }
            else
            {
                removing = false;
                return;
            }
        }
        var settings = new ES3Settings(ES3.EncryptionType.AES, "SAVE_PASSWORD_PLACEHOLDER");
        ES3.Save("all_my_seeds", all_my_seeds, settings);
        removing = false;
    }
}
