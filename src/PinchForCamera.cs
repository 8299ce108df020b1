/*
 * Pans and zooms the main orthographic camera. A mouse or one-finger drag moves the camera so the
 * grabbed world point stays under the pointer. A two-finger pinch or the scroll wheel changes
 * orthographicSize within zoomOutMin..zoomOutMax. Input is ignored while StopMoveCamera.menusOn is
 * set, and ScreenFit extends Update.
 */
using UnityEngine;

public class PinchForCamera : MonoBehaviour
{
    public float zoomOutMin = 6f;
    [Tooltip("16/9屏最远8.5")]
    public float zoomOutMax = 8f;

    private Vector3 touchStart;

    private Touch touchZero;
    private Touch touchOne;
    private Vector2 touchZeroPrevPos;
    private Vector2 touchOnePrevPos;
    private float prevMagnitude;
    private float currentMagnitude;
    private float difference;

    protected virtual void Update()
    {
        if (StopMoveCamera.menusOn)
        {
            return;
        }

        if (Input.GetMouseButtonDown(0))
        {
            touchStart = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        }

        if (Input.touchCount == 2)
        {
            touchZero = Input.GetTouch(0);
            touchOne = Input.GetTouch(1);

            touchZeroPrevPos = touchZero.position - touchZero.deltaPosition;
            touchOnePrevPos = touchOne.position - touchOne.deltaPosition;

            prevMagnitude = (touchZeroPrevPos - touchOnePrevPos).magnitude;
            currentMagnitude = (touchZero.position - touchOne.position).magnitude;

            // Spreading the fingers gives a positive difference, which zoom subtracts, so the view
            // zooms in. Example: fingers moving 100 pixels further apart shrink the size by 1.
            difference = currentMagnitude - prevMagnitude;

            zoom(difference * .01f);
            // A drag that goes on after the pinch starts from the point now under the finger.
            touchStart = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        }
        else if (Input.GetMouseButton(0))
        {
            // World-space offset from the pointer's current point to where the drag started.
            // Adding it brings the start point back under the pointer.
            Vector3 direction = touchStart - Camera.main.ScreenToWorldPoint(Input.mousePosition);

            Camera.main.transform.position += direction;
        }

        // Runs every frame and gives zero when the wheel is still. Scrolling up is positive and
        // zooms in, the same sign rule as the pinch.
        zoom(Input.GetAxis("Mouse ScrollWheel"));
    }

    void zoom(float increment)
    {
        Camera.main.orthographicSize =
            Mathf.Clamp(Camera.main.orthographicSize - increment, zoomOutMin, zoomOutMax);
    }
}
