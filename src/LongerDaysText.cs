/*
 * Keeps a Text label showing SeedPanel.prolongDays, refreshing it on enable and whenever SeedPanel
 * raises ChangeLifeDays.
 */
using UnityEngine;
using UnityEngine.UI;

public class LongerDaysText : MonoBehaviour
{
    Text text;
    void Awake()
    {
        text = GetComponent<Text>();
        // Subscribed in Awake rather than OnEnable, so the label also updates while disabled;
        // OnDestroy removes the handler.
        SeedPanel.ChangeLifeDays += Show;
    }
    void OnDestroy()
    {
        SeedPanel.ChangeLifeDays -= Show;
    }
    private void OnEnable()
    {
        Show();
    }
    void Show()
    {
        text.text = "选择树木续缘" + SeedPanel.prolongDays + "天";
    }
}
