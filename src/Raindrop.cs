/*
 * Moves one raindrop: it waits at a random spot near its spawn point until rainTime is set, then
 * falls with constant acceleration. On any trigger hit it resets to a new random spot and waits
 * again. Drops that hit a River have a 50% chance to show a ripple from a static pool shared by
 * all drops. FitRaindrop sizes and tints the drop from the rain amount.
 */
using UnityEngine;

public class Raindrop : MonoBehaviour
{
    float t;
    public float a = 10f;
    float v;
    float delta_s;

    Vector3 origin;
    Vector3 o_scale;

    float range = 8f;

    public GameObject ripple;
    /// <summary>
    /// The ripple pool is shared by every drop, and ripples_index cycles through its 20 slots.
    /// </summary>
    static GameObject[] my_ripples;
    static int ripples_index;

    Transform ripplePos;

    public bool rainTime;//雨是否开始下落

    void Start()
    {
        origin = transform.position;
        ripplePos = transform.Find("ripple");
        Position();
        a = Random.Range(9f, 15f);

        // The pool is rebuilt when it is missing or its first ripple has been destroyed, so only
        // the first drop to start builds it.
        if (my_ripples == null || my_ripples[0] == null) CreatRibbles();
    }

    void CreatRibbles()
    {
        if (my_ripples != null && my_ripples[0] != null) return;
        my_ripples = new GameObject[20];
        for (int i = 0; i < my_ripples.Length; i++)
        {
            my_ripples[i] = Instantiate(ripple);
        }
    }

    void Position()
    {
        // The point is random within radius 8, with depth halved and height flattened, so drops
        // scatter sideways at the spawn height.
        Vector3 inside = Random.insideUnitSphere * range;
        inside.z *= 0.5f;
        inside.y = 0f;
        transform.position = origin + inside;
    }

    /// <summary>
    /// 根据雨量调整雨滴大小和亮度
    /// </summary>
    /// <param name="rainAmount"></param>
    /// <param name="layerID"></param>
    public void FitRaindrop(int rainAmount, int layerID)
    {
        // For 150 drops, 150 / 20000 = 0.0075, so the random width gain falls between 0.00375 and
        // 0.0075.
        float insX = (float)rainAmount / 20000;
        insX = Mathf.Clamp(insX, 0, 0.02f);
        insX = Random.Range(insX / 2, insX);
        o_scale = transform.localScale;

        // The length gain is up to 100 times the width gain, for example up to 0.75.
        float insY = Random.Range(0f, insX * 100);
        transform.localScale = new Vector3(o_scale.x + insX, o_scale.y + insY, 0); ;
        SpriteRenderer spr = GetComponent<SpriteRenderer>();
        Color c = spr.color;
        // 150 drops give an alpha cap of 150 / 800 = 0.1875, and 320 or more drops reach the 0.4
        // limit.
        float insA = (float)rainAmount / 800;
        insA = Mathf.Clamp(insA, 0, 0.4f);
        c.a = Random.Range(0.2f, insA);
        spr.color = c;
        spr.sortingLayerID = layerID;
    }


    void FixedUpdate()
    {
        if (!rainTime) return;
        t += Time.fixedDeltaTime;
        // Velocity is a·t, and each physics step moves v·dt, which is uniform acceleration from
        // rest.
        v = a * t;
        delta_s = v * Time.fixedDeltaTime;
        transform.Translate(Vector3.down * delta_s);
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("River") && Random.Range(0, 2) == 1)
        {
            // Wraps to the first slot, so the oldest ripple is reused.
            if (ripples_index >= my_ripples.Length)
            {
                ripples_index = 0;
            }
            Vector3 r = ripplePos.position;
            // z is set to 0 so the ripple sits on the flat plane rather than at the drop's depth.
            r.z = 0;
            if (my_ripples[ripples_index] != null)
            {
                my_ripples[ripples_index].transform.position = r;
                my_ripples[ripples_index].SetActive(true);
            }

            ripples_index++;
        }
        // Any trigger resets the drop, and only River hits can make a ripple.
        Position();
        rainTime = false;
        t = 0;
    }
}
