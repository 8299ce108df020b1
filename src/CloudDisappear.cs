/*
 * Fades a cloud out through its SpriteAutoFade when WeatherMaster raises CloudsGoAway. Each cloud
 * gets a random fade speed between 0.05 and 0.1, and it listens for the event only while it is
 * enabled.
 */
using UnityEngine;

//云彩会慢慢消失
[RequireComponent(typeof(SpriteAutoFade))]
public class CloudDisappear : MonoBehaviour
{
    SpriteAutoFade autofade;
    void Start()
    {
        autofade = GetComponent<SpriteAutoFade>();
        autofade.fadeSpeed = Random.Range(0.05f, 0.1f);
    }

    private void OnEnable()
    {
        WeatherMaster.CloudsGoAway += Disappear;
    }

    private void OnDisable()
    {
        WeatherMaster.CloudsGoAway -= Disappear;
    }

    private void OnDestroy()
    {

    }
    // Update is called once per frame
    void Update()
    {

    }

    void Disappear()
    {
        autofade.FadeOff();
    }
}
