/*
 * Switches its Button off after a click until the object is enabled again; Update switches it off
 * again if anything turns the button back on in the meantime.
 */
using UnityEngine;
using UnityEngine.UI;

public class ClickDisableButton : MonoBehaviour
{
    Button button;
    bool disable;
    void Awake()
    {
        button = GetComponent<Button>();
        button.onClick.AddListener(Disable);
    }
    void Disable()
    {
        button.enabled = false;
        disable = true;
    }
    private void OnEnable()
    {
        disable = false;
        button.enabled = true;
    }
    private void Update()
    {
        if(disable  && button.enabled)
        {
            button.enabled = false;
        }
    }
}
