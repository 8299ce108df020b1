/*
 * Places a single planting marker where the player releases the pointer and decides whether a tree
 * may be planted there. Trigger callbacks with objects tagged Earth and Root set allowPlant. Check
 * reports the result to SeedPanel shortly after each move. PlantATree turns the marker into a
 * saved tree, then spends the seed through UseSeed, which raises PlantASeed for listeners.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using ES3Types;

public class PlantTree : MonoBehaviour
{
    /// <summary>
    /// The first instance to run Awake becomes the shared one; later instances only log.
    /// </summary>
    public static PlantTree instance;

    public GameObject sampleTree;
    public GameObject seedLight;
    private TreeInfo me;
    private int layer;
    private SpriteRenderer sprite;
    public Tree species;
    public bool allowPlant;
    private bool plant;
    private bool onRoot;

    public delegate void Dele();
    public static event Dele PlantASeed;
    private void Awake()
    {
        if (instance == null)
            instance = this;
        else if (instance != this)
            Debug.Log("PlantTree多余！");

        sprite = GetComponent<SpriteRenderer>();
        // Starts hidden; Appear shows it once a seed has been picked.
        gameObject.SetActive(false);
    }
    public void Appear()
    {
        gameObject.SetActive(true);
    }
    private void Update()
    {
        if (!plant&&Input.GetMouseButtonUp(0))
        {
            // The z offset of 10 makes ScreenToWorldPoint return a point 10 units in front of the
            // camera.
            transform.position = Camera.main.ScreenToWorldPoint(Input.mousePosition + Vector3.forward * 10);
            // The marker sits 0.75 units above the touch point; PlantATree subtracts this again
            // when placing the light effect.
            transform.position += Vector3.up * 0.75f;
            // Delayed so the trigger callbacks for the new position can update allowPlant before
            // Check reads it.
            Invoke("Check", 0.1f);
        }
    }
    void OnDisable()
    {
        // Clearing onRoot stops a root contact from an earlier showing blocking planting the next
        // time the marker appears.
        onRoot = false;
    }
    void Check()
    { 
        if (allowPlant)
        {
            SeedPanel.instance.AllowSow();
            sprite.enabled = true;
        }
        else
        {
            SeedPanel.instance.DontAllowSow();
            sprite.enabled = false;
        }
    }
    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("Earth"))
        {
            // The ground's sorting layer is copied to the marker and stored in the new TreeInfo,
            // so the tree draws on the layer of the ground it was planted on.
            layer = SortingLayer.GetLayerValueFromID(collision.GetComponent<SpriteRenderer>().sortingLayerID);
            sprite.sortingLayerID = collision.GetComponent<SpriteRenderer>().sortingLayerID;
            allowPlant = !onRoot;
        }
        else if (collision.CompareTag("Root"))
        {
            onRoot = true;
            allowPlant = false;
        }
    }
    private void OnTriggerExit2D(Collider2D collision)
    {
        if (collision.CompareTag("Earth"))
        {
            allowPlant = false;
        }
        else if (collision.CompareTag("Root"))
        {
            onRoot = false;
        }
    }
    private void OnTriggerStay2D(Collider2D collision)
    {
        if (collision.CompareTag("Earth"))
        {
            allowPlant = !onRoot;
        }
        // Touching a Root and Earth at once blocks planting, whichever is reported first.
        if (collision.CompareTag("Root"))
            allowPlant = false;
    }
    public void PlantATree()
    {
        if (!allowPlant)
            return;
        if (species == Tree.none)
            return;
        // While set, Update does not move the marker during tree creation.
        plant = true;
        me = new TreeInfo(species, DateTime.Now, transform.position, layer);
        GameObject tree = Instantiate(sampleTree, transform.position, Quaternion.identity);
        tree.GetComponent<TreeSelf>().BeTree(me);
        Debug.Log("种下一棵树" + species);
        TreeMaster.all_my_trees.Add(me);
        var settings = new ES3Settings(ES3.EncryptionType.AES, "SAVE_PASSWORD_PLACEHOLDER");
        // The whole tree list is written each time, not only the new tree.
        ES3.Save("all_my_trees", TreeMaster.all_my_trees, settings);

        UseSeed();

        // The glow is spawned back at the touch point and destroyed after 10 seconds.
        Destroy(Instantiate(seedLight, transform.position-Vector3.up*0.75f, Quaternion.identity),10f);
        gameObject.SetActive(false);
        plant = false;
    }
    public void UseSeed()
    {
        if (species == Tree.none)
            return;
        SeedMaster.instance.RemoveOneSeed(species);

        SeedPanel.instance.ShowSeedPanel();

        if (PlantASeed != null)
            PlantASeed();

        // Resetting species makes later calls to PlantATree or UseSeed return early until a new
        // seed is chosen.
        species = Tree.none;
    }
}
