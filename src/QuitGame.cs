/*
 * Opens the quit panel when Escape is pressed, which Unity also reports for the Android back
 * button. Quit closes the application.
 */
using UnityEngine;

public class QuitGame : MonoBehaviour
{
    public GameObject quitPanel;

    void Update ()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            Panel();
        }
    }

    void Panel()
    {
        quitPanel.SetActive(true);
    }

    public void Quit ()
    {
        Application.Quit();
    }
}
