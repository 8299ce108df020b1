/*
 * Lets a UI RectTransform be panned with one finger and scaled with a two-finger pinch. Update
 * reads the touches each frame unless stopMe is set. A pinch changes localScale through Zoom. A
 * one-finger drag moves anchoredPosition, clamped to bounds that widen with the current scale.
 * OnEnable can restore the position recorded in Awake.
 */
using UnityEngine;
using UnityEngine.UI;

public class Pinch : MonoBehaviour
{
    Vector3 touchStart;
    public bool zoom = true;
    public bool enableReset;
    public bool stopMe;
    public bool moveUpDown = true;
    public bool moveLeftRight = true;
    public float left = -500;
    public float right = 500;
    public float up = 700;
    public float down = -700;
    public float zoomOutMin = 1;
    public float zoomOutMax = 4;
    public float speed = 1;

    private Touch touchZero;
    private Touch touchOne;

    private Vector2 touchZeroPrevPos;
    private Vector2 touchOnePrevPos;

    private float prevMagnitude;
    private float currentMagnitude;
    private float difference;

    private RectTransform rectTrans;
    private Vector3 originTrans;
    private Vector3 scale;

    void Awake()
    {
        rectTrans = GetComponent<RectTransform>();
        // Recorded once, so the reset in OnEnable returns to the position the object had when it
        // woke.
        originTrans = rectTrans.anchoredPosition;
    }

    public void OnEnable()
    {
        if (enableReset)
            rectTrans.anchoredPosition = originTrans;
    }
    private void Update()
    {
        if (stopMe)
            return;
        if (Input.touchCount == 2)
        {
            touchZero = Input.GetTouch(0);
            touchOne = Input.GetTouch(1);

            // Subtracting deltaPosition gives each finger's position in the previous frame.
            touchZeroPrevPos = touchZero.position - touchZero.deltaPosition;
            touchOnePrevPos = touchOne.position - touchOne.deltaPosition;

            prevMagnitude = (touchZeroPrevPos - touchOnePrevPos).magnitude;
            currentMagnitude = (touchZero.position - touchOne.position).magnitude;

            // Positive when the fingers spread and negative when they close; 0 when their distance
            // is unchanged.
            difference = currentMagnitude - prevMagnitude;

            if (zoom)
                Zoom(difference * 0.01f);
        }
        else if (Input.touchCount > 0)
        {
            if (Input.GetTouch(0).phase == TouchPhase.Moved)
            {
                float x = Input.GetTouch(0).deltaPosition.x;
                float y = Input.GetTouch(0).deltaPosition.y;
                if (!moveLeftRight)
                    x = 0;
                if (!moveUpDown)
                    y = 0;
                // The drag is applied first and then clamped, so a drag past the edge stops at the
                // bound rather than being rejected.
                rectTrans.anchoredPosition += new Vector2(x * speed, y * speed);
                Vector2 position = rectTrans.anchoredPosition;
                float scale = transform.localScale.x;
                // Bounds are multiplied by the x scale so a zoomed-in object can be moved further;
                // at scale 2 the default x range becomes -1000 to 1000.
                rectTrans.anchoredPosition = new Vector2(Mathf.Clamp(position.x, left * scale, right * scale), Mathf.Clamp(position.y, down * scale, up * scale));
            }
        }
    }

    void Zoom(float increment)
    {
        // Both x and y get the same increment and the same zoomOutMin to zoomOutMax clamp, and z
        // is fixed at 1.
        transform.localScale = new Vector3(Mathf.Clamp(transform.localScale.x + increment, zoomOutMin, zoomOutMax), Mathf.Clamp(transform.localScale.y + increment, zoomOutMin, zoomOutMax), 1);
    }
}
