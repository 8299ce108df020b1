/*
 * Plays one of the configured clips through SoundMaster at the set volume whenever the EventSystem
 * selects this UI element.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ClickSound : MonoBehaviour, ISelectHandler
{
    [Range(0,1)]
    public float volume = 1;
    public AudioClip[] sound;

    private Button button;

    void Start()
    {
        button = GetComponent<Button>();
    }

    void Play ()
    {
        SoundMaster.instance.PlayAudio(volume, sound);
    }

    public void OnSelect(BaseEventData eventData)
    {
        Play();
    }
}
