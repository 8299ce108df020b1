/*
 * A button for one tree species in the seed bar. It shows how many seeds of that species are owned
 * and hides itself when there are none. It refreshes on enable and on the PlantASeed and AddSeed
 * events. On click it hands its species to PlantTree and switches SeedPanel to the sow view.
 */
using UnityEngine;
using UnityEngine.UI;

public class Seed : MonoBehaviour
{
    public Tree mySpecies;
    Button button;
    Text amount;
    private int myNum;
    private void Awake()
    {
        button = GetComponent<Button>();
        amount = GetComponentInChildren<Text>();
        button.onClick.AddListener(PlantOneTree);
        // Subscribed in Awake, so a hidden button is shown again by these events when its seed
        // count rises above 0.
        PlantTree.PlantASeed += Check;
        SeedMaster.AddSeed += Check;

        // Checked once here to grey the button out; PlantOneTree checks again on every click.
        if (EntreScene.WrongTime())
        {
            button.interactable = false;
        }
    }
    private void OnDestroy()
    {
        PlantTree.PlantASeed -= Check;
        SeedMaster.AddSeed -= Check;
    }

    private void OnEnable()
    {
        Check();
    }
    void Check()
    {
        myNum = SeedMaster.instance.HowManySeed(mySpecies);
        amount.text = myNum.ToString();
        if (myNum < 1)
        {
            gameObject.SetActive(false);
        }
        else
        {
            gameObject.SetActive(true);
        }
    }
    void PlantOneTree()
    {
        // Uses the count cached by the last Check rather than asking SeedMaster again.
        if (myNum < 1)
            return;
        if (EntreScene.WrongTime())
            return;

        PlantTree.instance.Appear();
        PlantTree.instance.species = mySpecies;
        SeedPanel.instance.CacheSeedPanel();
        SeedPanel.instance.ShowSowPanel();
    }
}
