/*
 * Sorts a tree sprite once, by the y of its child named rootPosition, half a second after Awake,
 * then removes itself; a root at y -3 gives order 300.
 */
using UnityEngine;

public class RenderOrderForTree : MonoBehaviour
{
    SpriteRenderer render;
    Transform rootPosition;
    float y;
    [HideInInspector]
    public int order;

    void Awake()
    {
        render = GetComponent<SpriteRenderer>();

        rootPosition = transform.Find("rootPosition");
        Invoke("Render", 0.5f);
    }

    void Render()
    {
        y = rootPosition.position.y;
        order = (int)(y * -100f);
        order = Mathf.Clamp(order, -20000, 20000);
        render.sortingOrder = order;

        Destroy(this);
    }

}
