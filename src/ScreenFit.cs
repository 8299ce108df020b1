/*
 * Extends the pan/zoom camera with screen-ratio fitting, bounds clamping, a scripted glide to the
 * house and tilt-driven drift. Awake letterboxes screens wider than 16:9 and derives zoomOutMax
 * from the background width. Each Update runs the base input, then either the house glide or the
 * tilt drift, then clamps the position so the view stays inside the background corners. The house
 * tap and the seed panel arrive as events, subscribed in Awake and removed in OnDestroy.
 */
using System;
using UnityEngine;

public class ScreenFit : PinchForCamera
{
    [Tooltip("背景图片的端点")]
    public Transform bg_leftDown;
    [Tooltip("背景图片的端点")]
    public Transform bg_rightUp;

    public Transform realHouse;

    public GameObject menu;

    /// <summary>
    /// Height over width: the standard size gives 2688/1242 ≈ 2.16, and values under 16/9 ≈ 1.78
    /// mean a wider screen.
    /// </summary>
    public static float screenRate;
    public static float standardWidth = 1242; public static float standardHeight = 2688;
    public static float maxSlimRate = 2.17f; public static float minWideRate = 16f/9f;

    public float gravitySpeed = 10;
    /// <summary>
    /// A static switch that stops the tilt drift.
    /// </summary>
    public static bool allowGravity = true;
    private Vector3 lastPosition = Vector3.zero;
    private Vector3 dir = Vector3.zero;

    private Transform house;
    private float halfY;
    private float halfX;
    private float x;
    private float y;

    private bool moveToHouse;

    private void Awake()
    {
        // The float cast avoids integer division. The value is set before FitCamera, which reads
        // it.
        screenRate = (float)Screen.height / Screen.width;
        
        FitCamera();

        house = transform.Find("housePosition");

        HouseMenu.TapHouse += MoveToHouse;
        SeedPanel.SeedPanelOn += Farthest;
    }

    void OnDestroy()
    {
        HouseMenu.TapHouse -= MoveToHouse;
        SeedPanel.SeedPanelOn -= Farthest;
    }

    protected override void Update()
    {
        base.Update();

        if (moveToHouse)
        {
            // The glide finishes once the squared distance falls under 0.1, about 0.32 units.
            if (Vector3.SqrMagnitude(realHouse.position - house.position) < .1f)
            {
                FinishMoveToHouse();
            }

            // Moves by 4x the remaining offset per second, so it slows as it nears. Moving by
            // realHouse minus the child marker's position brings the marker onto the house.
            transform.Translate((realHouse.position - house.position) * Time.deltaTime * 4);
        }
        else
        {
            CameraGravity();
        }

        ClampCamera();

        // The glide also ends when clamping holds the position still, since the view cannot always
        // centre the house.
        if (moveToHouse)
        {
            if (lastPosition == transform.position)
            {
                FinishMoveToHouse();
            }
            lastPosition = transform.position;
        }
    }

    //对应屏幕比大于16:9
    void FitCamera()
    {
        float screenRate;

        if (ScreenFit.screenRate < minWideRate)
        {
            // Viewport width that keeps a 9:16 picture. Example: 1600x2000 gives 2000*0.5625/1600
            // ≈ 0.703, so the rect starts at x ≈ 0.148 and is centred.
            float rate = Screen.height * .5625f / Screen.width;
            float newX = (1 - rate) / 2;
            Camera.main.rect = new Rect(newX, 0, Screen.height * .5625f / Screen.width, 1);
        }
        
        if (ScreenFit.screenRate < minWideRate)
        {
            screenRate = minWideRate;
        }
        else
        {
            screenRate = (float)Screen.height / Screen.width;
        }
        // The largest size whose half-width fits the background: half-width is size/ratio, so size
        // = ratio*width/2, less a 0.2 margin. Example: width 10 at ratio 2 gives 9.8.
        zoomOutMax = .5f * screenRate * (bg_rightUp.position.x - bg_leftDown.position.x) - .2f;
    }

