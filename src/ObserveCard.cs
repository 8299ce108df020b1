/*
 * Each time it is enabled, resets this image's scale and anchored position and copies the sprite
 * beCopiedImage currently shows.
 */
using UnityEngine;
using UnityEngine.UI;
public class ObserveCard : MonoBehaviour
{
    public Image beCopiedImage;
    RectTransform rectt;
    Image image;
    void Awake()
    {
        image = GetComponent<Image>();
        rectt = GetComponent<RectTransform>();
    }
    void OnEnable()
    {
        rectt.localScale = Vector3.one;
        rectt.anchoredPosition = Vector3.zero;
        image.sprite = beCopiedImage.sprite;
    }
}
