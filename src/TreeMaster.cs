/*
 * Loads the saved tree list in Awake, and in Start spawns a tree for each saved entry, one per
 * frame after a half-second delay, then sets MoveBg.treesHaveBeenPlanted. While spawning it counts
 * trees per species in sameTrees. It also picks the oldest tree over four days old as oldestTree.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TreeMaster : MonoBehaviour
{
    [Tooltip("标准树组件，用于生成各种树")]
    public GameObject childTree;

    private int minAgeForSheshen=4;
    /// <summary>
    /// Age in minutes of the oldest candidate found so far, starting at 0.
    /// </summary>
    private double minute_age;

    public static List<TreeInfo> all_my_trees = new List<TreeInfo>();
    public static Dictionary<Tree, int> sameTrees = new Dictionary<Tree, int>();
    public static TreeInfo oldestTree = null;
    public static TreeSelf sheShen = null;

    private void Awake()
    {
        var settings = new ES3Settings(ES3.EncryptionType.AES, "SAVE_PASSWORD_PLACEHOLDER");
        // Without a saved entry the static list keeps whatever it already holds.
        if (ES3.KeyExists("all_my_trees", settings))
            all_my_trees = ES3.Load<List<TreeInfo>>("all_my_trees", settings);
    }

    void Start()
    {
        if (all_my_trees.Count > 0)
            StartCoroutine("PlantAllTrees");
        else
            MoveBg.treesHaveBeenPlanted = true;
    }
    IEnumerator PlantAllTrees()
    {
        yield return new WaitForSeconds(0.5f);
        if (all_my_trees == null)
        {
            MoveBg.treesHaveBeenPlanted = true;
            yield break;
        }
        foreach (var info in all_my_trees)
        {
            GameObject tree = Instantiate(childTree);
            tree.GetComponent<TreeSelf>().BeTree(info);

            FindOldestTree(info);
            CountSameTree(info.Species);

            // Yielding here spreads instantiation over frames, one tree per frame.
            yield return null;
        }
        MoveBg.treesHaveBeenPlanted = true;
    }

    private void CountSameTree(Tree species)
    {
        if (sameTrees.ContainsKey(species))
        {
            sameTrees[species]++;
        }
        else
        {
            sameTrees.Add(species, 1);
        }
    }

    void FindOldestTree(TreeInfo info)
    {
        TimeSpan age = DateTime.Now - info.Birthday;
        // Trees four days old or younger are never candidates; for example, trees aged 3, 5 and 7
        // days give the 7-day one.
        if (age.TotalDays > minAgeForSheshen)
        {
            if (age.TotalMinutes > minute_age)
            {
                minute_age = age.TotalMinutes;
                oldestTree = info;
            }
        }
    }
}
