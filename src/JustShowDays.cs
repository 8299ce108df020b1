/*
 * Activates this object and its parent, then writes the day count between two fixed labels into
 * text.
 */
using UnityEngine;
using UnityEngine.UI;

public class JustShowDays : MonoBehaviour
{
    public Text text;

    public void ShowLongerDays(int day)
    {
        if(transform.parent.gameObject != null)
        {
            transform.parent.gameObject.SetActive(true);
        }
        gameObject.SetActive(true);
        text.text = "可续缘" + day + "天";
        
    }
}
