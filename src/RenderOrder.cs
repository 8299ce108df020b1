/*
 * Sets a sprite's sorting order from the height of its feet, so lower objects draw in front;
 * objects that don't move are sorted once, and moving ones every fifth frame.
 */
using UnityEngine;

public class RenderOrder : MonoBehaviour
{
    [Tooltip("物体半高（用于确定脚部位置）")]
    public float halfHeight = 1;
    [Tooltip("active为真适用于运动的物体")]
    public bool active = false;

    SpriteRenderer render;
    float y;
    [HideInInspector]
    public int order;
    bool stop;

    
    void Awake()
    {
        render = GetComponent<SpriteRenderer>();
        
        Render();
        if (!active)
        {
            // An object that doesn't move needs only the sort done in Awake, so the component
            // removes itself.
            Destroy(this);
        }
    }

    void Update()
    {
        
        if (active&&Time.frameCount%5==0)
        {
            Render();
        }
    }

    void Render()
    {
        y = transform.position.y - halfHeight;
        // Example: y 2.5 with halfHeight 1 puts the feet at 1.5 and gives order -150; the clamp
        // keeps the order within ±20000.
        order = (int)(y * -100f);
        order = Mathf.Clamp(order, -20000, 20000);
        render.sortingOrder = order;
    }

    /// <summary>
    /// Pauses re-sorting for 0.5 s; repeated calls during the pause don't queue more resumes.
    /// </summary>
    public void Stop()
    {
        active = false;
        if (!stop)
        {
            Invoke("Continue", 0.5f);
            stop = true;
        }
    }

    void Continue()
    {
        active = true;
        stop = false;
    }
}
