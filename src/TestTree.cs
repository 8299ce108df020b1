/*
 * On each enable, spawns a tree from the prefab with the chosen species, a position, and a birth
 * time shifted by hours from now, using layer value 1, without adding it to the saved tree list.
 */
using System;
using UnityEngine;

public class TestTree : MonoBehaviour
{
    public Tree t;
    public Vector3 position;
    public double hours;
    public GameObject tree;
    TreeInfo info;

    void OnEnable()
    {
        info = new TreeInfo(t, DateTime.Now.AddHours(hours), position, 1);
        GameObject go = Instantiate(tree);
        go.GetComponent<TreeSelf>().BeTree(info);
    }
}
