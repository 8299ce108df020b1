/*
 * After a one-second delay, sets this sprite to show only inside a sprite mask and puts it on its
 * parent's sorting layer, two orders below the parent, so it draws behind the parent. It needs a
 * parent with a SpriteRenderer.
 */
using UnityEngine;

public class Shadow : MonoBehaviour
{
    SpriteRenderer sprite;
    SpriteRenderer fatherSprite;
    void Start()
    {
        Invoke("Initialization", 1);
    }

    void Initialization()
    {
        sprite = GetComponent<SpriteRenderer>();
        fatherSprite = transform.parent.GetComponent<SpriteRenderer>();
        sprite.maskInteraction = SpriteMaskInteraction.VisibleInsideMask;
        sprite.sortingLayerID = fatherSprite.sortingLayerID;
        sprite.sortingOrder = fatherSprite.sortingOrder - 2;
    }
}