    void ClampCamera()
    {
        halfY = Camera.main.orthographicSize;
        if (ScreenFit.screenRate < minWideRate)
        {
            // Letterboxed screens show a 9:16 view, so the half-width follows that ratio rather
            // than the device's.
            halfX = halfY * 9 / 16;
        }
        else
        {
            halfX = halfY * Screen.width / Screen.height;
        }

        x = Mathf.Clamp
            (transform.position.x, bg_leftDown.position.x + halfX, bg_rightUp.position.x - halfX);
        y = Mathf.Clamp
            (transform.position.y, bg_leftDown.position.y + halfY, bg_rightUp.position.y - halfY);
        
        transform.position = new Vector3(x, y, -10);

        //weak width
        if (bg_leftDown.position.x + halfX >= bg_rightUp.position.x - halfX)
        {
            // zoomOutMax drops by 0.2 on each frame this holds. The base Update's zoom call then
            // clamps the size to the lowered maximum.
            zoomOutMax -= .2f;
        }
    }

    void Farthest()
    {
        // Jumps straight by the house offset, widens to the maximum size, then clamps at once.
        transform.Translate(realHouse.position - house.position);
        Camera.main.orthographicSize = zoomOutMax;
        ClampCamera();
    }

    void MoveToHouse()
    {
        if (moveToHouse)
        {
            return;
        }

        moveToHouse = true;
        // The glide ends after one second even if it is not close yet. The guard in
        // FinishMoveToHouse makes a second finish do nothing.
        Invoke("FinishMoveToHouse", 1);
    }

    void FinishMoveToHouse()
    {
        if (!moveToHouse)
        {
            return;
        }

        moveToHouse = false;
        // The menu opens only after the camera stops moving.
        menu.SetActive(true);
    }

    void CameraGravity()
    {
        if (!allowGravity)
        {
            return;
        }

        if (StopMoveCamera.menusOn)
        {
            return;
        }

        if (Input.GetMouseButton(0))
        {
            return;
        }

        // Small tilts are ignored: the sum of absolute x and y acceleration must reach 0.2.
        if (Mathf.Abs(Input.acceleration.x) + Mathf.Abs(Input.acceleration.y) < .2f)
        {
            return;
        }

        dir.x = -Input.acceleration.x;

        // For y between -0.9 and -0.4, dir.y keeps last frame's value, already multiplied by that
        // deltaTime, so vertical drift dies out.
        if (Input.acceleration.y > -.4f || Input.acceleration.y < -.9f)
        {
            // Any y above -0.4 ends up negative, moving down; only tilting past -0.9 gives upward
            // motion.
            dir.y = Input.acceleration.y;

            if (Input.acceleration.y < -.9f)
            {
                // Example: y = -1 gives (10-9)*0.2 = 0.2, and the push grows the further the
                // device tilts back.
                dir.y = -10 * dir.y - 9;
                dir.y *= .2f;
            }
            else if (dir.y > 0)
            {
                dir.y *= -1f; //反向
            }
            else
            {
                dir.y *= .5f; //变小
            }
        }

        if (dir.sqrMagnitude > 1)
        {
            // Caps the speed at gravitySpeed units per second.
            dir.Normalize();
        }

        dir *= Time.deltaTime;

        // Predicted position, used to slow down near the right and top edges before moving; the
        // clamp handles the left and bottom.
        Vector3 tempPos = this.transform.position + dir * gravitySpeed;

        if (dir.x > 0)
        {
            // Example: with gravitySpeed 10 at full tilt, rightward speed is 5 units/s. It is
            // halved again within 2.5 units of the right limit and stopped within 1.5.
            dir.x *= .5f; //慢一半稳妥

            if (tempPos.x > bg_rightUp.position.x - halfX - 1.5f)
            {
                dir.x = 0;
            }
            else if (tempPos.x > bg_rightUp.position.x - halfX - 2.5f)
            {
                dir.x *= .5f;
            }
        }
        
        if (dir.y > 0)
        {
            //在更高时：白天最多，黑夜少一点
            if (TimeOnHill.day && tempPos.y > bg_rightUp.position.y - halfY - 6)
            {
                // By day, upward drift stops 6 units below the top limit. At night it only halves
                // there, and the clamp stops it.
                dir.y = 0;
            }
            else if (tempPos.y > bg_rightUp.position.y - halfY - 8)
            {
                dir.y *= .5f; //变小
            }
            else if (tempPos.y > bg_rightUp.position.y - halfY - 10)
            {
                dir.y *= .8f;
            }
        }

        transform.Translate(dir * gravitySpeed);
    }
}
