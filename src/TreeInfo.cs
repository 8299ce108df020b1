/*
 * Holds the data for one planted tree: species, birth time, a random uniform scale, world
 * position, sorting layer value and remaining days of life. After construction only AddLife
 * changes it.
 */
using System;
using UnityEngine;

public class TreeInfo
{
    public Tree Species { get; private set; }
    public DateTime Birthday { get; private set; }
    public Vector3 Scale { get; private set; }
    public Vector3 Position { get; private set; }
    public int LayerValue { get; private set; }
    public double LeftDay { get; private set; }

    public TreeInfo(Tree tree, DateTime birth, Vector3 position, int value)
    {
        Species = tree;
        Birthday = birth;
        // One factor between 1 and 1.2 is used for both x and y, so trees differ slightly in size
        // without distortion.
        float s=UnityEngine.Random.Range(1f, 1.2f);
        Scale = new Vector3(s, s, 1);
        Position = position;
        LayerValue = value;
        // Every new tree starts with 10 days left.
        LeftDay = 10;
    }
    public void AddLife(int days)
    {
        LeftDay += days;
    }
}
