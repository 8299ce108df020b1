// The host's part: the hill scene's quiz, seeds and trees, as the scene file would hold them:
// QA (its question table, card, two choices with right/wrong marks, the right and wrong tips with
// SeedName), the seed panel (SeedPanel with a Seed button per tree, the item buttons LongerDayButton and
// VideoLongerDayButton, sow, longer-life and light panels, tree info, LongerDaysText, JustShowDays), the
// ghost tree PlantTree, the ground tagged Earth and Root, the sorting layers' parent objects, the child
// tree and the grown trees (Resources Trees/<tree>), VideoAds, ShowObjectNum counts, a SongPop bubble
// and SunnyMagic with its sign.
// Paths: Canvas/SeedButton, Canvas/SeedPanel/{Seeds/<tree>, Seeds/{Water,BirdSongs,SunLight,StarLight,Video},
// Close, SowPanel/{Sow,Cancel}, LongerPanel/{Longer,Light,Cancel}, TreeInfo, LongerSuccess, LongerDaysText,
// DaysTip/Days, HideTree, ShowTrees}, Canvas/Cards/QA/{Question,Card,Choice1,Choice2} (Canvas/QA without
// the card strip), Canvas/RightTip, Canvas/WrongTip, Canvas/ObjectNums/<item>, World/{Back,Tree1,Tree2,
// Tree3,Front}, World/Ground/{Earth1,Earth2,Earth3,Root}, World/PlantTree, World/SunnyMagic/Sign, SongPop/Song.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    public static partial class HillScene
    {
        static partial void BuildQuiz()
        {
            BuildQA(Canvas);
            BuildSeeds(Canvas, World);
        }

        static partial void WireQuiz()
        {
            // The quiz opens over the card strip (HillCards.cs), whose ShowCard wakes first and whose
            // card click (ShowCard.CardToQuestion) asks QA for a question.
            var cards = Kit.Find("Canvas/Cards");
            if (cards != null) Kit.Find("Canvas/QA").transform.SetParent(cards.transform, false);
        }

        /// <summary>QA with its question table, choices and tips.</summary>
        public static void BuildQA(Transform canvas)
        {
            var panel = Kit.UI("QA", canvas, 1000, 1400, typeof(Image));
            var qa = panel.AddComponent<QA>();
            qa.fileName = "questions";
            qa.questionText = Kit.Text("Question", panel.transform, "", 900, 200);
            qa.card = Kit.UI("Card", panel.transform, 400, 600, typeof(Image)).GetComponent<Image>();
            qa.choice1 = Choice("Choice1", panel.transform);
            qa.choice2 = Choice("Choice2", panel.transform);
            var right = Kit.UI("RightTip", canvas, 800, 300, typeof(Image), typeof(InvokeDisable));
            right.GetComponent<InvokeDisable>().seconds = 3;
            Kit.Text("SeedName", right.transform).gameObject.AddComponent<SeedName>();
            var wrong = Kit.UI("WrongTip", canvas, 800, 300, typeof(Image), typeof(InvokeDisable));
            wrong.GetComponent<InvokeDisable>().seconds = 3;
            Kit.Text("Text", wrong.transform, "(´･ω･`) 答错了\n获得「一瓶水」");
            Kit.Inactive(right, wrong);
            qa.rightRewardTip = right;
            qa.WrongGiftTip = wrong;
            panel.AddComponent<WakeHidden>();
        }

        /// <summary>A choice picture with its right and wrong marks.</summary>
        static Image Choice(string name, Transform parent)
        {
            var b = Kit.Button(name, parent);
            foreach (var mark in new[] { "right", "wrong" })
                Kit.UI(mark, b.transform, 80, 80, typeof(Image)).SetActive(false);
            return b.GetComponent<Image>();
        }

        /// <summary>The seed panel, item buttons and counts, the ghost tree, the ground, the layers'
        /// parents, the tree prefabs, VideoAds, a bird-song bubble and SunnyMagic.</summary>
        public static void BuildSeeds(Transform canvas, Transform world)
        {
            foreach (var layer in SortingLayer.layers.Skip(1)) Kit.Obj(layer.name, world);
            // Three strips of earth, far (Tree1) to near (Tree3), and a root on the middle one, made
            // first so that its trigger comes before the earth's.
            var ground = Kit.Obj("Ground", world).transform;
            Kit.Sprite("Root", ground, new Vector3(-1, -3.3f, 0), false, 0.8f, 0.8f).tag = "Root";
            for (int i = 1; i <= 3; i++)
            {
                var earth = Kit.Sprite("Earth" + i, ground, new Vector3(-3, -0.7f - 1.3f * i, 0), false, 6, 1.2f);
                earth.tag = "Earth";
                earth.GetComponent<SpriteRenderer>().sortingLayerName = "Tree" + i;
            }

            var pop = Bubble(Vector3.zero);
            Engine.MakePrefab(pop);
            Bubble(new Vector3(-3, 2, -1));
            var child = MakeTree("ChildTree", null, 0.6f, 1.2f, pop);
            var self = child.GetComponent<TreeSelf>();
            self.seed = new Sprite("seed"); self.bud = new Sprite("bud"); self.littleTree = new Sprite("littleTree");
            Engine.MakePrefab(child);
            foreach (Tree tree in Enum.GetValues(typeof(Tree)))
                if (tree != Tree.none) Resources.RegisterPrefab("Trees/" + tree, MakeTree(tree.ToString(), new Sprite(tree.ToString()), 1.6f, 2.4f, pop));
            Kit.Find("TreeMaster").GetComponent<TreeMaster>().childTree = child;

            // The ghost tree: its trigger sits at the tapped point, 0.75 below the ghost.
            var ghost = Kit.Sprite("PlantTree", world, Vector3.zero, false, 0.2f, 0.2f, typeof(PlantTree));
            ghost.GetComponent<SpriteRenderer>().sprite = new Sprite("ghost");
            var trigger = ghost.GetComponent<BoxCollider2D>();
            trigger.offset = new Vector2(0, -0.75f);
            trigger.isTrigger = true;
            var light = Kit.Obj("SeedLight", null, typeof(SpriteRenderer));
            Engine.MakePrefab(light);
            var plant = ghost.GetComponent<PlantTree>();
            plant.sampleTree = child;
            plant.seedLight = light;

            var sun = Kit.Sprite("SunnyMagic", world, new Vector3(3, 5, 0), true, 1.5f, 1.5f, typeof(SunnyMagic));
            var sign = sun.GetComponent<SunnyMagic>().sign = Kit.Obj("Sign", sun.transform, typeof(SpriteRenderer));
            sign.SetActive(false);

            // VideoAds keeps the placement of the visitor's ad (HillLetters.cs): the two share one loaded ad,
            // and the ads service is set up with it.
            var ads = Kit.Obj("VideoAds", null, typeof(VideoAds)).GetComponent<VideoAds>();
            UnityEngine.Advertisements.Advertisement.SetUp(ads.myPlacementId);

            var nums = Kit.UI("ObjectNums", canvas, 1000, 100);
            foreach (var item in new[] { Objects.Water, Objects.BirdSongs, Objects.Video, Objects.SunLight, Objects.StarLight })
                Kit.Text(item.ToString(), nums.transform, "", 200, 100).gameObject.AddComponent<ShowObjectNum>().myName = item;

            // The seed panel, opened from the hill and closed by its own button.
            var panel = Kit.UI("SeedPanel", canvas, 1080, 1920);
            var sp = panel.AddComponent<SeedPanel>();
            var bar = Kit.UI("Seeds", panel.transform, 1080, 300, typeof(Image));
            bar.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -800);
            var days = Kit.Text("Days", Kit.UI("DaysTip", panel.transform, 600, 100).transform);
            var just = days.gameObject.AddComponent<JustShowDays>();
            just.text = days;
            days.transform.parent.gameObject.SetActive(false);
            foreach (Tree tree in Enum.GetValues(typeof(Tree)))
                if (tree != Tree.none)
                {
                    // A seed clears an item chosen before (Cancel), then shows the 7 days it gives.
                    var seed = Kit.Button(tree.ToString(), bar.transform, sp.Cancel);
                    seed.onClick.AddListener(() => just.ShowLongerDays(7));
                    seed.gameObject.AddComponent<Seed>().mySpecies = tree;
                }
            void Item<T>(Objects item, int longer, int min = 1) where T : LongerDayButton
            {
                var b = Kit.Button(item.ToString(), bar.transform, () => just.ShowLongerDays(longer)).gameObject.AddComponent<T>();
                b.myObject = item; b.longerDays = longer; b.minAmount = min;
                if (b is VideoLongerDayButton v) v.videoAds = ads;
            }
            Item<LongerDayButton>(Objects.Water, 1);
            Item<LongerDayButton>(Objects.BirdSongs, 3, 50);
            Item<LongerDayButton>(Objects.SunLight, 0);
            Item<LongerDayButton>(Objects.StarLight, 0);
            Item<VideoLongerDayButton>(Objects.Video, 5);
            sp.seedPanel = bar;
            sp.plantTree = ghost;
            sp.b_cacheSeedPanel = Kit.Button("Close", panel.transform, () => panel.SetActive(false), "关闭");

            sp.sowPanel = Kit.UI("SowPanel", panel.transform, 800, 200, typeof(Image));
            Kit.Text("Tip", sp.sowPanel.transform, "点选一块土地");
            sp.sow = Kit.Button("Sow", sp.sowPanel.transform, null, "种下");
            Kit.Button("Cancel", sp.sowPanel.transform, sp.CacheSowPanel, "取消");
            sp.longerPanel = Kit.UI("LongerPanel", panel.transform, 800, 200, typeof(Image));
            sp.longerTreeLife = Kit.Button("Longer", sp.longerPanel.transform, sp.LongerLifeByDays, "续缘");
            sp.longerTreeLife.gameObject.AddComponent<LifeButtonAvoidTree>();
            Kit.Button("Light", sp.longerPanel.transform, sp.UseLightToSunny, "放晴");
            var cancel = Kit.Button("Cancel", sp.longerPanel.transform, sp.Cancel, "取消");
            cancel.onClick.AddListener(sp.CloseLongerLife);
            cancel.onClick.AddListener(sp.CacheSowPanel);
            sp.treeInfos = Kit.UI("TreeInfo", panel.transform, 600, 150, typeof(Image));
            Kit.Text("Text", sp.treeInfos.transform, "", 600, 150);
            sp.SuccessLongerTipPanel = Kit.UI("LongerSuccess", panel.transform, 600, 150, typeof(Image), typeof(InvokeDisable));
            sp.SuccessLongerTipPanel.GetComponent<InvokeDisable>().seconds = 3;
            Kit.Text("Text", sp.SuccessLongerTipPanel.transform, "续缘成功！");
            // TreeInfo stays active so that SeedPanel finds its Text when it wakes; it hides once cleared.
            Kit.Inactive(sp.sowPanel, sp.longerPanel, sp.SuccessLongerTipPanel);
            Kit.Text("LongerDaysText", panel.transform).gameObject.AddComponent<LongerDaysText>();
            sp.cacheSelectedTreeCollider = Kit.Button("HideTree", panel.transform, null, "透视");
            sp.showAllTreesCollider = Kit.Button("ShowTrees", panel.transform, null, "显示全部");
            panel.SetActive(false);
            Kit.Button("SeedButton", canvas, () => panel.SetActive(true), "种子");
        }

        /// <summary>A tree: its sprite with a 3D box tagged Tree, Outline, Shadow and rootPosition/sheshen.</summary>
        static GameObject MakeTree(string name, Sprite sprite, float w, float h, GameObject musicPop)
        {
            var t = Kit.Sprite(name, null, Vector3.zero, true, w, h, typeof(TreeSelf));
            t.tag = "Tree";
            t.GetComponent<SpriteRenderer>().sprite = sprite;
            t.GetComponent<TreeSelf>().musicPop = musicPop;
            Kit.Inactive(Kit.Obj("Outline", t.transform, typeof(SpriteRenderer)));
            Kit.Obj("Shadow", t.transform, typeof(SpriteRenderer), typeof(Shadow));
            var root = Kit.Obj("rootPosition", t.transform);
            root.transform.localPosition = new Vector3(0, -h / 2, 0);
            Kit.Inactive(Kit.Obj("sheshen", root.transform, typeof(SpriteRenderer)));
            return t;
        }

        /// <summary>A bird-song bubble: a body that drifts, with the tappable, fading bubble inside.</summary>
        static GameObject Bubble(Vector3 at)
        {
            var pop = Kit.Obj("SongPop", null, typeof(Rigidbody2D));
            pop.transform.position = at;
            var song = Kit.Sprite("Song", pop.transform, at, false, 0.6f, 0.6f, typeof(SpriteAutoFade), typeof(SongPop)).GetComponent<SongPop>();
            song.musicSpr = new Sprite("music");
            song.pop = new AudioClip("pop", 0.3f);
            song.sounds = new[] { new AudioClip("bird1", 1.5f), new AudioClip("bird2", 1.5f) };
            return pop;
        }
    }

    /// <summary>Host side: the scene holds the quiz panel active in the card strip, so that QA wakes
    /// (QA.instance) when the strip first opens, after ShowCard; it then stays closed until a card opens it.</summary>
    public class WakeHidden : MonoBehaviour
    {
        void Awake() => gameObject.SetActive(false);
    }
}
