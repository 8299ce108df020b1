/*
 * Represents a tree built from a saved TreeInfo record. BeTree places it and sets its sorting
 * layer, and BeAlive picks the seed, bud or little-tree sprite from its age; at 48 hours or more
 * it calls Grow, which spawns the grown prefab from Resources, aligns it by root position, hands
 * it the same record through BeSpecialTree and destroys this object. CheckAge derives age and
 * remaining days from Birthday and LeftDay, turns the tree brown in its last day, and removes it
 * from the saved list once expired. Clicks in SeedPanel modes show info or choose the tree, and
 * SeedPanel events toggle colliders.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
public class TreeSelf : MonoBehaviour
{
    public Sprite seed, bud, littleTree;

    public delegate void Dele();
    /// <summary>
    /// Static events: TreeGrowUp fires when any tree grows up; every instance subscribes
    /// CloseOutLine to CacheOutLine, so raising it closes all outlines.
    /// </summary>
    public static event Dele TreeGrowUp;
    public static event Dele CacheOutLine;
   
    public double lastDay;

    private GameObject outline;

    /// <summary>
    /// Tint for trees with less than one day left.
    /// </summary>
    Color brown = new Color(0.6f, 0.4f, 0.17f, 0.6f);

    Color nightColor = Color.white;

    Collider[] colliders;

    public TreeInfo me;

    private SpriteRenderer spriteR;

    [HideInInspector]
    public bool growUp;

    /// <summary>
    /// Frame interval between periodic checks in Update, drawn per tree from 2000 to 7199, so trees
    /// generally check on different frames.
    /// </summary>
    int gap;

    public static TreeSelf currentClickTree;
    public static TreeSelf latestClickTree;
    public GameObject musicPop;

    bool brownTree;

    private void Awake()
    {
        if(GetComponent<NightTeinte>() != null)
        {
            nightColor = GetComponent<NightTeinte>().color;
        }
        
        spriteR = GetComponent<SpriteRenderer>();
        gap = UnityEngine.Random.Range(2000, 7200);
        outline = transform.Find("Outline").gameObject;
        CacheOutLine += CloseOutLine;
        colliders = GetComponents<Collider>();
        // If no object named Seeds exists at Awake, colliders start off until SeedPanelOn turns
        // them on.
        if (! GameObject.Find("Seeds"))
        {
            foreach (var c in colliders)
            {
                c.enabled = false;
            }
        }

        // These static subscriptions are removed in OnDestroy.
        SeedPanel.SeedPanelOn += ColliderOn;
        SeedPanel.SeedPanelOff += ColliderOff;
    }
    private void OnDestroy()
    {
        CacheOutLine -= CloseOutLine;
        SeedPanel.SeedPanelOn -= ColliderOn;
        SeedPanel.SeedPanelOff -= ColliderOff;
    }
    void ColliderOn()
    {
        foreach (var c in colliders)
        {
            c.enabled = true;
        }
        // The tree whose record is TreeMaster.oldestTree becomes TreeMaster.sheShen and shows its
        // sheshen child.
        if (TreeMaster.oldestTree != null && TreeMaster.oldestTree == me)
        {
            TreeMaster.sheShen = this;
            transform.Find("rootPosition").Find("sheshen").gameObject.SetActive(true);
        }
        // Color priority: brown for a dying tree, then the night tint, otherwise white.
        if (brownTree)
        {
            spriteR.color = brown;
        }
       
        else if (!TimeOnHill.day)
        {
            spriteR.color = nightColor;
        }
        else
        {
            spriteR.color = Color.white;
        }
    }

    /// <summary>
    /// Makes the sprite 40% opaque and disables its colliders so it no longer takes clicks.
    /// </summary>
    public void TransParentMe()
    {
        Color c = spriteR.color;
        c.a = 0.4f;
        spriteR.color = c;
        print(spriteR.color);
        foreach (var g in colliders)
        {
            g.enabled = false;
        }
    }

    public void ColliderOff()
    {
        foreach (var c in colliders)
        {
            c.enabled = false;
        }

        CloseOutLine();

        if (!TimeOnHill.day)
        {
            spriteR.color = nightColor;
        }
        else
        {
            spriteR.color = Color.white;
        }
        // Hides the sheshen marker on every tree, whether or not it was the marked one.
        transform.Find("rootPosition").Find("sheshen").gameObject.SetActive(false);
    }

    /// <summary>
    /// In longer-life mode any tree is chosen. In plant mode only a tree of the species held by
    /// PlantTree is chosen; any other tree clears the selection and info and stops here.
    /// </summary>
    private void OnMouseUp()
    {
        latestClickTree = this;
        if (SeedPanel.longerLifeTime)
        {
            currentClickTree = this;
            SeedPanel.instance.AllowLongerLife();
        }
        else if(SeedPanel.plantTime)
        {
            if(PlantTree.instance.species != me.Species)
            {
                Debug.Log("不是同种树");
                CloseAllInfoAboutLongerTreeLife();
                return;
            }
            currentClickTree = this;
            SeedPanel.instance.AllowLongerLife();
        }

        if(SeedPanel.seedTime)
        {
            // Info shows the name, a marker if this is sheShen, age in whole days, and remaining
            // days rounded to the nearest day (lastDay 2.6 shows 3).
            SeedPanel.instance.TreeInfoText(SeedPanel.instance.TreeName(me.Species.ToString()) + 
            (TreeMaster.sheShen == this ? "（社神）" : "") + "\n" + "树龄"+
            (int)age.TotalDays + "天,剩余" + (int)(lastDay + 0.5f) + "天");
            // Every tree's outline is closed through the static event before this one's is shown.
            if (CacheOutLine != null)
            {
                CacheOutLine();
            }
            outline.SetActive(true);
        }
    }

    /// <summary>
    /// Takes the record out before AddLife and adds it back afterwards, refreshes the age state,
    /// then saves the whole list to ES3 with AES settings.
    /// </summary>
    public void LongerMyLife(int days)
    {
        if (TreeMaster.all_my_trees.Contains(me))
        {
            TreeMaster.all_my_trees.Remove(me);
        }
        me.AddLife(days);
        TreeMaster.all_my_trees.Add(me);
        CheckAge();

        // A tree that is still in its last day keeps the brown tint; otherwise it returns to
        // white.
        if(!brownTree)
        {
            spriteR.color = Color.white;
        }

        ES3Settings set = new ES3Settings(ES3.EncryptionType.AES, "YOUR_SAVE_ENCRYPTION_PASSWORD");
        ES3.Save("all_my_trees", TreeMaster.all_my_trees, set);
    }

    void CloseOutLine()
    {
        outline.SetActive(false);
    }

    public void BeTree(TreeInfo treeinfo)
    {
        me = treeinfo;
        transform.position = me.Position;
        // The parent is the scene object named after the sorting layer at index LayerValue, and
        // the sprite uses that same layer.
        transform.SetParent(GameObject.Find(SortingLayer.layers[me.LayerValue].name).transform);
        transform.Find("Shadow").gameObject.SetActive(false);
        spriteR.sortingLayerID = SortingLayer.layers[me.LayerValue].id;
        BeAlive();
    }

    void BeAlive()
    {
        if(growUp)
        {
            return;
        }
        CheckAge();

        // Stage thresholds: under 18 hours seed, 18 to under 36 bud, 36 to under 48 little tree
        // with shadow, 48 or more grows; for example, 40 hours shows the little tree.
        double hour = age.TotalHours;
        if (hour < 18)
        {
            spriteR.sprite = seed;
        }
        else if (hour < 36)
        {
            spriteR.sprite = bud;
        }
        else if (hour < 48)
        {
            spriteR.sprite = littleTree;
            transform.Find("Shadow").gameObject.SetActive(true);
        }
        else
        {
            Grow();
        }
    }
    void Grow()
    {
        if (TreeGrowUp != null)
        {
            TreeGrowUp();
        }
        growUp = true;
        // The prefab path is "Trees/" plus the species; MoveToPosition lines the new tree's root
        // up with this one's, and this object is destroyed 0.1 s later.
        GameObject tree = Instantiate(Resources.Load<GameObject>("Trees/" + me.Species));
        tree.SendMessage("MoveToPosition", MyRootPosition());
        tree.GetComponent<TreeSelf>().BeSpecialTree(me);
        Destroy(gameObject, 0.1f);
    }

    public void BeSpecialTree(TreeInfo treeinfo)
    {
        growUp = true;
        me = treeinfo;
        transform.localScale = me.Scale;
        transform.SetParent(GameObject.Find(SortingLayer.layers[me.LayerValue].name).transform);
        spriteR.sortingLayerID = SortingLayer.layers[me.LayerValue].id;
        CheckAge();
    }

    private void Update()
    {
        // In seed mode, a mouse release that hits nothing, or hits a collider not tagged Tree,
        // clears outlines and the selection; every tree runs this check.
        if(SeedPanel.seedTime && Input.GetMouseButtonUp(0))
        {
            if(Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition),out RaycastHit hit))
            {
                if (! hit.collider.gameObject.CompareTag("Tree"))
                {
                    if (CacheOutLine != null)
                    {
                        CacheOutLine();
                    }
                    CloseAllInfoAboutLongerTreeLife();
                }
            }
            else
            {
                if (CacheOutLine != null)
                {
                    CacheOutLine();
                }
                CloseAllInfoAboutLongerTreeLife();
            }
        }

        // The rest runs only on frames divisible by gap, for example every 3600th frame when gap
        // is 3600.
        if (Time.frameCount % gap != 0)
        {
            return;
        }
        if(growUp == false)
        {
            // A tree that has not grown up re-checks its stage one second later.
            Invoke("BeAlive", 1);
            return;
        }
        CheckAge();
        // In daytime a grown tree spawns musicPop on a check with a 1-in-5 chance.
        if (TimeOnHill.day && musicPop != null && UnityEngine.Random.Range(0, 5) == 2)
        {
            Instantiate(musicPop, transform.position, Quaternion.identity);
        }
    }

    void CloseAllInfoAboutLongerTreeLife()
    {
        outline.SetActive(false);
        currentClickTree = null;
        SeedPanel.instance.ClearTreeInfo();
        SeedPanel.instance.CloseLongerLife();
    }

    void CheckAge()
    {
        DateTime now ;
        // When EntreScene reports a wrong clock, its stored last real time is used instead of the
        // device clock.
        if(EntreScene.WrongTime())
        {
            now = EntreScene.lastRealTime;
        }
        else
        {
            now = DateTime.Now;
        }

        // Example: LeftDay 10 and 9.5 days elapsed gives lastDay 0.5, so the tree is brown; after
        // more than 10 days lastDay is negative, the object is deactivated and Leave is scheduled
        // 10 seconds later.
        var endOfLife = me.Birthday.AddDays(me.LeftDay);
        lastDay = (endOfLife - now).TotalDays;
        if (lastDay < 1)
        {
            brownTree = true;
        }
        else
        {
            brownTree = false;
        }
        if (lastDay < 0)
        {
            gameObject.SetActive(false);
            Invoke("Leave", 10);
        }
        age = now - me.Birthday;
    }
    TimeSpan age;

    /// <summary>
    /// Removes the record from the list, saves the list, and destroys the object one second later.
    /// </summary>
    void Leave()
    {
        if (TreeMaster.all_my_trees.Contains(me))
        {
            TreeMaster.all_my_trees.Remove(me);
        }
        ES3Settings set = new ES3Settings(ES3.EncryptionType.AES, "YOUR_SAVE_ENCRYPTION_PASSWORD");
        ES3.Save("all_my_trees", TreeMaster.all_my_trees, set);
        Destroy(gameObject, 1);
    }

    /// <summary>
    /// Reached through SendMessage from Grow; shifts the transform so its rootPosition child lands
    /// on root_position, e.g. a child at local (0,1,0) and a root at (5,2,0) give (5,1,0) at unit
    /// scale with no rotation.
    /// </summary>
    void MoveToPosition(Vector3 root_position)
    {
        growUp = true;
        Vector3 delta = transform.Find("rootPosition").localPosition;
        transform.position = root_position - delta;
    }

    Vector3 MyRootPosition()
    {
        return transform.Find("rootPosition").position;
    }
}
