/*
 * Detects swipes of the first touch and raises direction events. Update records the start position
 * and time on Began and recomputes the average velocity on each Moved frame. On Ended it tests the
 * stored speed and distance, and a swipe that passes raises one vertical and one horizontal event.
 * speed and distance are static so other scripts can read the latest swipe.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class Slide : MonoBehaviour
{
    public float startTime; //记录滑动开始的时间
    public float diffTime; //记录滑动的时间
    public Vector2 startPos;
    public Vector2 speed_check; //返回的速度
    public static Vector2 speed; //返回的速度
    public static Vector2 distance;

    public delegate void Dele();
    public static event Dele SlideToRight, SlideToLeft, SlideUp, SlideDown;

    void Start()
    {

    }

    void Update()
    {
        if (Input.touchCount > 0)
        {
            Touch touch0 = Input.GetTouch(0);
            if (touch0.phase == TouchPhase.Began)
            {
                startPos = touch0.position;
                speed_check = Vector2.zero;
                startTime = Time.time;
            }
            if (touch0.phase == TouchPhase.Moved)
            {
                diffTime = Time.time - startTime;
                // Measured from the touch start, so speed is the average over the whole swipe, not
                // the last frame's motion.
                distance = touch0.position - startPos;
                if (diffTime != 0)
                {
                    speed_check = distance / diffTime; //记录下速度
                }
            }
            if (touch0.phase == TouchPhase.Ended)
            {
                // speed still holds the previous frame's value here; the thresholds require a
                // squared speed above 2 and a distance above 10 pixels.
                if (Vector2.SqrMagnitude(speed) > 2 && Vector2.SqrMagnitude(distance) > 100)
                {
                    // Zero y counts as down and zero x as left, so each accepted swipe fires
                    // exactly one event of each pair; for example speed (300, -20) raises
                    // SlideDown and SlideToRight.
                    if (speed.y > 0)
                    {
                        if(SlideUp!=null) SlideUp();
                    }
                    else
                    {
                        if (SlideDown != null) SlideDown();
                    }
                    if (speed.x > 0)
                    {
                        if (SlideToRight != null) SlideToRight();
                    }
                    else
                    {
                        if (SlideToLeft != null) SlideToLeft();
                    }
                }
            }
        }
        else if (Input.touchCount == 0)
        {
            // With no touches speed becomes zero in that same frame, while distance keeps its last
            // value.
            speed_check = Vector2.zero;
        }

        //将触屏检测阶段记录的速度放到speed中返回;
        //因为执行到这段代码已经过了Update检测阶段，所以会记录此时是否有滑屏操作发生。
        speed = speed_check;
    }
}
