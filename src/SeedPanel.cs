/*
 * Controls the seed bar and the sow and prolong-life panels, and holds static flags other scripts
 * read. seedTime is set while the panel is enabled, plantTime while sowing, and longerLifeTime
 * once a prolong amount is chosen. Planting goes from ShowSowPanel, through PlantTree calling
 * AllowSow or DontAllowSow, to StartPlantTree. Extending a tree goes through LongerHowManyDays,
 * then LongerLifeByDays, which pays with a video, an item or a seed. The seed bar slides 600 units
 * between its starting and hidden positions.
 */
using UnityEngine;
using UnityEngine.UI;

public class SeedPanel : ReadCsv
{
    public delegate void Dele();
    /// <summary>
    /// SeedPanelOn is raised on enable and by StandardPosition and ShowAllTreesCollider,
    /// SeedPanelOff on disable, and ChangeLifeDays when the prolong amount changes.
    /// </summary>
    public static event Dele SeedPanelOn, SeedPanelOff, ChangeLifeDays;

    public static bool seedTime;
    public static bool plantTime;
    public static bool longerLifeTime;
    public static SeedPanel instance;
    public GameObject plantTree;
    private PlantTree plantTreeScript;
    public GameObject sowPanel;
    public GameObject longerPanel;
    public GameObject seedPanel;
    public Button cacheSelectedTreeCollider;
    public Button showAllTreesCollider;
    [Tooltip("成功续缘提示窗")]
    public GameObject SuccessLongerTipPanel;
    public GameObject treeInfos;
    private Text treeInfoText;

    public Button sow;
    public Button longerTreeLife;
    public Button b_cacheSeedPanel;
    private RectTransform seedPanelRecttrans;
    private Vector2 seedPanel_originPos;

    /// <summary>
    /// Days added by the next extension: set to 7 by ShowSowPanel, to the chosen value by
    /// LongerHowManyDays, and to 0 by Cancel, which makes LongerLifeByDays return early.
    /// </summary>
    public static int prolongDays;
    private TreeSelf videoChooseTree;

    protected override void Awake()
    {
        if (instance == null)
            instance = this;
        else
            Debug.Log("SeedPanel多余！！");
        // Set before base.Awake so the base class loads the tree name table.
        fileName = "treename";
        base.Awake();
        plantTreeScript = plantTree.GetComponent<PlantTree>();
        treeInfoText = treeInfos.GetComponentInChildren<Text>();
        seedPanelRecttrans = seedPanel.GetComponent<RectTransform>();

        // Recorded so CacheSeedPanel and ShowSeedPanel can tell which of the two positions the bar
        // is in.
        seedPanel_originPos = seedPanelRecttrans.anchoredPosition;
    }
    public string TreeName(string tree)
    {
        return GetStringByIdAndName(tree, "name");
    }

    #region 植树相关
    void Start()
    {
        sow.onClick.AddListener(StartPlantTree);

        cacheSelectedTreeCollider.onClick.AddListener(CacheSelectedTreeColliders);
        showAllTreesCollider.onClick.AddListener(ShowAllTreesCollider);
    }

    private void OnEnable()
    {
        // Species and used object are cleared on both enable and disable, so no selection carries
        // over when the panel is reopened.
        plantTreeScript.species = Tree.none;
        ObjectsMaster.beUsedObject = Objects.none;
        seedTime = true;
        if (SeedPanelOn != null)
        {
            SeedPanelOn();
        }
        ShowSeedPanel();
    }
    public void StandardPosition()
    {
        if (SeedPanelOn != null)
        {
            SeedPanelOn();
        }
    }

