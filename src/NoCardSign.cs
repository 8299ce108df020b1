/*
 * Shows this image only while CardMaster holds no different cards, checking on enable and whenever
 * CardMaster raises HaveNewCards.
 */
using UnityEngine;
using UnityEngine.UI;

public class NoCardSign : MonoBehaviour
{
    Image image;
    void Awake()
    {
        image = GetComponent<Image>();
    }
    void Start()
    {
        CardMaster.HaveNewCards += Show;
    }
    void OnDestroy()
    {
        CardMaster.HaveNewCards -= Show;
    }
    void OnEnable()
    {
        Show();
    }
    void Show()
    {
        if (CardMaster.different_cards.Count == 0)
        {
            image.enabled = true;
        }
        else
        {
            image.enabled = false;
        }

    }
}
