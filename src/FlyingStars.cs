/*
 * Moves a UI image along a parabola to the left or right, chosen at random in Start. Each frame
 * the image grows, spins and loses alpha, and its parent GameObject is destroyed once alpha drops
 * below 0.1.
 */
using UnityEngine;
using UnityEngine.UI;

public class FlyingStars : MonoBehaviour
{
    float x;
    Image image;
    RectTransform rect;
    bool right;
    float scale;
    void Start()
    {
        scale = Random.Range(0.002f, 0.01f);
        image = GetComponent<Image>();
        rect = GetComponent<RectTransform>();
        if(Random.Range(0f,1f) > 0.5f)
        {
            right = true;
        }
        else
        {
            right = false;
        }
    }
    private void Update()
    {
        if (image.color.a < 0.1f)
        {
            Destroy(transform.parent.gameObject);
            return;
        }
        
        if (right)
        {
            x += 800 * Time.deltaTime;
            
            // Height is a downward parabola that is zero at x 0 and 800 and peaks at 160000·scale
            // when x is 400; with scale 0.005 the peak is 800 units. The left branch mirrors it
            // around x -400.
            rect.anchoredPosition = new Vector3(x, -scale * (x-400) * (x-400) + scale * 160000);
        }
        else
        {
            x -= 800 * Time.deltaTime;
            
            rect.anchoredPosition = new Vector3(x, -scale * (x+400) * (x+400) + scale * 160000);
        }

        rect.localScale += Vector3.one * Time.deltaTime;
        transform.Rotate(Vector3.forward * 2);
        // Alpha drops by 1 per second, so starting from full alpha the parent is destroyed after
        // about 0.9 s, by which time x has moved about 720 units.
        image.color -= new Color(0, 0, 0, Time.deltaTime);
    }
}
