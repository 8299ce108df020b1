/*
 * Plays background music in occasional random sessions. A coroutine waits a random delay and picks
 * the day or night clip from TimeOnHill.day. It then flips a coin every 12 to 23 seconds until one
 * succeeds. Next it fades the clip in, holds, and fades it out. Finally it schedules itself again
 * through Invoke after 120 to 499 seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MusicMaster : MonoBehaviour
{
    public AudioSource musicSource;
    public AudioClip day;
    public AudioClip night;
    [Range(5, 30)]
    public int fadeInSeconds;
    [Range(5, 30)]
    public int fadeOutSeconds;
    void Start()
    {
        StartCoroutine("PlayBGM");
    }
    IEnumerator PlayBGM()
    {
        // Integer Random.Range excludes its upper bound, so this waits 5 to 11 whole seconds.
        yield return new WaitForSeconds(Random.Range(5, 12));
        if (TimeOnHill.day)
            musicSource.clip = day;
        else
            musicSource.clip = night;
        bool music = false;
        while (!music)
        {
            // The wait below still runs after a successful flip, so music starts at least 12
            // seconds after the clip is chosen.
            if (Random.Range(0f, 1f) > 0.5f)
                music = true;
            yield return new WaitForSeconds(Random.Range(12, 24));
        }

        // Volume starts at 0 so the fade-in rises from silence, and pitch is varied by up to 5%
        // for each session.
        musicSource.volume = 0;
        musicSource.Play();
        musicSource.pitch = Random.Range(0.95f, 1.05f);
        float speed = 1 / (float)fadeInSeconds;
        float seconds = 0;
        // This loop counts seconds, whatever the frame rate, adding deltaTime / fadeInSeconds to
        // the volume each frame.
        while (seconds < fadeInSeconds)
        {
            musicSource.volume += speed * Time.deltaTime;
            yield return null;
            seconds += Time.deltaTime;
        }

        // Holds until the fade-out should begin; for example, a 120 second clip with 10 second
        // fades waits 100 seconds here.
        yield return new WaitForSeconds(musicSource.clip.length - fadeInSeconds - fadeOutSeconds);

        // Fade-out mirrors the fade-in, lowering volume by deltaTime / fadeOutSeconds per frame;
        // the volume is then set to 0 exactly before stopping.
        speed = 1 / (float)fadeOutSeconds;
        seconds = 0;
        while (seconds < fadeOutSeconds)
        {
            musicSource.volume -= speed * Time.deltaTime;
            yield return null;
            seconds += Time.deltaTime;
        }
        musicSource.volume = 0;
        musicSource.Stop();
        Invoke("ReMusic", Random.Range(120, 500));
    }
    void ReMusic()
    {
        StartCoroutine("PlayBGM");
    }
}
