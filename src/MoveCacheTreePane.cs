/*
 * Lets the user drag this UI panel, moving its world position to the point under the pointer on
 * the drag plane. During a drag it sets stopMe on the slideSeed Pinch and raises the shared
 * StopMoveCamera.menusOn flag along with a counter, so overlapping drags clear the flag only when
 * the last one ends. Disabling the component puts the panel back at the anchored position read in
 * Start. The empty OnEnable override keeps the base OnEnable from running.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
[RequireComponent(typeof(Image))]
public class MoveCacheTreePane : StopMoveCamera, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    public bool dragOnSurfaces = true;

    public Pinch slideSeed;
    private GameObject m_DraggingIcon;

    private RectTransform m_DraggingPlane;

    void Start()
    {
        origin = GetComponent<RectTransform>().anchoredPosition;
    }
    Vector3 origin;
    public override void OnEnable()
    {

    }
    public override void OnDisable()
    {
        GetComponent<RectTransform>().anchoredPosition = origin;
    }
    public void OnBeginDrag(PointerEventData eventData)
    {
        var canvas = FindInParents<Canvas>(gameObject);
        // With no Canvas above the panel, the drag is not started and no flags or counters change.
        if (canvas == null)
            return;
        slideSeed.stopMe = true;
        StopMoveCamera.menusOn = true;
        StopMoveCamera.count++;
        m_DraggingIcon = gameObject;

        // With dragOnSurfaces the plane is the panel itself and may switch to whichever
        // RectTransform is under the pointer; otherwise the canvas plane is used.
        if (dragOnSurfaces)
            m_DraggingPlane = transform as RectTransform;
        else
            m_DraggingPlane = canvas.transform as RectTransform;

        SetDraggedPosition(eventData);
    }

    public void OnDrag(PointerEventData data)
    {
        if (m_DraggingIcon != null)
            SetDraggedPosition(data);
    }

    private void SetDraggedPosition(PointerEventData data)
    {
        if (dragOnSurfaces && data.pointerEnter != null && data.pointerEnter.transform as RectTransform != null)
            m_DraggingPlane = data.pointerEnter.transform as RectTransform;

        var rt = m_DraggingIcon.GetComponent<RectTransform>();
        Vector3 globalMousePos;
        // The position changes only when the screen point maps onto the plane; otherwise the panel
        // stays where it is.
        if (RectTransformUtility.ScreenPointToWorldPointInRectangle(m_DraggingPlane, data.position, data.pressEventCamera, out globalMousePos))
        {
            rt.position = globalMousePos;
        }
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        slideSeed.stopMe = false;
        StopMoveCamera.count--;
        // Counter example: two drags raise it to 2; ending one leaves 1 and menusOn stays true,
        // and ending the second gives 0 and clears it.
        if (StopMoveCamera.count < 1)
            StopMoveCamera.menusOn = false;
    }

    /// <summary>
    /// Returns the first T found on go or its nearest ancestor, or null when there is none or go is
    /// null.
    /// </summary>
    public static T FindInParents<T>(GameObject go) where T : Component
    {
        if (go == null) return null;
        var comp = go.GetComponent<T>();

        if (comp != null)
            return comp;

        Transform t = go.transform.parent;
        while (t != null && comp == null)
        {
            comp = t.gameObject.GetComponent<T>();
            t = t.parent;
        }
        return comp;
    }
}
