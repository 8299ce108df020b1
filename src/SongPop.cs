/*
 * A floating song note under a Rigidbody2D parent. It picks a sprite, drifts with random drag and
 * a sideways push, and is removed after two minutes. The first tap adds a BirdSongs item, plays a
 * pop and a random song clip, sends FadeOff and removes the parent after five seconds.
 */
using UnityEngine;

public class SongPop : MonoBehaviour
{
    public Sprite musicSpr;
    public AudioClip[] sounds;
    public AudioClip pop;
    private Rigidbody2D rigid;
    private bool tap;

    void Start()
    {
        // Range(0,10) returns 0..9, so 5 of the 10 values switch to musicSpr.
        if (Random.Range(0, 10) > 4)
        {
            GetComponent<SpriteRenderer>().sprite = musicSpr;
        }

        rigid = transform.parent.GetComponent<Rigidbody2D>();
        rigid.drag = Random.Range(.2f, 1f);
        rigid.AddForce(Vector2.right * Random.Range(-20, 20));

        Destroy(transform.parent.gameObject, 120f);
    }

    void OnMouseDown()
    {
        // Only the first tap counts; later taps during the fade do nothing.
        if (tap)
        {
            return;
        }
        tap = true;

        ObjectsMaster.instance.AddObject(Objects.BirdSongs);
        rigid.AddForce(Vector2.right * Random.Range(-20, 20) + Vector2.up * Random.Range(-20, 10));

        SoundMaster.instance.PlayAudio(.5f, pop);
        SoundMaster.instance.PlayAudio(1f, sounds);

        SendMessage("FadeOff");
        Destroy(transform.parent.gameObject, 5f);
    }
}
