/*
 * Tilts and straightens card UI elements with a short animated rotation. Every instance subscribes
 * to the static Rotate and RotateBack events in Awake and unsubscribes in OnDestroy, so CallRotate
 * and CallRotateBack move all live cards at once. actual_angle records the tilt, so a tilted card
 * is not tilted again until it has been straightened.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

//用于卡组的界面中，卡片的旋转效果
public class CardRotate : MonoBehaviour
{
    private RectTransform rect_trans;
    private float actual_angle;
    public delegate void Dele();
	static event Dele Rotate, RotateBack;
    Quaternion originQ;

	void Awake()
    {
        rect_trans = GetComponent<RectTransform>();
        Rotate += Incline;
        RotateBack += Erect;
        originQ = transform.localRotation;

    }

    void OnDestroy()
    {
        Rotate -= Incline;
        RotateBack -= Erect;
    }

    void OnEnable()
    {
        // A card that is enabled again is straightened.
        Erect();
    }

    public static void CallRotate()
    {
		if (Rotate != null)
			Rotate();
    }

    public static void CallRotateBack()
    {
		if (RotateBack != null)
			RotateBack();
	}

	void Update()
    {
        // The A and S keys tilt or straighten only this card.
        if (Input.GetKeyDown("a"))
        {
            Incline();
        }
        else if(Input.GetKeyDown("s"))
        {
            Erect();
        }
    }

    void Incline()
    {
        // Skipped when the card is already tilted (negative angle) or inactive, because a
        // coroutine cannot start on an inactive object.
        if (actual_angle < 0 || !gameObject.activeInHierarchy) return;
        StartCoroutine("RotateTo", -2);
    }

    void Erect()
    {
        if (actual_angle >= 0 || !gameObject.activeInHierarchy) return;
        StartCoroutine("RotateTo", 2);

    }

    IEnumerator RotateTo( float angle)
    {
        // Waits two frames, then checks again that the card is still active.
        yield return null;
        yield return null;

        if (!gameObject.activeInHierarchy)
        {
            yield break;
        }
        
        // When tilt and straighten calls alternate, this moves the recorded angle between 0 and
        // -5.
        if (angle >= 0)
        {
            actual_angle += 5;
        }
        else
        {
            actual_angle -= 5;
        }

        Vector3 direction = new Vector3(0, 0, 0);
        float maxTime = 5;
        // Five frame steps with a clamped Lerp: for angle -2 the steps are 0, -2.4, -4.8, -6 and
        // -6, for a total of -19.2 degrees, and angle 2 turns back by +19.2.
        for (float i = 0; i < maxTime; i++)
        {
            direction.z = Mathf.Lerp(0, angle * 15 / maxTime, i * 2 / maxTime);
            rect_trans.Rotate(direction);
            yield return null;
        }

    }

}
