/*
 * Tests the letters, the letter book, announcements, the visiting traveller and the rewarded ads
 * in two ways. End-to-end tests drive the game through Example.Run with a script of commands
 * against the shared Server fixture, and check the printed output and the saved files. In-process
 * tests build a small scene with Engine.Build, advance time with Engine.Step and Engine.Run, and
 * then inspect statics, components and ES3 saves. Each in-process case starts with Fresh.Start. It
 * then sets static state and saves before Engine.Build, because the built components read that
 * state as they wake.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GoogleMobileAds.Api;
using Ideafixxxer.CsvParser;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;
using Xunit;
using Hill = Example.HillScene;
using Kit = Example.Kit;

namespace Tests
{
    /// <summary>Letters, the letter book, announcements, the visitor and the ads.</summary>
    public class LetterTests : IClassFixture<Server>
    {
        /// <summary>
        /// Shared fixture; its Url is passed to every scripted run and to GetDataFromServer in the
        /// in-process calendar checks.
        /// </summary>
        readonly Server server;
        public LetterTests(Server server) { this.server = server; }

        /// <summary>
        /// Script prefix that waits one second and then clicks the guide choice, so the commands
        /// after it run past the entry scene.
        /// </summary>
        const string Enter = "wait 1\nclick EntreScene/guide/Choice\n";
        /// <summary>
        /// The settings the in-process checks use to read and write the game's ES3 keys; values
        /// only read back when the encryption settings match.
        /// </summary>
        static readonly ES3Settings Saves = new ES3Settings(ES3.EncryptionType.AES, "ES3_PASSWORD_PLACEHOLDER");
        /// <summary>
        /// Five days old, so it passes the four-day condition for choice letters checked in
        /// LetterCalendarRows.
        /// </summary>
        static readonly TreeInfo OldTree = new TreeInfo(Tree.prunus, DateTime.Now.AddDays(-5), Vector3.zero, 0);

        /// <summary>A data folder whose save holds one five-day-old tree (letters wait for a tree).</summary>
        static string WithTree()
        {
            // Every call points persistentDataPath at a new folder, so the ES3.Save below and the
            // game run both use it.
            Application.persistentDataPath = Example.NewDataFolder();
            ES3.Save("all_my_trees", new List<TreeInfo> { OldTree }, new ES3Settings(ES3.EncryptionType.AES, "SAVE_PASSWORD_PLACEHOLDER"));
            return Application.persistentDataPath;
        }

        [Fact]
        public void LetterRequestedHalfAMinuteAfterStart()
        {
            // Taking the last argument as the time scale, 60 turns the 0.2 s wait into about 12
            // game seconds, under the half minute, and the later 2 s wait into about 120.
            var output = Example.Run(server.Url, WithTree(), Enter + "wait 0.2\nshow Canvas/LetterButton\nwait 2\nshow Canvas/LetterButton\nquit\n", 60);
            // The range needs both lines: the inactive report must exist (index 0 or more) and
            // come before the request log, and a missing request line makes the upper bound -1,
            // which fails.
            Assert.InRange(output.IndexOf("Canvas/LetterButton: inactive"), 0, output.IndexOf("请求章节：10"));
            Assert.Contains("Canvas/LetterButton: active", output);
        }

        [Fact]
        public void LetterReadPageByPageIntoTheInboxAndTheBook()
        {
            var data = WithTree();
            // One tap turns the page, and the 0.7 s wait lets the text finish before it is shown.
            const string page = "tap Canvas/Letter/Text\nwait 0.7\nshow Canvas/Letter/Text\n";
            // Two turned pages are shown, and a third tap closes the letter, which is then shown
            // as inactive.
            var output = Example.Run(server.Url, data, Enter + "wait 2\nclick Canvas/LetterButton\n" + page + page + "tap Canvas/Letter/Text\nwait 2\nshow Canvas/Letter\nquit\n", 60);
            Assert.Contains("Canvas/Letter/Text: active text=\"亲爱的山丘主人：\\n你好！我是住在河对岸的邮差。\"", output);
            Assert.Contains("Canvas/Letter/Text: active text=\"从今天起，我会把远方的来信送到你的小屋。\\n请好好照顾这些树。\"", output);
            Assert.Contains("Canvas/Letter: inactive", output);
            Assert.Contains("10章节已存在", output); // the check that follows the reading
            // The first line of the inbox file is skipped, and the next row must start with
            // chapter 10, the letter just read.
            Assert.StartsWith("10,", File.ReadAllLines(Path.Combine(data, "test1.csv"))[1]);
            // A second run on the same data folder, without the entry prefix, opens the book and
            // sees the two pages joined by a line break.
            output = Example.Run(server.Url, data, "wait 0.7\nclick Canvas/BookButton\nwait 0.1\nshow Canvas/LetterBook/Page\nquit\n", 30);
            Assert.Contains("你好！我是住在河对岸的邮差。\\n从今天起", output);
            // An empty page ("$$") is turned like any other.
            Fresh.Start();
            Online();
            // In-process again: the letter part is wired with a SoundMaster so that page turns can
            // play their sound.
            Engine.Build(() => { Canvas(); Hill.Letters(Kit.Obj("NewLettre", null, typeof(NewLettre)).GetComponent<NewLettre>(), Hill.Sounds(Kit.Obj("SoundMaster", null, typeof(SoundMaster)).GetComponent<SoundMaster>())); });
            Engine.Step();
            // Saved straight into the inbox, this text gives three pages whose middle one is
            // empty.
            NewLettre.instance.SaveOneLettre("11", "甲$$乙");
            NewLettre.instance.letterButton.onClick.Invoke();
            // Each pass presses the mouse for one frame, releases it and runs half a second, which
            // is enough for a page to finish typing.
            for (int i = 0; i < 3; i++) { Input.SetMouseButton(0, true, Vector3.zero); Engine.Step(); Input.SetMouseButton(0, false, Vector3.zero); Engine.Run(0.5f); }
            // Three presses reach the third page's text, so the empty middle page did not stall
            // the turning.
            Assert.Equal("乙", Kit.Find("Canvas/Letter/Text").GetComponent<Text>().text);
        }

        [Fact]
        public void LongLetterPagedInTheBookAndTurnedBySwipes()
        {
            Application.persistentDataPath = Example.NewDataFolder();
            // Twenty lines joined by "|" become one chapter; the book shows each "|" as a line
            // break.
            NewLettre.SaveCSV("10", string.Join("|", Enumerable.Range(1, 20).Select(i => "第" + i + "行")));
            var output = Example.Run(server.Url, Application.persistentDataPath, Enter + "wait 0.5\nclick Canvas/BookButton\nwait 0.1\nshow Canvas/LetterBook/Page\n"
                + "swipe left\nshow Canvas/LetterBook/Page\nswipe right\nshow Canvas/LetterBook/Page\nquit\n", 30);
            // Keeps only the three "show" reports of the page, in order: first page, after a left
            // swipe, after a right swipe.
            var pages = output.Split('\n').Where(l => l.StartsWith("Canvas/LetterBook/Page:")).ToArray();
            Assert.Equal(3, pages.Length);
            Assert.Contains("\\n第1行\\n", pages[0]);
            Assert.DoesNotContain("第10行", pages[0]);
            Assert.StartsWith("Canvas/LetterBook/Page: active text=\"第10行", pages[1]);
            // Swiping right returns exactly the first page.
            Assert.Equal(pages[0], pages[2]);
            // On a later page, a shorter text shows its last page.
            Fresh.Start();
            TurnPage book = null;
            // A 600 by 360 text box decides how many lines fit on a page.
            Engine.Build(() => book = Kit.Text("Page", Canvas(), "", 600, 360).gameObject.AddComponent<TurnPage>());
            book.wholeText = string.Join("\n", Enumerable.Range(1, 20));
            book.CheckPage();
            // Moves to the second page of the twenty-line text before the text is shortened.
            book.SendMessage("Next");
            book.wholeText = "短";
            // Re-paging a one-page text while on page two must show its only, last page instead of
            // an index past the end.
            book.CheckPage();
            Assert.Equal("短", book.GetComponent<Text>().text);
        }

        [Fact]
        public void FirstLaunchPostThenTheServersAnnouncement()
        {
            var data = Example.NewDataFolder();
            // The first-launch post has two pages; a click on the button turns to the second, and
            // a click there closes the box.
            var output = Example.Run(server.Url, data, Enter + "wait 0.5\nshow Canvas/ShowAnnounce\nclick Canvas/ShowAnnounce/Button\nshow Canvas/ShowAnnounce\n"
                + "wait 0.1\nclick Canvas/ShowAnnounce/Button\nwait 1.8\nshow Canvas/ShowAnnounce\nquit\n", 30);
            Assert.Contains("Canvas/ShowAnnounce: active text=\"欢迎来到小山丘！\\n每天预约三个小时，第二天就能收到卡片。\"", output);
            Assert.Contains("Canvas/ShowAnnounce: active text=\"答对卡片上的问题，就能得到种子。\\n种下它，看它长大。\"", output);
            Assert.Contains("Canvas/ShowAnnounce: inactive", output);
            // Slowed, so that the announcement fetched at start is in before the check a (scaled) second later.
            output = Example.Run(server.Url, data, "wait 5\nshow Canvas/ShowAnnounce\nquit\n", 0.25f);
            Assert.Contains("Canvas/ShowAnnounce: active text=\"山丘公告\\n邮差开始送信了，留意小屋旁的信箱。\"", output);
        }

        [Fact]
        public void VisitorGreetsShowsAnAdAndGivesALight()
        {
            var data = Example.NewDataFolder();
            const string next = "tap World/MRFsay\nwait 0.7\nshow Canvas/MRFDialog/Text\n";
            string output;
            // Noon on the device clock, because the visitor only comes by day; the script goes
            // through two dialog pages, the ad choice, the ad and the light gift.
            using (new DeviceClock(12))
                output = Example.Run(server.Url, data, Enter + "wait 0.5\n" + next + next + "tap World/MRFsay\nclick Canvas/ChoiceAd/WatchAds\nwait 1.5\n"
                    + "tap World/MRFsay\nwait 0.5\nclick Canvas/ChoiceGift/Light\nwait 0.5\nshow Canvas/MRFDialog/Text\nquit\n", 30);
            Assert.Contains("Canvas/MRFDialog/Text: active text=\"你好，我是路过的旅人慕容。\\n第一次见面，请多关照。\"", output);
            Assert.Contains("Canvas/MRFDialog/Text: active text=\"我常在山间走动，以后会常来看你。\"", output);
            Assert.Contains("看的是广告！", output);
            Assert.Contains("Canvas/MRFDialog/Text: active text=\"礼物收好，我先走啦。\"", output);
            Application.persistentDataPath = data;
            var objects = ES3.Load<Dictionary<Objects, int>>("all_my_objects", Saves);
            // Exactly one light was given, of either kind.
            Assert.Equal(1, objects.GetValueOrDefault(Objects.SunLight) + objects.GetValueOrDefault(Objects.StarLight));
            Assert.Equal(17, ES3.Load<int>("mrfLike", Saves));
        }

        [Fact]
        public void GoogleRewardedAdPaysAndReloads()
        {
            var output = Example.Run(server.Url, Example.NewDataFolder(), Enter + "wait 0.5\nclick Canvas/AdsButton\nquit\n", 30);
            // The reward must be logged, and a fresh load must follow it rather than come before
            // it.
            int shown = output.IndexOf("广告HandleRewardedAdRewarded event received for 10 coins");
            Assert.True(shown > 0);
            Assert.True(output.IndexOf("广告HandleRewardedAd Loaded event received", shown) > shown);
            Assert.Contains("广告HandleRewardedAd Closed event received", output);
        }

        // ---- Rules, in-process ----

        static void Online(bool online = true)
        {
            // Sets whether the clock counts as checked online, and clears both readers' static
            // autoFillBooks so no earlier case's value carries over.
            Fresh.Clock(online);
            ReadCsv.autoFillBooks = null;
            ReadCsvInFile.autoFillBooks = null;
        }

        /// <summary>
        /// Builds a 1080 by 1920 UI root and stores it as HillScene.Canvas, where the scene
        /// builders look for their parent.
        /// </summary>
        static Transform Canvas() => Hill.Canvas = Kit.UI("Canvas", null, 1080, 1920).transform;

        /// <summary>The letter part on these date.csv rows and inbox chapters; returns the chapter asked for after the half minute ("" for none).</summary>
        string Requested(string rows, params string[] inbox)
        {
            Fresh.Start();
            Online();
            // Each inbox chapter gets a placeholder body; only its id matters to the calendar.
            foreach (var id in inbox) NewLettre.SaveCSV(id, "信");
            // Reset so that a state left by an earlier case cannot block the request.
            NewLettre.lettreState = NewLettre.State.none;
            Engine.Build(() =>
            {
                Canvas();
                Hill.Letters(Kit.Obj("NewLettre", null, typeof(NewLettre)).GetComponent<NewLettre>(), null);
                Kit.Obj("GetDataFromServer", null, typeof(GetDataFromServer)).GetComponent<GetDataFromServer>().serverUrl = server.Url;
            });
            // Replaces the calendar after the build with these rows under the header
            // id,sort,start,end,demand.
            DemandLetter.instance.m_ArrayData = new CsvParser().Parse("id,sort,start,end,demand\n" + rows);
            string asked = "";
            // Keeps the id from the last request line; the prefix is five characters long, so
            // Substring(5) leaves only the id.
            Action<string> log = line => { if (line.StartsWith("请求章节：")) asked = line.Substring(5); };
            Debug.Logged += log;
            // At scale 60, the 1.5 s run below is 90 game seconds, well past the half minute.
            Time.timeScale = 60;
            Engine.Run(1.5f);
            // Unsubscribed so that later cases' logs do not write into this closure.
            Debug.Logged -= log;
            return asked;
        }

        [Fact]
        public void LetterCalendarRows()
        {
            // One tree, a count of two for prunus and no oldest tree; the choice case below sets
            // oldestTree itself.
            TreeMaster.all_my_trees = new List<TreeInfo> { OldTree };
            TreeMaster.sameTrees = new Dictionary<Tree, int> { [Tree.prunus] = 2 };
            TreeMaster.oldestTree = null;
            // Rows not started, ended, without a start or already in the inbox are passed; the first due one is asked for.
            Assert.Equal("6", Requested("1,main,2099-01-01,,\n2,main,2020-01-01,2020-12-31,\n4,main,,,\n5,main,2020-01-01,,\n6,main,2020-01-01,2099-01-01,\n7,main,2020-01-01,,", "5"));
            // Serial: a first chapter waits for every demand to be met, a later one for the first chapter in the inbox.
            Assert.Equal("", Requested("81,serial,2020-01-01,,1>2;2>1\n82,serial,2020-01-01,,\n91,serial,2020-01-01,,x"));
            Assert.Equal("81", Requested("81,serial,2020-01-01,,1>2"));
            // With 81 already in the inbox, the later chapter 82 is asked.
            Assert.Equal("82", Requested("81,serial,2020-01-01,,1>2\n82,serial,2020-01-01,,", "81"));
            // Choice: only with a tree past four days, as one of two versions.
            Assert.Equal("", Requested("3,choice,2020-01-01,,"));
            TreeMaster.oldestTree = OldTree;
            // With a five-day-old oldest tree, the choice row asks for chapter 3 with a version
            // digit added: 31 or 32.
            Assert.Contains(Requested("3,choice,2020-01-01,,"), new[] { "31", "32" });
            // No tree: nothing.
            TreeMaster.all_my_trees = new List<TreeInfo>();
            // The tree list is now empty, so even a plain due main row is not asked.
            Assert.Equal("", Requested("10,main,2020-01-01,,"));
        }

        [Fact]
        public void ChapterAlreadyInTheInboxIsNotShownAgain()
        {
            Fresh.Start();
            Online();
            NewLettre.SaveCSV("10", "旧信");
            NewLettre.lettreState = NewLettre.State.none;
            Engine.Build(() =>
            {
                Canvas();
                Hill.Letters(Kit.Obj("NewLettre", null, typeof(NewLettre)).GetComponent<NewLettre>(), null);
            });
            Engine.Step();
            // The same chapter id arrives with new text while the old one sits in the inbox.
            NewLettre.instance.SaveOneLettre("10", "新信");
            NewLettre.instance.letterButton.onClick.Invoke();
            Engine.Run(1.5f);
            // The letter does not open, the state stays at newLettre, and the file keeps its
            // header and a single row.
            Assert.False(Kit.Find("Canvas/Letter").activeSelf);
            Assert.Equal(NewLettre.State.newLettre, NewLettre.lettreState);
            Assert.Equal(2, File.ReadAllLines(Application.persistentDataPath + EntreScene.letterPath).Length);
        }

        /// <summary>ShowAnnounce after its check, with this announcement seen last and today's from the server.</summary>
        static ShowAnnounce Announce(string seen, string today, bool online = true)
        {
            Fresh.Start();
            Online(online);
            // The announcement seen last; ShowAnnounce compares today's text with it.
            ES3.Save("usedAnnouce", seen, Saves);
            // Today's announcement is set directly instead of being fetched from the server.
            GetDataFromServer.todayAnnounce = today;
            Engine.Build(() =>
            {
                var box = Kit.UI("ShowAnnounce", Canvas(), 800, 400, typeof(Image));
                Kit.Text("Text", box.transform);
                box.AddComponent<ShowAnnounce>();
                Hill.Announce(box);
            });
            // Runs past the announcement's check, so the returned state is final.
            Engine.Run(1.5f);
            return ShowAnnounce.instance;
        }

        [Fact]
        public void AnnouncementShownOnceAndSizedToItsText()
        {
            // Hidden when today's text equals the one seen, when it is empty, or when the clock is
            // not checked online.
            Assert.False(Announce("公告", "公告").gameObject.activeSelf);
            Assert.False(Announce("公告", "").gameObject.activeSelf);
            Assert.False(Announce("公告", "新公告", online: false).gameObject.activeSelf);
            var box = Announce("公告", "新公告");
            Assert.Equal("新公告", box.GetComponentInChildren<Text>().text);
            // Showing it records it as seen, so the next launch hides it.
            Assert.Equal("新公告", ES3.Load<string>("usedAnnouce", Saves));
            // Width 90 + 6 × 20 = 210 and height 80 + 10 = 90 for a single line of three wide
            // characters.
            Assert.Equal(new Vector2(90 + 6 * 20, 80 + 10), ((RectTransform)box.transform).sizeDelta); // 3 wide characters count 6
        }

        /// <summary>The visitor with its dialog, choices and ad, after its Awake (Start runs on the first frame).</summary>
        static MRFsay Visitor(bool online = true)
        {
            Online(online);
            // Resets statics that earlier cases may have set, so the visitor's menu and gift flags
            // start from known values.
            HouseMenu.allow_houseMenu = true;
            ObjectsMaster.mrf_gift = false;
            MRFsay say = null;
            Engine.Build(() =>
            {
                Canvas();
                Hill.World = Kit.Obj("World").transform;
                // The gift choices look for an ObjectsMaster object, so one must exist.
                Kit.Obj("ObjectsMaster", null, typeof(ObjectsMaster));
                say = Hill.Visitor(Hill.Sounds(Kit.Obj("SoundMaster", null, typeof(SoundMaster)).GetComponent<SoundMaster>()));
            });
            return say;
        }

        [Fact]
        public void VisitorComesByDayWithACheckedClock()
        {
            // Coming at noon on a checked clock is tested above; here the three ways it stays away.
            foreach (var (hour, online) in new[] { (4, true), (21, true), (12, false) })
                using (new DeviceClock(hour))
                {
                    Fresh.Start();
                    var say = Visitor(online);
                    Engine.Run(1f);
                    Assert.False(say.gameObject.activeSelf);
                }
        }

        [Fact]
        public void VisitorDailyCountsAndAffectionBounds()
        {
            using var clock = new DeviceClock(12);
            string today = DateTime.Now.ToShortDateString();
            // Back the same day: the day's ad count is restored, and the visitor comes once an ad is ready.
            Fresh.Start();
            // The save holds the visit date and a number after ";".
            ES3.Save("mrfComeDate", today + ";1", Saves);
            ES3.Save("todayAdsCount", 3, Saves);
            ES3.Save("mrfLike", 19, Saves);
            ES3.Save("likeAds", 20, Saves);
            // Zeroed here so the assert below proves the value came back from the save.
            MRFsay.todayAdsCount = 0;
            var say = Visitor();
            Engine.Run(3f);
            Assert.Equal(3, MRFsay.todayAdsCount);
            Assert.Equal(MRFsay.State.secondeCome, say.stateNow);
            // An ad raises the count by one or two, held at five, and affection held at 20.
            MRFsay.todayAdsCount = 4;
            say.WatchAds();
            Assert.Equal(5, ES3.Load<int>("todayAdsCount", Saves));
            Assert.Equal(20, ES3.Load<int>("mrfLike", Saves));
            Assert.Equal(20, ES3.Load<int>("likeAds", Saves));
            // At five more ads are refused; the visitor says so once and the count passes five.
            say.stateNow = MRFsay.State.watchAdsOrNot;
            // At five ads, WatchAds leaves the state unchanged.
            say.WatchAds();
            Assert.Equal(MRFsay.State.watchAdsOrNot, say.stateNow);
            say.stateNow = MRFsay.State.finishJob;
            say.SendMessage("OnMouseDown");
            Engine.Run(3f);
            Assert.Equal("今天已经看了很多广告啦，明天再来吧。", say.typewriter.GetComponent<Text>().text);
            // Saying the refusal line raises the stored count to 6, past five.
            Assert.Equal(6, ES3.Load<int>("todayAdsCount", Saves));
            // A welcome at the cap leaves affection at 20.
            say.Welcome();
            Assert.Equal(20, ES3.Load<int>("mrfLike", Saves));
            // Sent away: affection falls by five, not below 0, and the day is marked for the next visit.
            Fresh.Start();
            ES3.Save("mrfLike", 3, Saves);
            say = Visitor();
            Engine.Run(1f);
            say.GoAway();
            // 3 − 5 is held at 0, and likeAds falls to 0 as well.
            Assert.Equal(0, ES3.Load<int>("mrfLike", Saves));
            Assert.Equal(0, ES3.Load<int>("likeAds", Saves));
            Assert.Equal(today + ";8", ES3.Load<string>("mrfComeDate", Saves));
            // A new day starts the counts again.
            Fresh.Start();
            ES3.Save("mrfComeDate", "1/1/2000;1", Saves);
            ES3.Save("todayAdsCount", 6, Saves);
            ES3.Save("mrfLike", 20, Saves);
            // Seeded so the random draws made during the visit repeat from run to run.
            UnityEngine.Random.InitState(1);
            say = Visitor();
            Engine.Run(1f);
            Assert.Equal(MRFsay.State.firstCome, say.stateNow);
            // The saved old date makes this a new day, so both the saved and the static ad counts
            // start again from 0.
            Assert.Equal(0, ES3.Load<int>("todayAdsCount", Saves));
            Assert.Equal(0, MRFsay.todayAdsCount);
        }

        /// <summary>A visitor watching an ad; mine: the ad was shown by its own MRF_AdsLoad, whose result is not heard yet.</summary>
        static MRF_AdsLoad Watching(bool mine)
        {
            Fresh.Start();
            var ads = Visitor().mRF_AdsLoad;
            // Called before Start, which is where the ad object registers as a listener, so this
            // ad counts as its own.
            if (mine) ads.ShowRewardedVideo(); // before its Start, which makes it a listener
            Engine.Run(1f);
            // Forced so that every case begins while the player watches.
            ads.mrfsay.stateNow = MRFsay.State.playerWatching;
            return ads;
        }

        [Fact]
        public void VisitorAdSkippedFailedOrInError()
        {
            using var clock = new DeviceClock(12);
            var ads = Watching(true);
            ads.OnUnityAdsDidFinish(ads.myPlacementId, ShowResult.Skipped);
            Assert.Equal(MRFsay.State.noGift, ads.mrfsay.stateNow);
            // The press, held through a 2 s run, moves the visitor from noGift on to finishJob
            // with its line.
            Input.SetMouseButton(0, true, Vector3.zero);
            Engine.Run(2f);
            Assert.Equal(MRFsay.State.finishJob, ads.mrfsay.stateNow);
            Assert.Equal("没看完广告，就没有礼物哦。", ads.mrfsay.typewriter.GetComponent<Text>().text);
            Assert.False(ObjectsMaster.mrf_gift);

            ads = Watching(true);
            ads.OnUnityAdsDidFinish(ads.myPlacementId, ShowResult.Failed);
            // A failed show goes back to waiting for an ad and marks none as loaded.
            Assert.Equal(MRFsay.State.playerWaitAds, ads.mrfsay.stateNow);
            Assert.False(ads.mrfsay.adsLoaded);

            ads = Watching(true);
            ads.OnUnityAdsDidError("no fill");
            Assert.Equal(MRFsay.State.noGift, ads.mrfsay.stateNow);

            ads = Watching(false); // another script's ad
            ads.OnUnityAdsDidFinish(ads.myPlacementId, ShowResult.Skipped);
            // A result for an ad it did not show is ignored.
            Assert.Equal(MRFsay.State.playerWatching, ads.mrfsay.stateNow);

            ads = Watching(true); // another placement's ad, then its own heard after a scene change
            // A different placement is ignored; after the scene is reset, showing its own
            // placement must not give a gift.
            ads.OnUnityAdsDidFinish("video", ShowResult.Finished);
            Fresh.Start();
            Advertisement.Show(ads.myPlacementId);
            Assert.False(ObjectsMaster.mrf_gift);
        }

        [Fact]
        public void GoogleAdRetriesAfterFailuresAndWaitsForALoad()
        {
            Fresh.Start();
            AdsBasic ads = null;
            Engine.Build(() => ads = Kit.Obj("AdsBasic", null, typeof(AdsBasic)).GetComponent<AdsBasic>());
            var log = new List<string>();
            Action<string> hear = log.Add;
            Debug.Logged += hear;
            try
            {
                // A failed load loads a new ad four seconds later.
                var first = ads.rewardedAd;
                // 3.9 s keeps the old ad, and 0.2 s more (4.1 in all) replaces it.
                ads.HandleRewardedAdFailedToLoad(null, new AdErrorEventArgs { Message = "no fill" });
                Engine.Run(3.9f);
                Assert.Same(first, ads.rewardedAd);
                Engine.Run(0.2f);
                Assert.NotSame(first, ads.rewardedAd);
                // A failed show reloads and shows again five seconds later; the sixth failure in a row only logs.
                for (int i = 0; i < 6; i++) ads.HandleRewardedAdFailedToShow(null, new AdErrorEventArgs { Message = "not ready" });
                Assert.Single(log, l => l.StartsWith("广告HandleRewardedAd FailedToShow event received"));
                Engine.Run(5.1f);
                Assert.Contains("广告HandleRewardedAdRewarded event received for 10 coins", log);
                // Without a reload after the close, the next choice waits for an ad and shows it once loaded.
                ads.autoReload = false;
                // With autoReload off, the first choice uses the loaded ad, so the second one has
                // none to show.
                ads.UserChoseToWatchAd();
                log.Clear();
                ads.UserChoseToWatchAd();
                // With no ad loaded, nothing is logged in 5.1 s; after a new ad loads, the waiting
                // choice shows it and pays within 5 s.
                Engine.Run(5.1f);
                Assert.Empty(log);
                ads.CreateAndLoadRewardedAd();
                Engine.Run(5f);
                Assert.Contains("广告HandleRewardedAdRewarded event received for 10 coins", log);
            }
            finally { Debug.Logged -= hear; }
        }
    }
}
