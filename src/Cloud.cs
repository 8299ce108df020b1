/*
 * Gives each cloud a random sprite from the clouds array when it starts and, if randomDisappear is
 * set, may hide it instead.
 */
using UnityEngine;

public class Cloud : MonoBehaviour
{
    public Sprite[] clouds;
    [Tooltip("激活时有一定几率消失")]
    public bool randomDisappear;

    SpriteRenderer sprite;
    // Start is called before the first frame update
    void Start()
    {
        if (randomDisappear)
        {
            // Random.Range(0, 5) returns 0 to 4, so only 3 or 4 hide the cloud, a two-in-five
            // chance.
            if (Random.Range(0, 5) > 2) this.gameObject.SetActive(false);
        }
        sprite = GetComponent<SpriteRenderer>();
        if (clouds.Length != 0)
            sprite.sprite = clouds[Random.Range(0, clouds.Length)];
    }

    // Update is called once per frame
    void Update()
    {

    }
}
