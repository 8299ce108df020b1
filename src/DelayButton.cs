/*
 * Keeps its Button non-interactable for 0.27 seconds (0.3 × 0.9) after each enable, then restores
 * it through Invoke.
 */
using UnityEngine;
using UnityEngine.UI;

public class DelayButton : MonoBehaviour
{
    Button button;
    void Awake()
    {
        button = GetComponent<Button>();
    }
    void OnEnable()
    {
        button.interactable = false;
        Invoke("OK", 0.3f * 0.9f);
    }
    void OK()
    {
        button.interactable = true;
    }
}
