/*
 * Shows the count of one item from ObjectsMaster.all_my_objects in a child Text and hides its own
 * GameObject while the count is below one. It refreshes in Start and on every ObjectsChange event.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShowObjectNum : MonoBehaviour
{
    public Objects myName;

    [Tooltip("仅在数量变化时打开")]
    public bool onlyShowDifference;

    private Text text;
    private int num;
    private int lastNum;

    void Start()
    {
        if (GetComponentInChildren<Text>() != null)
        {
            text = GetComponentInChildren<Text>();
        }

        Check();

        // Removed only in OnDestroy, so a hidden object still receives updates and can switch
        // itself back on.
        ObjectsMaster.ObjectsChange += Check;
    }

    void OnDestroy ()
    {
        ObjectsMaster.ObjectsChange -= Check;
    }

    void Check ()
    {
        if (ObjectsMaster.all_my_objects.TryGetValue(myName, out int n))
        {
            num = n;
        }
        else
        {
            num = 0;
        }

        if (text != null)
        {
            text.text = num.ToString();
        }

        if (num < 1)
        {
            gameObject.SetActive(false);
        }
        else if (onlyShowDifference)
        {
            // With onlyShowDifference, a positive but unchanged count leaves the active state
            // alone, so a hidden object stays hidden until the count changes.
            if (lastNum != num)
            {
                gameObject.SetActive(true);
            }
        }
        else
        {
            gameObject.SetActive(true);
        }

        lastNum = num;
    }
}
