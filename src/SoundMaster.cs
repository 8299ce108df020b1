/*
 * Plays one-shot sounds through a pool of AudioSources, using the first idle source, or restarting
 * the first source when all are busy.
 */
using UnityEngine;

public class SoundMaster : MonoBehaviour
{
    public AudioSource[] audios;
    public static SoundMaster instance;
    private void Awake()
    {
        // Only the first instance is kept; later ones leave it unchanged.
        if (instance == null)
            instance = this;
    }

    public void PlayAudio(float volume, params AudioClip[] clip)
    {
        AudioSource notPlaying = null;
        for (int i = 0; i < audios.Length; i++)
        {
            if (!audios[i].isPlaying)
            {
                notPlaying = audios[i];
                break;
            }
        }
        if (notPlaying == null)
            notPlaying = audios[0];

        // One clip is picked at random from those passed, so at least one must be given; pitch
        // varies by up to 5%.
        notPlaying.clip = clip[Random.Range(0, clip.Length)];
        notPlaying.volume = volume;
        notPlaying.pitch = Random.Range(0.95f, 1.05f);
        notPlaying.Play();
    }
}
