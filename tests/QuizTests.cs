/*
 * Runs the game end to end and in process, then checks its printed output and its saved data.
 * QuizTests shares one Server fixture and fills a fresh data folder with Data. Each test passes a
 * line-based script of wait, click, tap and show commands to Example.Run and reads the results
 * back with Load. QuizRuleTests builds a small scene in this process with Scene, then calls the
 * masters directly. Those masters keep their lists and dictionaries in static fields, so each test
 * resets them first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Example;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>The card quiz, seeds, planting, trees, longer life, items and sunny magic.</summary>
    public class QuizTests : IClassFixture<Server>
    {
        /// <summary>
        /// One Server is shared by every test in this class through IClassFixture, and its Url goes
        /// to each Example.Run.
        /// </summary>
        readonly Server server;
        public QuizTests(Server server) { this.server = server; }

        /// <summary>
        /// Every Save and Load here uses these AES settings, so files written by Data and by the
        /// run are read back with the same encryption and password.
        /// </summary>
        static readonly ES3Settings Settings = new ES3Settings(ES3.EncryptionType.AES, "SAVE_PASSWORD_PLACEHOLDER");
        /// <summary>
        /// Waits 1.5 s for the scene, opens the seed panel and lets it settle; tests that work in
        /// the seed panel start their script with this.
        /// </summary>
        const string Open = "wait 1.5\nclick Canvas/SeedButton\nwait 0.3\n";
        /// <summary>
        /// Every Tree value except none, used to build one show line per seed button and to check
        /// that exactly one seed was given.
        /// </summary>
        static readonly Tree[] Trees = Enum.GetValues(typeof(Tree)).Cast<Tree>().Where(t => t != Tree.none).ToArray();

        /// <summary>A data folder holding the given keys, saved as the game saves them; a saved card skips the guide.</summary>
        static string Data(params (string key, object value)[] saves)
        {
            // The data path is set before any Save so ES3 writes into the new folder. The default
            // card is saved first, so a caller's own all_my_cards entry overwrites it.
            Application.persistentDataPath = Example.NewDataFolder();
            ES3.Save("all_my_cards", new List<Card> { new Card(Season.spring, Tree.malus, 1) }, Settings);
            foreach (var (key, value) in saves) ES3.Save(key, value, Settings);
            return Application.persistentDataPath;
        }

        /// <summary>
        /// Sets the data path before loading, because a later Data call or another test may have
        /// moved it to another folder.
        /// </summary>
        static T Load<T>(string data, string key)
        {
            Application.persistentDataPath = data;
            return ES3.Load<T>(key, Settings);
        }

        /// <summary>
        /// The planting time is hours before now, so hours 24 * 5 gives a tree 5 days old; moreLife
        /// is passed to AddLife only when it is nonzero.
        /// </summary>
        static TreeInfo Planted(Tree tree, double hours, float x, int layer, int moreLife = 0)
        {
            var info = new TreeInfo(tree, DateTime.Now.AddHours(-hours), new Vector3(x, -2.5f, 0), layer);
            if (moreLife != 0) info.AddLife(moreLife);
            return info;
        }

        /// <summary>
        /// Regex.Escape makes the line match literally, so a line with brackets or dots is counted
        /// as written, not as a pattern.
        /// </summary>
        static int Count(string output, string line) => Regex.Matches(output, Regex.Escape(line)).Count;

        [Fact]
        public void RightChoiceGivesSeedWrongGivesWater()
        {
            // amygdalus2's questions all have answer 1, amygdalus1's all answer 2.
            var data = Data(("all_my_cards", new List<Card> { new Card(Season.spring, Tree.amygdalus, 2), new Card(Season.spring, Tree.amygdalus, 1) }),
                ("all_my_seeds", new Dictionary<Tree, int>()));
            // One round: open the first card, show its question, pick Choice1 and then Choice2,
            // and wait. Only the first pick is counted, because each tip is expected once.
            var quiz = "click Canvas/Cards/Card\nshow Canvas/Cards/QA/Question\nclick Canvas/Cards/QA/Choice1\nclick Canvas/Cards/QA/Choice2\nwait 1.5\n";
            // The first round takes the amygdalus 2 card, where Choice1 is right, so a seed is
            // given. The second round takes the amygdalus 1 card, where Choice1 is wrong, so one
            // water is given. The second round shows Choice1/right in place of the question.
            var output = Example.Run(server.Url, data, "wait 1.5\nclick Canvas/CardsButton\n" + quiz + "show Canvas/RightTip\n" + quiz.Replace("Question", "Choice1/right") + "show Canvas/WrongTip\nshow Canvas/Cards/QA\nshow Canvas/ObjectNums/Water\nquit\n");
            Assert.Matches("Canvas/Cards/QA/Question: active text=\".+是哪一张？\"", output);
            Assert.Equal(1, Count(output, "正确！"));
            Assert.Equal(1, Count(output, "错误！"));
            Assert.True(output.IndexOf("正确！") < output.IndexOf("错误！"));
            Assert.Contains("Canvas/RightTip: active text=\"(≧∇≦)ﾉ 答对啦！\\n获得「桃树」的种子！\"", output);
            Assert.Contains("Canvas/WrongTip: active", output);
            Assert.Contains("Canvas/Cards/QA/Choice1/right: inactive", output);   // the last quiz's mark is gone
            Assert.Contains("Canvas/Cards/QA: inactive", output);
            Assert.Contains("Canvas/ObjectNums/Water: active text=\"1\"", output);
            // Both cards are used up by the two rounds, right or wrong.
            Assert.Empty(Load<List<Card>>(data, "all_my_cards"));
            Assert.Equal(1, Load<Dictionary<Tree, int>>(data, "all_my_seeds")[Tree.amygdalus]);
        }

        [Fact]
        public void FirstRunGivesOneSeedShownOnItsButton()
        {
            // No card is saved in this folder, so the guide shows, and its Choice must be clicked
            // before the seed panel.
            var data = Example.NewDataFolder();
            var output = Example.Run(server.Url, data, "wait 1.5\nclick EntreScene/guide/Choice\n" + Open + string.Concat(Trees.Select(t => "show Canvas/SeedPanel/Seeds/" + t + "\n")) + "quit\n");
            Assert.Contains("赠送一颗种子", output);
            // Assert.Single both checks that only one tree shows a count of 1 and returns that
            // tree for the saved-seed check.
            var given = Assert.Single(Trees, t => output.Contains("Seeds/" + t + ": active text=\"1\""));
            Assert.Equal(Trees.Length - 1, Trees.Count(t => output.Contains("Seeds/" + t + ": inactive text=\"0\"")));
            Assert.Equal(1, Load<Dictionary<Tree, int>>(data, "all_my_seeds")[given]);
        }

        [Fact]
        public void SowOnEarthNotOnRootAndTheTreeStays()
        {
            var data = Data(("all_my_seeds", new Dictionary<Tree, int> { [Tree.malus] = 2 }));
            // Tapping Root must leave Sow inactive, while tapping Earth2 turns it on; the tree
            // then appears under World/Tree2.
            var output = Example.Run(server.Url, data, Open + "click Canvas/SeedPanel/Seeds/malus\ntap World/Ground/Root\nwait 0.3\nshow Canvas/SeedPanel/SowPanel/Sow\n" +
                "tap World/Ground/Earth2\nwait 0.3\nshow Canvas/SeedPanel/SowPanel/Sow\nclick Canvas/SeedPanel/SowPanel/Sow\nshow SeedLight(Clone)\nshow World/Tree2/ChildTree(Clone)\nquit\n");
            Assert.Contains("Canvas/SeedPanel/SowPanel/Sow: inactive", output);
            Assert.Contains("Canvas/SeedPanel/SowPanel/Sow: active", output);
            Assert.Contains("种下一棵树malus", output);
            Assert.Contains("SeedLight(Clone): active", output);
            Assert.Contains("World/Tree2/ChildTree(Clone): active", output);

            // A second run on the same folder checks that the planted tree is reloaded and that
            // the seed count went from 2 to 1.
            output = Example.Run(server.Url, data, Open + "show World/Tree2/ChildTree(Clone)\nshow Canvas/SeedPanel/Seeds/malus\nquit\n");
            Assert.Contains("World/Tree2/ChildTree(Clone): active", output);
            Assert.Contains("Canvas/SeedPanel/Seeds/malus: active text=\"1\"", output);
            var tree = Assert.Single(Load<List<TreeInfo>>(data, "all_my_trees"));
            // The tree sown on Earth2 is saved with layer value 3, the same layer that later runs
            // show under World/Tree2.
            Assert.Equal((Tree.malus, 3), (tree.Species, tree.LayerValue));
        }

        [Fact]
        public void SavedTreesComeBackByAgeAndTheOldestIsMarked()
        {
            // Layer values map to parents in the order the sorting layers are defined: 1 to Back,
            // 2 to Tree1, 3 to Tree2, 5 to Front. The bombax is 3 days old and given -8 life, so
            // its 10 days shrink to 2 and it has already run out.
            var data = Data(("all_my_trees", new List<TreeInfo>
            {
                Planted(Tree.prunus, 20, -5, 2), Planted(Tree.malus, 24 * 5, -3, 3), Planted(Tree.pyrus, 24 * 9.5, -1, 5),
                Planted(Tree.bombax, 24 * 3, -5, 1, -8),
            }));
            // Trees are checked in the seed panel. The bombax is shown inactive at first, and
            // after 3 s it is expected to be gone.
            var output = Example.Run(server.Url, data, Open + "show World/Tree1/ChildTree(Clone)\nshow World/Back/bombax(Clone)\n" +
                "tap World/Tree2/malus(Clone)\nshow Canvas/SeedPanel/TreeInfo\ntap World/Front/pyrus(Clone)\nshow Canvas/SeedPanel/TreeInfo\n" +
                "show World/Front/pyrus(Clone)/Outline\nshow World/Front/pyrus(Clone)/rootPosition/sheshen\nwait 3\nshow World/Back/bombax(Clone)\nquit\n", 4);
            Assert.Contains("World/Tree1/ChildTree(Clone): active", output);
            Assert.Contains("World/Back/bombax(Clone): inactive", output);
            // A tree lives 10 days: the malus is 5 days old with 5 left, and the pyrus is 9.5 days
            // old with 0 left, shown as 9.
            Assert.Contains("TreeInfo: active text=\"苹果树\\n树龄5天,剩余5天\"", output);
            Assert.Contains("TreeInfo: active text=\"梨树（社神）\\n树龄9天,剩余0天\"", output);
            Assert.Contains("pyrus(Clone)/Outline: active", output);
            Assert.Contains("pyrus(Clone)/rootPosition/sheshen: active", output);
            Assert.Contains("no object at World/Back/bombax(Clone)", output);
            // The saved list drops the expired bombax and keeps the others in their original
            // order.
            Assert.Equal(new[] { Tree.prunus, Tree.malus, Tree.pyrus }, Load<List<TreeInfo>>(data, "all_my_trees").Select(t => t.Species));
        }

        [Fact]
        public void ItemVideoAndSeedEachLengthenATreesLife()
        {
            using var night = new DeviceClock(22);   // the visitor is away, and his ad with him
            var data = Data(("all_my_trees", new List<TreeInfo> { Planted(Tree.pyrus, 24 * 5, -3, 3) }),
                ("all_my_seeds", new Dictionary<Tree, int> { [Tree.pyrus] = 1 }),
                ("all_my_objects", new Dictionary<Objects, int> { [Objects.Water] = 1, [Objects.Video] = 1 }));
            const string tree = "tap World/Tree2/pyrus(Clone)\nclick Canvas/SeedPanel/LongerPanel/Longer\n";
            // Water adds 1 day, a video 5 and a pyrus seed 7, so 13 in total. LeftDay goes from 10
            // to 23, and 23 minus the tree's 5 days of age leaves 18.
            var output = Example.Run(server.Url, data, Open + "click Canvas/SeedPanel/Seeds/Water\nshow Canvas/SeedPanel/LongerDaysText\n" + tree +
                "click Canvas/SeedPanel/Seeds/Video\nshow Canvas/SeedPanel/LongerDaysText\nshow Canvas/SeedPanel/DaysTip/Days\n" + tree +
                "click Canvas/SeedPanel/Seeds/pyrus\n" + tree + "tap World/Tree2/pyrus(Clone)\nshow Canvas/SeedPanel/TreeInfo\nquit\n");
            Assert.Contains("LongerDaysText: active text=\"选择树木续缘1天\"", output);
            Assert.Contains("LongerDaysText: active text=\"选择树木续缘5天\"", output);
            Assert.Contains("Days: active text=\"可续缘5天\"", output);
            Assert.Contains("续缘天数：1\n", output);
            Assert.Contains("续缘天数：5\n", output);
            Assert.Contains("续缘天数：7\n", output);
            Assert.Contains("TreeInfo: active text=\"梨树（社神）\\n树龄5天,剩余18天\"", output);
            Assert.Equal(23, Assert.Single(Load<List<TreeInfo>>(data, "all_my_trees")).LeftDay);
            Assert.Equal(0, Load<Dictionary<Tree, int>>(data, "all_my_seeds")[Tree.pyrus]);
            // Each item and the seed were held once and used once, so all counts end at 0.
            Assert.All(Load<Dictionary<Objects, int>>(data, "all_my_objects").Values, n => Assert.Equal(0, n));
        }

        [Fact]
        public void TappingASongBubbleGivesBirdSongsKeptAfterRestart()
        {
            var data = Data();
            // The bubble is tapped twice, but only one bird song is expected, and the second run
            // checks that it was saved.
            var output = Example.Run(server.Url, data, "wait 1.5\ntap SongPop/Song\ntap SongPop/Song\nwait 0.2\nshow Canvas/ObjectNums/BirdSongs\nquit\n");
            Assert.Contains("Sound: pop", output);
            Assert.Contains("Canvas/ObjectNums/BirdSongs: active text=\"1\"", output);
            output = Example.Run(server.Url, data, "wait 1.5\nshow Canvas/ObjectNums/BirdSongs\nquit\n");
            Assert.Contains("Canvas/ObjectNums/BirdSongs: active text=\"1\"", output);
        }

        [Fact]
        public void DoubleTapOnTheSunWithTheRightLightClearsTheWeather()
        {
            var data = Data(("all_my_objects", new Dictionary<Objects, int> { [Objects.SunLight] = 1, [Objects.StarLight] = 1 }));
            // Each light is tried with a double tap; only the light matching the time of day turns
            // the sign on.
            const string twice = "tap World/SunnyMagic\ntap World/SunnyMagic\n";
            var output = Example.Run(server.Url, data, Open + "show World/SunnyMagic/Sign\nclick Canvas/SeedPanel/Seeds/SunLight\n" + twice +
                "click Canvas/SeedPanel/Seeds/StarLight\n" + twice + "show World/SunnyMagic/Sign\nquit\n");
            Assert.Contains("World/SunnyMagic/Sign: inactive", output);
            Assert.Contains("World/SunnyMagic/Sign: active", output);
            var lights = Load<Dictionary<Objects, int>>(data, "all_my_objects");
            Assert.Equal(1, lights[Objects.SunLight] + lights[Objects.StarLight]);
            // Between 6:00 and 18:00 SunLight is spent and StarLight kept; outside those hours it
            // is the other way round. So exactly one of the two remains.
            bool day = DateTime.Now.Hour >= 6 && DateTime.Now.Hour < 18;
            Assert.Equal(0, lights[day ? Objects.SunLight : Objects.StarLight]);
        }

        [Fact]
        public void TheSeedBarComesBackAfterTheSunnyMagic()
        {
            // At 10:00 SunLight is the right light, so one of the two is spent, and closing the
            // panel afterwards must still hide it.
            using var morning = new DeviceClock(10);
            var data = Data(("all_my_objects", new Dictionary<Objects, int> { [Objects.SunLight] = 2 }));
            var output = Example.Run(server.Url, data, Open + "click Canvas/SeedPanel/Seeds/SunLight\ntap World/SunnyMagic\ntap World/SunnyMagic\n" +
                "click Canvas/SeedPanel/Close\nshow Canvas/SeedPanel\nquit\n");
            Assert.Equal(1, Load<Dictionary<Objects, int>>(data, "all_my_objects")[Objects.SunLight]);
            Assert.Contains("Canvas/SeedPanel: inactive", output);
        }
    }

    /// <summary>Seed, tree and item rules, in this process on a small scene: the example's seed panel,
    /// ground, ghost and tree prefabs with the three masters.</summary>
    public class QuizRuleTests
    {
        static readonly ES3Settings Settings = new ES3Settings(ES3.EncryptionType.AES, "SAVE_PASSWORD_PLACEHOLDER");

        /// <summary>
        /// The masters hold their state in static fields, so each test replaces them before
        /// building. Otherwise trees, seeds or items from an earlier test would carry over.
        /// Fresh.Clock sets whether the clock counts as verified, and Engine.Run(1) lets the built
        /// scene start.
        /// </summary>
        static void Scene(bool verifiedTime, params TreeInfo[] trees)
        {
            Fresh.Start();
            Fresh.Clock(verifiedTime);
            TimeOnHill.day = true;
            TreeMaster.all_my_trees = trees.ToList();
            TreeMaster.oldestTree = null;
            SeedMaster.all_my_seeds = new Dictionary<Tree, int>();
            ObjectsMaster.all_my_objects = new Dictionary<Objects, int>();
            Engine.Build(() =>
            {
                // This order fixes which parent a layer value goes to: 1 is Back and 5 is Front.
                SortingLayer.Define("Back", "Tree1", "Tree2", "Tree3", "Front");
                foreach (var t in new[] { typeof(ObjectsMaster), typeof(SeedMaster), typeof(TreeMaster) }) Kit.Obj(t.Name, null, t);
                HillScene.BuildSeeds(Kit.UI("Canvas", null, 1080, 1920).transform, Kit.Obj("World").transform);
            });
            Engine.Run(1);
        }

        /// <summary>
        /// Layer 3 puts the tree under Tree2, at the same spot for every tree.
        /// </summary>
        static TreeInfo Planted(Tree tree, double hours) => new TreeInfo(tree, DateTime.Now.AddHours(-hours), new Vector3(-3, -2.5f, 0), 3);

        /// <summary>
        /// Inactive trees are searched too. Single fails if no tree, or more than one, holds this
        /// info.
        /// </summary>
        static TreeSelf Of(TreeInfo info) => Kit.Find("World").GetComponentsInChildren<TreeSelf>(true).Single(t => t.me == info);
        /// <summary>
        /// The panel is turned on and given a step, so effects that wait for the panel, such as the
        /// brown tint, have run.
        /// </summary>
        static void OpenSeedPanel() { Kit.Find("Canvas/SeedPanel").SetActive(true); Engine.Step(); }

        [Fact]
        public void TreeStageFollowsAgeAndUnderADayLeftTurnsBrown()
        {
            // The ages pick each stage: 10 h is seed, 20 h is bud, 40 h is littleTree and 72 h is
            // the grown prefab. At 9.5 of 10 days, with half a day left, the tree turns brown.
            TreeInfo seed = Planted(Tree.prunus, 10), bud = Planted(Tree.cerasus, 20), sapling = Planted(Tree.amygdalus, 40),
                grown = Planted(Tree.malus, 72), brown = Planted(Tree.pyrus, 24 * 9.5);
            Scene(true, seed, bud, sapling, grown, brown);
            Assert.Equal(new[] { "seed", "bud", "littleTree" }, new[] { seed, bud, sapling }.Select(i => Of(i).GetComponent<SpriteRenderer>().sprite.name));
            Assert.Equal(new[] { false, true }, new[] { bud, sapling }.Select(i => Of(i).transform.Find("Shadow").gameObject.activeSelf));
            Assert.Equal(new[] { "malus(Clone)", "pyrus(Clone)" }, new[] { grown, brown }.Select(i => Of(i).name));
            OpenSeedPanel();
            Assert.Equal(new Color(0.6f, 0.4f, 0.17f, 0.6f), Of(brown).GetComponent<SpriteRenderer>().color);
            Assert.Equal(Color.white, Of(grown).GetComponent<SpriteRenderer>().color);
        }

        [Fact]
        public void LongerLifeWithNoDaysChosenCostsNothing()
        {
            // A tree 5 days old keeps LeftDay 10 when zero days are chosen, and the water and the
            // seed stay at 1 each.
            var info = Planted(Tree.pyrus, 24 * 5);
            Scene(true, info);
            OpenSeedPanel();
            SeedMaster.all_my_seeds[Tree.pyrus] = 1;
            ObjectsMaster.all_my_objects = new Dictionary<Objects, int> { [Objects.Water] = 1 };
            ObjectsMaster.beUsedObject = Objects.Water;
            SeedPanel.prolongDays = 0;
            TreeSelf.currentClickTree = Of(info);
            SeedPanel.instance.LongerLifeByDays();
            Assert.Equal((10d, 1, 1), (info.LeftDay, ObjectsMaster.all_my_objects[Objects.Water], SeedMaster.instance.HowManySeed(Tree.pyrus)));
        }

        [Fact]
        public void VideosStopAtFiveAndBirdSongsCostFifty()
        {
            // No scene is built here; the master is added alone to a bare GameObject.
            Fresh.Start();
            ObjectsMaster.all_my_objects = new Dictionary<Objects, int> { [Objects.BirdSongs] = 60 };
            var master = new GameObject("ObjectsMaster").AddComponent<ObjectsMaster>();
            // Six videos are added, but the saved count stops at 5.
            for (int i = 0; i < 6; i++) master.AddObject(Objects.Video);
            // With no item selected, RemoveObject takes nothing, so the count stays at 60.
            ObjectsMaster.beUsedObject = Objects.none;
            master.RemoveObject(Objects.BirdSongs);
            Assert.Equal(60, ObjectsMaster.all_my_objects[Objects.BirdSongs]);
            ObjectsMaster.beUsedObject = Objects.BirdSongs;
            master.RemoveObject(Objects.BirdSongs);
            var saved = ES3.Load<Dictionary<Objects, int>>("all_my_objects", new ES3Settings(ES3.EncryptionType.AES, "ES3_PASSWORD_PLACEHOLDER"));
            Assert.Equal((5, 10), (saved[Objects.Video], saved[Objects.BirdSongs]));
            // 10 bird songs are fewer than 50, and the count is expected to end at 0, not at -40.
            master.RemoveObject(Objects.BirdSongs);
            Assert.Equal(0, ObjectsMaster.all_my_objects[Objects.BirdSongs]);
        }

        [Fact]
        public void SeedsNeverGoBelowZeroAndCannotBeSownOnAnUnverifiedClock()
        {
            // An unverified clock: the prunus button shows but can't be pressed, and even invoking
            // its click must not open PlantTree.
            Scene(false);
            SeedMaster.all_my_seeds = new Dictionary<Tree, int> { [Tree.prunus] = 1 };
            OpenSeedPanel();
            var button = Kit.Find("Canvas/SeedPanel/Seeds/prunus").GetComponent<Button>();
            Assert.True(button.gameObject.activeSelf);
            Assert.False(button.interactable);
            button.onClick.Invoke();
            Assert.False(PlantTree.instance.gameObject.activeSelf);
            // Removing twice from one seed must stop at 0, and removing a tree never held must
            // read 0.
            for (int i = 0; i < 2; i++) SeedMaster.instance.RemoveOneSeed(Tree.prunus);
            SeedMaster.instance.RemoveOneSeed(Tree.cynometra);
            Assert.Equal((0, 0), (SeedMaster.instance.HowManySeed(Tree.prunus), SeedMaster.instance.HowManySeed(Tree.cynometra)));
            Assert.Equal(0, ES3.Load<Dictionary<Tree, int>>("all_my_seeds", Settings)[Tree.prunus]);
        }
    }
}