    void OnDisable()
    {
        seedTime = false;
        longerLifeTime = false;
        plantTime = false;
        plantTreeScript.species = Tree.none;
        ObjectsMaster.beUsedObject = Objects.none;
        if (SeedPanelOff != null)
        {
            SeedPanelOff();
        }
    }
    public void StartPlantTree()
    {
        PlantTree.instance.PlantATree();
        CacheSowPanel();
    }
    public void ShowSowPanel()
    {
        plantTime = true;
        // Starts at 7 for each sowing, until a LongerHowManyDays call replaces it.
        prolongDays = 7;
        sowPanel.SetActive(true);
        sow.gameObject.SetActive(false);
        StandardPosition();
    }
    public void CacheSowPanel()
    {
        plantTime = false;
        sowPanel.SetActive(false);
        plantTree.SetActive(false);
        sow.gameObject.SetActive(false);
        ShowSeedPanel();
        plantTreeScript.species = Tree.none;
    }
    public void AllowSow()
    {
        sow.gameObject.SetActive(true);
    }
    public void DontAllowSow()
    {
        sow.gameObject.SetActive(false);
    }
    public void TreeInfoText(string text)
    {
        treeInfos.SetActive(true);
        treeInfoText.text = text;
    }
    public void ClearTreeInfo()
    {
        treeInfos.SetActive(false);
        treeInfoText.text = "";
    }
    #endregion
    #region 续缘相关
    public void AllowLongerLife()
    {
        longerPanel.SetActive(true);
    }
    public void CloseLongerLife()
    {
        longerPanel.SetActive(false);
    }
    public void LongerHowManyDays(int days)
    {
        longerLifeTime = true;
        prolongDays = days;
        if (ChangeLifeDays != null)
            ChangeLifeDays();
    }
    public void LongerLifeByDays()
    {
        if (prolongDays == 0)
            return;
        // For a video, the clicked tree is stored because the reward arrives later through
        // VideoLongerLife, when currentClickTree may point elsewhere.
        if (ObjectsMaster.beUsedObject == Objects.Video)
        {
            videoChooseTree = TreeSelf.currentClickTree;
            VideoAds.instance.ShowRewardedVideo();
        }
        else if (ObjectsMaster.beUsedObject != Objects.none)
        {
            // The selected item pays for the extension and is then passed to
            // ObjectsMaster.RemoveObject.
            Longerlife(prolongDays);
            ObjectsMaster.instance.RemoveObject(ObjectsMaster.beUsedObject);
        }
        else
        {
            // With no item selected the seed pays; UseSeed does nothing when no species is set,
            // but the tree is still extended.
            Longerlife(prolongDays);
            PlantTree.instance.UseSeed();
        }

        // Runs in all three branches, including the video one before its reward arrives.
        CacheSowPanel();
    }
    void Longerlife(int days)
    {
        // Without a clicked tree nothing is extended and the panels are left as they are.
        if (TreeSelf.currentClickTree == null)
            return;
        Debug.Log("续缘天数：" + days);

        longerLifeTime = false;
        TreeSelf.currentClickTree.LongerMyLife(days);
        SuccessLongerTipPanel.SetActive(true);
        ShowSeedPanel();
        DontAllowSow();
        CloseLongerLife();
    }
    public void UseLightToSunny()
    {
        // Only a StarLight or SunLight item can turn the weather sunny; any other selection
        // returns without changes.
        if (ObjectsMaster.beUsedObject == Objects.StarLight || ObjectsMaster.beUsedObject == Objects.SunLight)
        {
            ObjectsMaster.instance.RemoveObject(ObjectsMaster.beUsedObject);
        }
        else
            return;
        WeatherMaster.instance.GoToSunny();
        longerLifeTime = false;
        ShowSeedPanel();
        DontAllowSow();
        CloseLongerLife();
        Cancel();
    }
    public void VideoLongerLife(int days)
    {
        // Restores the tree stored when the video was requested, so the reward goes to that tree.
        TreeSelf.currentClickTree = videoChooseTree;
        Longerlife(days);
        videoChooseTree = null;
    }
    public void Cancel()
    {
        plantTreeScript.species = Tree.none;
        ObjectsMaster.beUsedObject = Objects.none;
        prolongDays = 0;
        longerLifeTime = false;
    }

    #endregion
    #region 种子栏
    public void CacheSeedPanel()
    {
        b_cacheSeedPanel.gameObject.SetActive(false);
        // Moves down only from the starting position, so repeated calls do not push it further;
        // for example y 100 becomes -500.
        if (seedPanelRecttrans.anchoredPosition == seedPanel_originPos)
        {
            seedPanelRecttrans.anchoredPosition += Vector2.down * 600;
        }
    }
    public void ShowSeedPanel()
    {
        b_cacheSeedPanel.gameObject.SetActive(true);
        // Showing the bar also hides the planting marker.
        plantTree.SetActive(false);
        // The reverse move, again applied once; for example y -500 returns to 100.
        if (seedPanelRecttrans.anchoredPosition != seedPanel_originPos)
        {
            seedPanelRecttrans.anchoredPosition += Vector2.up * 600;
        }
    }
    #endregion

    public void CacheSelectedTreeColliders()
    {
        // Does nothing until some tree has been clicked.
        if (TreeSelf.latestClickTree == null) return;

        TreeSelf.latestClickTree.TransParentMe();
    }
    public void ShowAllTreesCollider()
    {
        if (SeedPanelOn != null)
        {
            SeedPanelOn();
        }
    }
}
