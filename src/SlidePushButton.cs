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

    void Click()
    {

    }
}
