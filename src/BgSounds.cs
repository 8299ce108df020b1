/*
 * Plays a bird ambience that swells and fades in cycles during the day. One second after Start the
 * Birds coroutine runs. It starts the clip only when TimeOnHill.day is true, drifts the volume up
 * and down between random bounds for a minute or two, then fades out and stops. It then schedules
 * itself again through BirdSing after 20 to 120 seconds.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class BgSounds : MonoBehaviour
{
    [Tooltip("按音量排序，三种音效")]
    public AudioSource Water;
    [Tooltip("按音量排序，三种音效")]
    public AudioSource Bird;
    [Tooltip("按音量排序，三种音效")]
    public AudioSource Insect;

    void Start()
    {
        Invoke("BeginBirdSing", 1);
    }

    void BeginBirdSing()
    {
        StartCoroutine(nameof(Birds));
    }

    IEnumerator Birds()
    {
        if (TimeOnHill.day)
        {
            Bird.Play();
        }

        bool bigger = true;

        float continueSeconds = Random.Range(60, 120);
        // The loop counts frames, not seconds. With continueSeconds 90 it runs up to (90-10)*60 =
        // 4800 frames, which is 80 seconds only at 60 fps. Nightfall breaks out early.
        for (int x = 0; x < (continueSeconds - 10) * 60; x++)
        {
            if (!TimeOnHill.day)
            {
                break;
            }

            if (bigger)
            {
                Bird.volume += .1f * Time.deltaTime;

                // The threshold is drawn again every frame, so the peak lands anywhere between
                // 0.85 and 1.
                if (Bird.volume > Random.Range(.85f, 1))
                {
                    bigger = false;
                }
            }
            else
            {
                Bird.volume -= .05f * Time.deltaTime;

                if (Bird.volume < Random.Range(.15f, .45f))
                {
                    bigger = true;
                }
            }

            yield return null;
        }

        // Fade-out phase: 600 frames at 0.1 per second lowers the volume by about 1 at 60 fps.
        for (int x = 0; x < 10 * 60; x++)
        {
            Bird.volume -= .1f * Time.deltaTime;

            if (!TimeOnHill.day)
            {
                break;
            }

            yield return null;
        }

        Bird.Stop();
        // Schedules the next cycle. When Birds restarts it calls Play again only if it is day.
        Invoke("BirdSing", Random.Range(20, 120));
    }

    void BirdSing()
    {
        StartCoroutine(nameof(Birds));
    }
}
