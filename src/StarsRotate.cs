/*
 * Turns the star field about its z axis by 0.2507 degrees for each minute elapsed since a fixed
 * start time, about 361 degrees per day; setting reflet reverses the direction.
 */
using System;
using UnityEngine;

public class StarsRotate : MonoBehaviour
{
    DateTime start = new DateTime(2020, 1, 25, 22, 32, 0);//第一次启动时的时间
    float speed = 0.2507f; //每分钟0.2507度
    public bool reflet = false;

    private void Start()
    {
        if (reflet)
        {
            speed = -speed;
        }
        transform.Rotate(((float)(DateTime.Now - start).TotalMinutes * speed) % 360 * Vector3.forward, Space.Self);
    }

    void Update()
    {
        if (Time.time != 0)
        {
            // Every 3600 frames the rotation is reset and worked out again from the clock, so the
            // angle is set outright rather than added to the previous one.
            if (Time.frameCount % 3600 == 0)
            {
                transform.rotation = Quaternion.identity;
                transform.Rotate(((float)(DateTime.Now - start).TotalMinutes * speed) % 360 * Vector3.forward, Space.Self);
            }
        }
        
    }

}
