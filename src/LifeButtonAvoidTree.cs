/*
 * Clears SeedPanel.longerLifeTime whenever this UI element is selected.
 */
using UnityEngine;
using UnityEngine.EventSystems;
public class LifeButtonAvoidTree : MonoBehaviour ,ISelectHandler{
    public void OnSelect(BaseEventData eventData)
    {
        SeedPanel.longerLifeTime = false;
    }
}
