/*
 * Presses the attached Button when a downward slide is reported through Slide.SlideDown. A
 * direction other than down subscribes to nothing, so such a button never responds.
 */
using UnityEngine;
using UnityEngine.UI;

public class SlidePushButton : MonoBehaviour
{
    public enum Direction { none, left, right, up, down }
    public Direction slideDirection;

    Button button;
    Selectable b;
    void Start()
    {
        button = GetComponent<Button>();
        switch (slideDirection)
        {
            case Direction.down:
                Slide.SlideDown += Click;
                break;
        }
    }

    void OnDestroy()
    {
        Slide.SlideDown -= Click;
    }

    void Click()
    {
        //只在主要朝此方向滑动、且按钮可见可按时按下
        if (Mathf.Abs(Slide.distance.y) <= Mathf.Abs(Slide.distance.x)) return;
        // Inactive or non-interactable buttons ignore the slide.
        if (isActiveAndEnabled && button.interactable) button.onClick.Invoke();
    }
}
