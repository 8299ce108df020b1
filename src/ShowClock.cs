/*
 * Writes today's date in the current culture's short date format into the assigned Text once, at
 * Start.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ShowClock : MonoBehaviour
{
    public Text text;
    void Start()
    {
        text.text = DateTime.Now.ToShortDateString();
    }

    void Update()
    {

    }
}
