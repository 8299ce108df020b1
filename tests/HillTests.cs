/*
 * Checks the hill scene: the day phase and sky, weather from the save, the server or the cards,
 * rain, the camera's zoom, pan, tilt and glide to the house, paging panels, notes and links,
 * sounds, quitting, drawing order and fades. The first tests run the whole game with a script and
 * read its printed object states and log. The rest build a few components in this process with
 * Engine.Build, set the static flags those components share, then step or run the engine and
 * inspect the objects. Statics such as TimeOnHill.day, StopMoveCamera.menusOn and
 * MRFsay.todayAdsCount persist between tests, so each in-process test sets the ones it depends on
 * after Fresh.Start.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>The hill's sky, weather, camera, panels, notes, sound, quit and drawing order.</summary>
    public class HillTests : IClassFixture<Server>
    {
        readonly Server server;
        public HillTests(Server server) { this.server = server; }

        /// <summary>
        /// Script prefix that enters the hill: wait, choose in the guide to start a game, then wait
        /// again.
        /// </summary>
        const string Enter = "wait 1\nclick EntreScene/guide/Choice\nwait 1\n";

        /// <summary>
        /// The phase line the game logs for an hour: before 6 or from 18 on is night, 6 is sunrise,
        /// and the rest is day; for example 17 gives day and 18 gives night.
        /// </summary>
        static string Phase(int hour) => hour < 6 || hour >= 18 ? "晚上" : hour == 6 ? "日出" : "白天";
        /// <summary>
        /// Whole lines are compared after trimming, so a phase word inside a longer log line does
        /// not count.
        /// </summary>
        static bool HasLine(string output, string line) => output.Split('\n').Any(l => l.Trim() == line);

        [Fact]
        public void SkyFollowsTheDeviceHour()
        {
            // The hour is read before the run and compared with the hour after it, so a run that
            // crosses an hour boundary still matches one of the two.
            int before = DateTime.Now.Hour;
            var output = Example.Run(server.Url, Example.NewDataFolder(), Enter + "show World/Sky/Night\nshow World/Sky/Stars\nquit\n");
            var phase = HasLine(output, Phase(before)) ? Phase(before) : Phase(DateTime.Now.Hour);
            Assert.True(HasLine(output, phase));
            // At sunrise the night objects and stars show at once, then fade off a few seconds later.
            var dark = phase == "白天" ? "inactive" : "active";
            Assert.Contains("World/Sky/Night: " + dark, output);
            Assert.Contains("World/Sky/Stars: " + dark, output);
        }

        [Fact]
        public void WeatherTakesTheServersNumber()
        {
            // A server whose messages hold today's weather: 1, clouds.
            var data = Example.NewDataFolder();
            var file = Path.Combine(data, "messages.json");
            // The weather entry's Id is the year, month and day joined without padding, plus "00";
            // month 3, day 5 gives the year followed by 3500.
            var id = DateTime.Now.Year.ToString() + DateTime.Now.Month + DateTime.Now.Day + "00";
            File.WriteAllText(file, "{\"ads\":[],\"announce\":[{\"Announce\":\"公告\",\"Id\":1}],\"weather\":[{\"Announce\":\"1\",\"Id\":" + id + "}],\"plot\":[]}");
            int port = Server.FreePort();
            // A separate server process on a free port, given the port and the messages file; its
            // whole process tree is killed in finally.
            using var process = Server.Start("GameServer.dll", port + " \"" + file + "\"");
            try
            {
                // Blocks until the server writes its first line, before the game is started
                // against it.
                process.StandardOutput.ReadLine();
                var output = Example.Run("http://127.0.0.1:" + port, data, Enter + "show World/Weather/Cloud0\nshow World/Weather/Rain\nquit\n");
                Assert.DoesNotContain("今日天气：", output);
                Assert.Contains("World/Weather/Cloud0: active", output);
                Assert.Contains("World/Weather/Rain: inactive", output);
                // A returning player loads the hill before the day's data is in; the weather waits for it.
                output = Example.Run("http://127.0.0.1:" + port, data, "wait 3\nshow World/Weather/Cloud0\nquit\n");
                Assert.Contains("World/Weather/Cloud0: active", output);
            }
            finally { process.Kill(true); }
        }

        [Fact]
        public void TappingTheHouseGlidesToItAndOpensTheMenu()
        {
            const string cam = "show Main Camera\n";
            // The camera is shown once before any gesture and once after each of the four
            // gestures; the swipe and tap then check that the house menu opens only after the
            // wait.
            var output = Example.Run(server.Url, Example.NewDataFolder(), Enter + cam + "wheel 3\n" + cam + "pinch in\n" + cam + "pinch out\n" + cam + "tilt 0.5 0\n" + cam +
                "swipe left\ntap World/House\nshow Canvas/HouseMenu\nwait 1\nshow Canvas/HouseMenu\nquit\n", 2);
            Assert.Contains("Canvas/HouseMenu: inactive", output);
            Assert.Contains("Canvas/HouseMenu: active", output);
            // The wheel and spreading fingers zoom in, closing fingers zoom out; tilting to the right drifts the view left.
            var views = System.Text.RegularExpressions.Regex.Matches(output, @"Main Camera: active position=\((\S+), \S+, \S+\) size=(\S+)")
                .Select(m => (x: float.Parse(m.Groups[1].Value, System.Globalization.CultureInfo.InvariantCulture), size: float.Parse(m.Groups[2].Value, System.Globalization.CultureInfo.InvariantCulture))).ToArray();
            // Each camera line gives its x and orthographic size, parsed with the invariant
            // culture so the parse does not depend on the machine's decimal separator. views[0]
            // comes before any gesture, and each later entry follows one gesture in order: wheel,
            // pinch in, pinch out, tilt.
            Assert.Equal(5, views.Length);
            Assert.True(views[1].size < views[0].size && views[2].size > views[1].size && views[3].size < views[2].size);
            Assert.True(views[4].x < views[3].x);
        }

        [Fact]
        public void PanelsPageByButtonsAndSwipes()
        {
            // Opens the book from the house menu and pages with its button and swipes, including a
            // second left swipe on the last page. It closes the book by swiping down, then reopens
            // the menu to page the guide.
            var output = Example.Run(server.Url, Example.NewDataFolder(), Enter + "tap World/House\nwait 1\nclick Canvas/HouseMenu/Book\nshow Canvas/HouseMenu\n" +
                "click Canvas/PlantBook/Buttons/Page1\nswipe left\nshow Canvas/PlantBook/Page2\nswipe left\nshow Canvas/PlantBook/Page2\nswipe right\nshow Canvas/PlantBook/Page1\n" +
                "swipe down\nshow Canvas/PlantBook\ntap World/House\nwait 1\nclick Canvas/HouseMenu/Help\nclick Canvas/Guide/Next\nshow Canvas/Guide/Page2\nshow Canvas/Guide/Next\nquit\n", 2);
            Assert.Contains("Canvas/HouseMenu: inactive", output);
            Assert.Contains("Canvas/PlantBook/Page2: active", output);
            // The second left swipe keeps page 2 open, so it is never printed as inactive.
            Assert.DoesNotContain("Canvas/PlantBook/Page2: inactive", output);
            Assert.Contains("Canvas/PlantBook/Page1: active", output);
            // The guide's second page is its last, so Next hides there.
            Assert.Contains("Canvas/Guide/Page2: active text=\"左右滑动翻页\"", output);
            Assert.Contains("Canvas/Guide/Next: inactive", output);
            Assert.Contains("Canvas/PlantBook: inactive", output);
        }

        [Fact]
        public void ABookPagesSunLightShowsEachTimeThePageOpensByDay()
        {
            // Held for the whole test and disposed at its end by using.
            using var morning = new DeviceClock(10);
            const string page = "click Canvas/PlantBook/Buttons/Page0\nwait 0.5\nshow Canvas/PlantBook/Page0/Light\n";
            var output = Example.Run(server.Url, Example.NewDataFolder(), Enter + "click Canvas/PlantBookButton\n" + page + "click Canvas/PlantBook/Flower\n" + page + "quit\n");
            // The light shows on both openings: once from the tab button, and again after leaving
            // through the flower and opening the page once more.
            Assert.Equal(2, output.Split("Canvas/PlantBook/Page0/Light: active").Length - 1);
        }

        [Fact]
        public void NotesLinksAndTheDate()
        {
            // Shows the date clock, opens the book through the watch and book buttons, reads the
            // ticket note, follows the link and shows the debug log.
            var output = Example.Run(server.Url, Example.NewDataFolder(), Enter + "tap World/House\nwait 1\nshow Canvas/HouseMenu/Clock\nclick Canvas/HouseMenu/Watch\nclick Canvas/HouseMenu/Book\n" +
                "click Canvas/PlantBook/Notes/ticket\nshow Canvas/PlantBook/Notes/NoteBox\nclick Canvas/PlantBook/Link\nshow Canvas/Debug/Log\nquit\n", 2);
            Assert.Contains("Canvas/HouseMenu/Clock: active text=\"" + DateTime.Now.ToShortDateString() + "\"", output);
            Assert.Contains("Canvas/PlantBook/Notes/NoteBox: active text=\"门票\\n看完视频得到的门票，可以让树多活几天。\"", output);
            Assert.Contains("OpenURL: https://example.com/hill", output);
            // The log line's text must contain the expected word anywhere after its opening quote.
            Assert.Matches("Canvas/Debug/Log: active text=\".*广告", output);
        }

        [Fact]
        public void ClicksPlayAndBirdsSingByDay()
        {
            var output = Example.Run(server.Url, Example.NewDataFolder(), Enter + "tap World/House\nwait 1\nclick Canvas/HouseMenu/Help\nwait 1\nquit\n");
            Assert.Contains("Sound: click on Source", output);
            // Birds sound exactly when the logged phase is day or sunrise, and never otherwise.
            Assert.Equal(HasLine(output, "白天") || HasLine(output, "日出"), output.Contains("Sound: bird on Bird"));
        }

        [Fact]
        public void EscapeOpensTheQuitPanelAndItsButtonQuits()
        {
            // Escape opens the panel, Yes quits, and the last show must not find an active canvas.
            var output = Example.Run(server.Url, Example.NewDataFolder(), Enter + "show Canvas/QuitPanel\nkey escape\nshow Canvas/QuitPanel\nclick Canvas/QuitPanel/Yes\nshow Canvas\n");
            Assert.Contains("Canvas/QuitPanel: inactive", output);
            Assert.Contains("Canvas/QuitPanel: active", output);
            Assert.Contains("Application.Quit", output);
            Assert.DoesNotContain("Canvas: active", output);
        }

        [Fact]
        public void TheStartTipFadesAwayAndATestTreeGrows()
        {
            // The tip is checked at the start and again after seven seconds, and a test tree is
            // spawned from the debug button in between.
            var output = Example.Run(server.Url, Example.NewDataFolder(), Enter + "show Canvas/Tip\nclick Canvas/Debug/TestTree\nshow World/Back/ChildTree(Clone)\nwait 7\nshow Canvas/Tip\nquit\n");
            Assert.Contains("World/Back/ChildTree(Clone): active", output);
            Assert.Contains("Canvas/Tip: active", output);
            Assert.Contains("Canvas/Tip: inactive", output);
        }

        // ---- The rules, in this process ----

        static GameObject Fade(string name)
        {
            // Deactivated before return, so each test decides when the fade turns on.
            var go = new GameObject(name, typeof(SpriteRenderer), typeof(SpriteAutoFade));
            go.SetActive(false);
            return go;
        }

        [Theory]
        [InlineData("night", 1, 13, false)]
        [InlineData("sunrise", 0, 12, false)]
        [InlineData("day", -1, 1, false)]
        [InlineData("sunset", -6, 0, true)]
        public void TimeOnHillSetsThePhaseFromTheHour(string phase, int sunrise, int sunset, bool dayBefore)
        {
            Fresh.Start();
            int hour = DateTime.Now.Hour;
            TimeOnHill.day = dayBefore;
            int rises = 0, sets = 0;
            // Counters are attached to the static events before the build and removed right after
            // it, so only the start-up decision is counted and no handler stays for other tests.
            TimeOnHill.Dele rise = () => rises++, set = () => sets++;
            TimeOnHill.SunRise += rise; TimeOnHill.SunSet += set;
            GameObject[] nights = null; GameObject star = null, glow = null;
            Engine.Build(() =>
            {
                nights = new[] { Fade("Night"), Fade("Lights") };
                star = Fade("Stars"); glow = Fade("Glow");
                var t = new GameObject("TimeOnHill").AddComponent<TimeOnHill>();
                t.nights = nights; t.star = star; t.sunrise_set = glow;
                // Sunrise and sunset are placed around the current hour: night puts sunrise an
                // hour ahead; sunrise puts it at this hour; day puts it an hour behind with sunset
                // an hour ahead; sunset puts sunset at this hour after a day.
                t.sunrise = hour + sunrise; t.sunset = hour + sunset;
            });
            TimeOnHill.SunRise -= rise; TimeOnHill.SunSet -= set;

            // Only sunrise and sunset fire their event, once each. The lights show at night and at
            // sunset but not at sunrise, the night object shows in every phase but day, the glow
            // only at sunset, and the day flag is saved.
            Assert.Equal(phase == "sunrise" || phase == "day", TimeOnHill.day);
            Assert.Equal(phase == "sunrise" || phase == "sunset", TimeOnHill.sunRiseOrSeting);
            Assert.Equal((phase == "sunrise" ? 1 : 0, phase == "sunset" ? 1 : 0), (rises, sets));
            Assert.Equal(phase is "night" or "sunrise", star.activeSelf);
            Assert.Equal(phase != "day", nights[0].activeSelf);
            Assert.Equal(phase is "night" or "sunset", nights[1].activeSelf);
            Assert.Equal(phase == "sunset", glow.activeSelf);
            Assert.Equal(TimeOnHill.day, ES3.Load<bool>("today_timeOnHill_day", new ES3Settings()));
        }

        static WeatherMaster Weather(string saved, int server, int[] six, int stopRainTime, out GameObject rain, out GameObject[] clouds)
        {
            Fresh.Start();
            // A null weather leaves the key unwritten, so the server number or the cards decide.
            if (saved != null) ES3.Save<string>("saveTodayWeather", saved, new ES3Settings());
            GetDataFromServer.weatherNum = server;
            GetDataFromServer.sixTreeSpecies = six;
            WeatherMaster master = null; GameObject r = null; GameObject[] c = null;
            Engine.Build(() =>
            {
                r = new GameObject("RainCloud", typeof(SpriteRenderer), typeof(CloudDisappear));
                c = new[] { Fade("Cloud0"), Fade("Cloud1") };
                r.SetActive(false);
                var time = new GameObject("TimeOnHill");
                // The object is inactive before TimeOnHill is added, so that component never
                // starts and sets no phase of its own during these tests.
                time.SetActive(false);
                master = new GameObject("WeatherMaster").AddComponent<WeatherMaster>();
                master.rain = new[] { r }; master.cloud = c; master.rainbow = Fade("Rainbow");
                master.timeOnHill = time.AddComponent<TimeOnHill>();
                master.rainbow_dayPos = time.transform;
                master.stopRainTime = stopRainTime;
            });
            Engine.Step();
            rain = r; clouds = c;
            return master;
        }

        static string Today(int days = 0) => DateTime.Now.AddDays(days).ToShortDateString();

        [Theory]
        [InlineData("today;1", 3, 2, true)]      // today's saved weather comes first
        [InlineData("yesterday;0", 1, 0, true)]  // a save of another day does not count: the server's number
        [InlineData(null, -6, 5, true)]          // then the six cards' sum: 5 is cloudy
        [InlineData(null, -6, 10, false)]        // 0 is sunny
        public void WeatherComesFromTheSaveThenTheServerThenTheCards(string saved, int server, int sum, bool cloudy)
        {
            // The words today and yesterday in a case become those short dates, so "today;1" turns
            // into today's date followed by ";1".
            saved = saved?.Replace("yesterday", Today(-1)).Replace("today", Today());
            Weather(saved, server, new[] { sum, 0, 0, 0, 0, 0 }, 6, out var rain, out var clouds);
            Assert.True(clouds.All(c => c.activeSelf == cloudy));
            Assert.False(rain.activeSelf);
        }

        [Fact]
        public void RainStopsAtItsHour()
        {
            int hour = DateTime.Now.Hour;
            TimeOnHill.day = false;
            // Weather 2 with all-one cards rains while the stop hour is still ahead and is dry
            // once it has passed.
            Weather(null, 2, new[] { 1, 1, 1, 1, 1, 1 }, hour + 1, out var rain, out _);
            Assert.True(rain.activeSelf);
            Weather(null, 2, new[] { 1, 1, 1, 1, 1, 1 }, hour - 1, out rain, out _);
            Assert.False(rain.activeSelf);

            // At the stop hour the rain clears ten seconds in: the rain cloud fades and the sun is saved.
            Weather(null, 2, new[] { 1, 1, 1, 1, 1, 1 }, hour, out rain, out _);
            Assert.True(rain.activeSelf);
            // One second short of the clearing, the sun has not been saved yet.
            Engine.Run(9);
            Assert.False(ES3.KeyExists("saveTodayWeather"));
            Engine.Run(50);
            Assert.False(rain.activeSelf);
            Assert.Equal(Today() + ";0", ES3.Load<string>("saveTodayWeather", new ES3Settings()));

            // The cards' sum also sets the stop hour: 30 gives 6, 0 gives the earliest, 1.
            Assert.Equal(6, Weather(null, -6, new[] { 5, 5, 5, 5, 5, 5 }, 0, out _, out _).stopRainTime);
            Assert.Equal(1, Weather(null, -6, new[] { 0, 0, 0, 0, 0, 0 }, 0, out _, out _).stopRainTime);
        }

        [Fact]
        public void RainDropsRippleOnTheRiverAndStopWhenTheCloudsGo()
        {
            Fresh.Start();
            UnityEngine.Random.InitState(7);
            // The ripple pool is a private static array, set to null so that drops in this scene
            // do not reuse a pool from another test.
            var ripplesField = typeof(Raindrop).GetField("my_ripples", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);
            ripplesField.SetValue(null, null);
            MakeRainDrop maker = null; Cloud cloud = null; var sprites = new[] { new Sprite("a"), new Sprite("b") };
            Engine.Build(() =>
            {
                var ripple = Fade("Ripple");
                ripple.GetComponent<SpriteAutoFade>().auto = true;
                var drop = new GameObject("Raindrop", typeof(SpriteRenderer), typeof(BoxCollider), typeof(Raindrop));
                new GameObject("ripple").transform.SetParent(drop.transform);
                drop.GetComponent<Raindrop>().ripple = ripple;
                Engine.MakePrefab(ripple); Engine.MakePrefab(drop);
                // The river's collider is 1 tall around y −5, spanning −5.5 to −4.5, so the −5.6
                // bound below sits just under its bottom.
                var river = new GameObject("River", typeof(BoxCollider)) { tag = "River" };
                river.transform.position = new Vector3(0, -5, 0);
                river.GetComponent<BoxCollider>().size = new Vector3(30, 1, 12);
                maker = new GameObject("Rain", typeof(SpriteRenderer), typeof(MakeRainDrop)).GetComponent<MakeRainDrop>();
                maker.raindrop = drop; maker.maxDrops = 50;
                cloud = new GameObject("Cloud", typeof(SpriteRenderer), typeof(Cloud)).GetComponent<Cloud>();
                cloud.clouds = sprites;
            });
            Engine.Run(4);
            // maxDrops caps the drops, which are made as children of the rain object, and the
            // cloud has taken one of its two sprites.
            Assert.Equal(50, maker.transform.childCount);
            Assert.Contains(cloud.GetComponent<SpriteRenderer>().sprite, sprites);
            Assert.Contains((GameObject[])ripplesField.GetValue(null), r => r != null && r.activeSelf);
            // Every drop is back above the river or still falling towards it.
            Assert.All(maker.GetComponentsInChildren<Raindrop>(), d => Assert.True(d.transform.position.y > -5.6f));

            WeatherMaster.CloudsGoAway();
            Assert.False(maker.rainning);
        }

        /// <summary>
        /// Set by Hill so the camera tests can reach the camera it built.
        /// </summary>
        static Camera cam;
        static GameObject Hill(out ScreenFit fit, out GameObject menu)
        {
            Fresh.Start();
            // A 1080 × 1920 portrait screen, so width over height is 0.5625.
            Screen.width = 1080; Screen.height = 1920;
            StopMoveCamera.menusOn = false; ScreenFit.allowGravity = true; HouseMenu.allow_houseMenu = true;
            GameObject house = null, m = null; ScreenFit f = null;
            Engine.Build(() =>
            {
                // Background corners 20 units wide and 40 tall, centred on the origin.
                var leftDown = new GameObject("LeftDown"); leftDown.transform.position = new Vector3(-10, -20, 0);
                var rightUp = new GameObject("RightUp"); rightUp.transform.position = new Vector3(10, 20, 0);
                house = new GameObject("House", typeof(BoxCollider), typeof(HouseMenu));
                house.transform.position = new Vector3(2, -5, 0);
                m = new GameObject("Menu");
                m.SetActive(false);
                house.GetComponent<HouseMenu>().menu = m;
                var c = new GameObject("Main Camera", typeof(Camera)) { tag = "MainCamera" };
                c.transform.position = new Vector3(0, 0, -10);
                new GameObject("housePosition").transform.SetParent(c.transform);
                // housePosition sits 3 units below the camera's centre; the glide brings this
                // point onto the house.
                c.transform.Find("housePosition").localPosition = new Vector3(0, -3, 10);
                f = c.AddComponent<ScreenFit>();
                f.bg_leftDown = leftDown.transform; f.bg_rightUp = rightUp.transform; f.realHouse = house.transform; f.menu = m;
                cam = c.GetComponent<Camera>();
            });
            Engine.Step();
            fit = f; menu = m;
            return house;
        }

        [Fact]
        public void CameraZoomsWithinItsLimitsAndStaysOnTheBackground()
        {
            Hill(out var fit, out _);
            // The widest size whose view still fits the background: size × 0.5625 × 2 = 20 gives
            // 10 × 1920 / 1080 ≈ 17.78, minus 0.2 ≈ 17.58.
            Assert.Equal(0.5f * 1920f / 1080f * 20 - 0.2f, fit.zoomOutMax, 3);
            Input.SetScroll(100); Engine.Step();
            // A large scroll zooms in no further than the minimum size of 6.
            Assert.Equal(6f, cam.orthographicSize);
            cam.transform.position = new Vector3(100, -100, -10);
            Engine.Step();
            // Moved far off, the camera is clamped to keep its view inside: x is 10 less
            // half-width 6 × 0.5625 = 3.375, so 6.625, and y is −20 plus half-height 6, so −14.
            Assert.Equal(new Vector3(10 - 6 * 0.5625f, -20 + 6, -10), cam.transform.position);

            // Two fingers spreading 100 pixels zoom in by one; the wheel zooms out no further than the background allows.
            Input.SetScroll(-3); Engine.Step();
            Input.SetTouches(new Touch { position = new Vector2(400, 900), deltaPosition = new Vector2(-50, 0) }, new Touch { position = new Vector2(700, 900), deltaPosition = new Vector2(50, 0) });
            Engine.Step();
            // Fingers 300 px apart, each moving 50 px outward, spread by 100 px and zoom in by
            // one; ending at 8 means the wheel's −3 left the size at 9.
            Assert.Equal(8f, cam.orthographicSize, 3);
            Input.SetScroll(-100); Engine.Step();
            Assert.Equal(fit.zoomOutMax, cam.orthographicSize);
            // Even at the widest size the clamp keeps the right edge at 10 at most, within a small
            // tolerance.
            Assert.True(cam.transform.position.x + cam.orthographicSize * 0.5625f <= 10.001f);
        }

        [Fact]
        public void CameraPansTiltsAndGlidesToTheTappedHouse()
        {
            var house = Hill(out _, out var menu);
            var center = new Vector3(540, 960, 0);
            // A mouse drag 108 px to the left, one tenth of the screen width.
            Input.SetMouseButton(0, true, center); Engine.Step();
            Input.SetMouseButton(0, true, center - new Vector3(108, 0, 0)); Engine.Step();
            Input.SetMouseButton(0, false, center - new Vector3(108, 0, 0)); Engine.Step();
            float size = cam.orthographicSize;
            // The view is 2 × size × 0.5625 wide, so a tenth of it is 0.2 × size × 0.5625, and the
            // camera moves right from x 0 by exactly that.
            Assert.Equal(0.2f * size * 0.5625f, cam.transform.position.x, 3);

            // Tilting right by 0.5 for half a second must drift the camera more than 0.5 units to
            // the left.
            Input.acceleration = new Vector3(0.5f, -0.6f, 0);
            float x = cam.transform.position.x;
            Engine.Run(0.5f);
            Assert.True(cam.transform.position.x < x - 0.5f);
            Input.acceleration = Vector3.zero;

            var at = cam.WorldToScreenPoint(house.transform.position);
            // A touch beginning on the house's screen point.
            Input.SetTouches(new Touch { position = at, phase = TouchPhase.Began });
            Engine.Step();
            // The menu waits for the glide: it is still off right after the tap and on after 1.1
            // s, when housePosition lies within 0.6 of the house.
            Assert.False(menu.activeSelf);
            Engine.Run(1.1f);
            Assert.True(menu.activeSelf);
            Assert.True(Vector3.Distance(cam.transform.Find("housePosition").position, house.transform.position) < 0.6f);
        }

        /// <summary>A one-finger swipe of the given pixels across the middle of the screen.</summary>
        static void Swipe(float dx)
        {
            // Eight steps: a Began at the centre, six Moved steps each advancing dx / 6, and an
            // Ended at the full distance with no delta; dx 360 moves 60 px a step.
            var start = new Vector2(540, 960);
            for (int i = 0; i <= 7; i++)
            {
                var p = start + new Vector2(dx * Math.Min(i, 6) / 6, 0);
                Input.SetTouches(new Touch { position = p, deltaPosition = new Vector2(i == 0 || i == 7 ? 0 : dx / 6, 0), phase = i == 0 ? TouchPhase.Began : i == 7 ? TouchPhase.Ended : TouchPhase.Moved });
                Engine.Step();
            }
        }

        static GameObject[] Pages(string name, int n)
        {
            var pages = Enumerable.Range(0, n).Select(i => new GameObject(name + i)).ToArray();
            foreach (var p in pages) p.SetActive(false);
            return pages;
        }

        /// <summary>
        /// Index of the first active page, or −1 when none is active.
        /// </summary>
        static int Shown(GameObject[] pages) => Array.FindIndex(pages, p => p.activeSelf);

        [Fact]
        public void PagesStopAtTheirEnds()
        {
            Fresh.Start();
            PageControl guide = null; PlantBookPageControl book = null; Button toPage2 = null;
            Engine.Build(() =>
            {
                // The swipes below page the guide and the book together, as the assertions on both
                // show.
                new GameObject("Slide", typeof(Slide));
                guide = new GameObject("Guide").AddComponent<PageControl>();
                guide.pages = Pages("Guide", 3);
                guide.lastButton = new GameObject("Last", typeof(Button)).GetComponent<Button>();
                guide.nextButton = new GameObject("Next", typeof(Button)).GetComponent<Button>();
                book = new GameObject("Book").AddComponent<PlantBookPageControl>();
                book.pages = Pages("Book", 3);
                book.plant_button = new GameObject("Flower", typeof(Button)).GetComponent<Button>();
                book.button_panel = new GameObject("Buttons");
                toPage2 = new GameObject("ToPage2", typeof(Button)).GetComponent<Button>();
                toPage2.gameObject.AddComponent<PlantBookButton>().page = 2;
            });
            Engine.Step();
            // The guide opens on index 1 after the first step; two Next clicks stop at the last
            // page, 2, and hide Next.
            Assert.Equal(1, Shown(guide.pages));
            guide.nextButton.onClick.Invoke(); guide.nextButton.onClick.Invoke();
            Assert.Equal(2, Shown(guide.pages));
            Assert.False(guide.nextButton.gameObject.activeSelf);

            toPage2.onClick.Invoke();
            Assert.Equal(2, Shown(book.pages));
            Assert.False(book.button_panel.activeSelf);
            Swipe(6);                                     // too short to count
            Assert.Equal((2, 2), (Shown(book.pages), Shown(guide.pages)));
            // Three long right swipes page both back; two reach page 0 and the third stays there.
            for (int i = 0; i < 3; i++) Swipe(360);
            Assert.Equal((0, 0), (Shown(book.pages), Shown(guide.pages)));
            Assert.False(guide.lastButton.gameObject.activeSelf);
            Assert.True(guide.nextButton.gameObject.activeSelf);

            // The flower button closes every book page and brings the tab buttons back.
            book.plant_button.onClick.Invoke();
            Assert.Equal(-1, Shown(book.pages));
            Assert.True(book.button_panel.activeSelf);
        }

        [Fact]
        public void TreePaneDragsWhileTheCameraWaitsAndSnapsBack()
        {
            Fresh.Start();
            StopMoveCamera.menusOn = false;
            MoveCacheTreePane pane = null; Pinch strip = null;
            Engine.Build(() =>
            {
                var canvas = new GameObject("Canvas", typeof(RectTransform), typeof(Canvas));
                pane = new GameObject("Pane", typeof(RectTransform), typeof(MoveCacheTreePane)).GetComponent<MoveCacheTreePane>();
                pane.transform.SetParent(canvas.transform);
                strip = new GameObject("Strip", typeof(RectTransform), typeof(Pinch)).GetComponent<Pinch>();
                strip.transform.SetParent(pane.transform);
                pane.slideSeed = strip;
            });
            Engine.Step();
            // Dragging takes over the camera and the seed strip and moves the pane to the pointer;
            // ending the drag gives both back, and disabling the pane puts it back at its anchor.
            pane.OnBeginDrag(new PointerEventData { position = new Vector2(100, 200) });
            Assert.True(StopMoveCamera.menusOn && strip.stopMe);
            pane.OnDrag(new PointerEventData { position = new Vector2(300, 250) });
            Assert.Equal(new Vector3(300, 250, 0), pane.transform.position);
            pane.OnEndDrag(new PointerEventData());
            Assert.False(StopMoveCamera.menusOn || strip.stopMe);
            pane.gameObject.SetActive(false);
            Assert.Equal(Vector2.zero, ((RectTransform)pane.transform).anchoredPosition);

            // The seed strip pans within its limits times its scale, and zooms within its own limits.
            pane.gameObject.SetActive(true);
            // A one-finger move of 900, −900 is clamped to 500, −700.
            Input.SetTouches(new Touch { deltaPosition = new Vector2(900, -900), phase = TouchPhase.Moved });
            Engine.Step();
            Assert.Equal(new Vector2(500, -700), ((RectTransform)strip.transform).anchoredPosition);
            // Two fingers 1000 px apart, each moving 500 px outward, and the scale stops at its
            // limit of 4.
            Input.SetTouches(new Touch { position = new Vector2(0, 0), deltaPosition = new Vector2(-500, 0) }, new Touch { position = new Vector2(1000, 0), deltaPosition = new Vector2(500, 0) });
            Engine.Step();
            Assert.Equal(new Vector3(4, 4, 1), strip.transform.localScale);
        }

        [Fact]
        public void PanelsCountWhoStopsTheCameraAndTheHouse()
        {
            Fresh.Start();
            StopMoveCamera.menusOn = false; ScreenFit.allowGravity = true; HouseMenu.allow_houseMenu = true;
            GameObject a = null, b = null, reAllow = null;
            Engine.Build(() =>
            {
                // Two panels that each stop the camera and the house menu while they are active.
                a = new GameObject("A", typeof(StopMoveCamera), typeof(DisableHouse));
                b = new GameObject("B", typeof(StopMoveCamera), typeof(DisableHouse));
                reAllow = new GameObject("ReAllow");
                reAllow.SetActive(false);
                reAllow.AddComponent<ReAllowMoveCamera>().sc = a.GetComponent<StopMoveCamera>();
            });
            // Enabling the panels already blocks the house menu.
            Assert.False(HouseMenu.allow_houseMenu);
            // ReAllowMoveCamera turns gravity off while it is active and back on when it is turned
            // off, leaving menusOn set.
            reAllow.SetActive(true);
            Assert.False(ScreenFit.allowGravity);
            reAllow.SetActive(false);
            Assert.True(ScreenFit.allowGravity && StopMoveCamera.menusOn);
            // The flags count the panels: turning off A keeps everything blocked while B is still
            // on, and only after B goes are the camera and the house menu free.
            a.SetActive(false);
            Assert.True(StopMoveCamera.menusOn);
            Assert.False(HouseMenu.allow_houseMenu);
            b.SetActive(false);
            Assert.False(StopMoveCamera.menusOn);
            Assert.True(HouseMenu.allow_houseMenu);
        }

        [Fact]
        public void ButtonsGuardTheirClicks()
        {
            Fresh.Start();
            // A non-zero ad count for today hides the ads button; the count is static, so it is
            // set back to 0 at the end.
            MRFsay.todayAdsCount = 5;
            Button delayed = null, once = null, closer = null; GameObject ads = null, other = null;
            Engine.Build(() =>
            {
                delayed = new GameObject("Delayed", typeof(Button), typeof(DelayButton)).GetComponent<Button>();
                once = new GameObject("Once", typeof(Button), typeof(ClickDisableButton)).GetComponent<Button>();
                ads = new GameObject("Ads", typeof(EnableAdsButton));
                other = new GameObject("Other");
                closer = new GameObject("Closer", typeof(Button), typeof(CloseTheOther)).GetComponent<Button>();
                closer.GetComponent<CloseTheOther>().beCloseWhenClickThis = new[] { other };
            });
            Engine.Step();
            // The delayed button is not interactable right after starting; 0.3 s is past its
            // delay.
            Assert.False(delayed.interactable);
            Engine.Run(0.3f);
            Assert.True(delayed.interactable);
            // After a click the button disables itself, and reactivating its object enables it
            // again.
            once.onClick.Invoke(); Engine.Step();
            Assert.False(once.enabled);
            once.gameObject.SetActive(false); once.gameObject.SetActive(true);
            Assert.True(once.enabled);
            Assert.False(ads.activeSelf);
            closer.onClick.Invoke();
            Assert.False(other.activeSelf);
            MRFsay.todayAdsCount = 0;
        }

        [Fact]
        public void DialogBoxFollowsItsTargetInsideTheCanvas()
        {
            Fresh.Start();
            Screen.width = 1080; Screen.height = 1920;
            DialogBox box = null; GameObject target = null;
            Engine.Build(() =>
            {
                new GameObject("Main Camera", typeof(Camera)) { tag = "MainCamera" }.transform.position = new Vector3(0, 0, -10);
                box = new GameObject("Dialog", typeof(RectTransform), typeof(DialogBox)).GetComponent<DialogBox>();
                target = new GameObject("Target", typeof(ChartController));
            });
            Engine.Step();
            var rt = (RectTransform)box.transform;
            // 1.5 units above the target at size 6, so 1.25 at size 5: a quarter of the half-height up, on the 1242 x 2688 canvas.
            Assert.Equal(new Vector2(621, 1.25f / 2 * 2688), rt.anchoredPosition);
            target.transform.position = new Vector3(-50, 50, 0);
            Engine.Step();
            // Far off to the upper left, the box is held inside the 1242 × 2688 canvas with a 10
            // px margin: x is 10 plus half its 948 width, and y is the top less half its 485
            // height and the margin.
            Assert.Equal(new Vector2(10 + 948 / 2f, 2688 - 485 / 2f - 10), rt.anchoredPosition);
        }

        [Fact]
        public void LinksTakeAGivenAddressOverTheTableAndSkipUnknownIds()
        {
            // A note, a link by id and the log are NotesLinksAndTheDate's; here a link given directly and one of an unknown id.
            Fresh.Start();
            Application.openedUrls.Clear();
            Button direct = null, none = null;
            Engine.Build(() =>
            {
                direct = new GameObject("Direct", typeof(Button)).GetComponent<Button>();
                // The address given on the component is used in place of the table entry for
                // "home".
                var j = direct.gameObject.AddComponent<JumpToUri>(); j.id = "home"; j.www = "https://example.net/";
                none = new GameObject("None", typeof(Button)).GetComponent<Button>();
                none.gameObject.AddComponent<JumpToUri>().id = "no such id";
            });
            Engine.Step();
            direct.onClick.Invoke(); none.onClick.Invoke();
            // Only the direct link opened; the unknown id opens nothing.
            Assert.Equal(new[] { "https://example.net/" }, Application.openedUrls);
        }

        [Fact]
        public void SoundsUseFreeSourcesAndFollowTheDay()
        {
            Fresh.Start();
            // A fixed seed keeps any random pick of source or clip the same on every run.
            UnityEngine.Random.InitState(3);
            TimeOnHill.day = true;
            SoundMaster sm = null; MusicMaster music = null; BgSounds bg = null; var click = new AudioClip("click", 1);
            Engine.Build(() =>
            {
                sm = new GameObject("SoundMaster").AddComponent<SoundMaster>();
                sm.audios = new[] { new GameObject("S0").AddComponent<AudioSource>(), new GameObject("S1").AddComponent<AudioSource>() };
                var button = new GameObject("Button", typeof(Button), typeof(ClickSound));
                button.GetComponent<ClickSound>().sound = new[] { click };
                music = new GameObject("Music", typeof(AudioSource), typeof(MusicMaster)).GetComponent<MusicMaster>();
                music.musicSource = music.GetComponent<AudioSource>();
                music.day = new AudioClip("day", 1000); music.night = new AudioClip("night", 1000);
                music.fadeInSeconds = music.fadeOutSeconds = 5;
                bg = new GameObject("BgSounds").AddComponent<BgSounds>();
                bg.Bird = new GameObject("Bird").AddComponent<AudioSource>();
                bg.Bird.clip = new AudioClip("birds", 30); bg.Bird.loop = true;
            });
            Engine.Step();
            var select = UnityEngine.Object.FindObjectOfType<ClickSound>();
            // Two selections play the click on both sources, the second taking the source left
            // free by the first.
            select.OnSelect(null); select.OnSelect(null);
            Assert.True(sm.audios.All(a => a.isPlaying && a.clip == click));

            Engine.Run(2);
            Assert.True(bg.Bird.isPlaying);
            Engine.Run(200);
            Assert.Same(music.day, music.musicSource.clip);
            Assert.True(music.musicSource.isPlaying && music.musicSource.volume > 0);

            // At night the birds are silent once their song ends.
            TimeOnHill.day = false;
            Engine.Run(1);
            Assert.False(bg.Bird.isPlaying);

            // At 120 frames a second the fades still take their seconds: full volume, down only at the clip's end.
            Time.timeScale = 0.5f;
            music.StopAllCoroutines(); music.musicSource.Stop();
            music.night = new AudioClip("night", 20);
            music.StartCoroutine("PlayBGM");
            while (!music.musicSource.isPlaying) Engine.Step();
            Engine.Run(10.5f);
            Assert.Equal(1f, music.musicSource.volume, 2);
            Engine.Run(27);
            Assert.True(music.musicSource.isPlaying && music.musicSource.volume > 0);
        }

        [Fact]
        public void DrawingOrderFollowsTheFootAndShadowsSitBehind()
        {
            Fresh.Start();
            // Defines the sorting layers the tree and its shadow use.
            SortingLayer.Define("Back", "Tree1");
            RenderOrder still = null, moving = null; SpriteRenderer tree = null, shadow = null; Rotate spin = null;
            Engine.Build(() =>
            {
                still = new GameObject("Still", typeof(SpriteRenderer)).AddComponent<RenderOrder>();
                still.transform.position = new Vector3(0, 2.5f, 0);
                moving = new GameObject("Moving", typeof(SpriteRenderer)).AddComponent<RenderOrder>();
                moving.active = true; moving.transform.position = new Vector3(0, -300, 0);
                tree = new GameObject("Tree", typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();
                tree.sortingLayerName = "Tree1";
                new GameObject("rootPosition").transform.SetParent(tree.transform);
                tree.transform.Find("rootPosition").position = new Vector3(0, -1.2f, 0);
                tree.gameObject.AddComponent<RenderOrderForTree>();
                shadow = new GameObject("Shadow", typeof(SpriteRenderer), typeof(Shadow)).GetComponent<SpriteRenderer>();
                shadow.transform.SetParent(tree.transform);
                spin = new GameObject("Spin").AddComponent<Rotate>();
                spin.speed = 30;
            });
            Engine.Step();
            // The order fits 100 − 100 × y: y 2.5 gives −150, and y 0 gives 100.
            Assert.Equal(-150, still.GetComponent<SpriteRenderer>().sortingOrder);
            Engine.Step();
            // The still RenderOrder is destroyed by the second step, which Unity's == null reports
            // as null.
            Assert.True(still == null);
            Engine.Run(0.1f);
            // At y −300 that formula would give 30100, but the order reads 20000.
            Assert.Equal(20000, moving.GetComponent<SpriteRenderer>().sortingOrder);
            // After Stop the order keeps its last value at first, and by 0.7 s it has followed the
            // move to y 0, giving 100.
            moving.Stop();
            moving.transform.position = Vector3.zero;
            Engine.Run(0.3f);
            Assert.Equal(20000, moving.GetComponent<SpriteRenderer>().sortingOrder);
            Engine.Run(0.4f);
            Assert.Equal(100, moving.GetComponent<SpriteRenderer>().sortingOrder);
            Engine.Run(0.5f);
            // The tree sorts by its root: −100 × −1.2 = 120. The shadow takes the tree's layer two
            // orders below and is drawn only inside a mask.
            Assert.Equal((120, SortingLayer.NameToID("Tree1"), 118, SpriteMaskInteraction.VisibleInsideMask),
                (tree.sortingOrder, shadow.sortingLayerID, shadow.sortingOrder, shadow.maskInteraction));
            // RenderOrderForTree removes itself once it has set the order.
            Assert.Null(tree.GetComponent<RenderOrderForTree>());
            // The spinner turns 30 degrees a second from the start, so z equals 30 × Time.time
            // modulo 360.
            Assert.Equal(30 * Time.time, spin.transform.eulerAngles.z % 360, 0);
        }

        [Fact]
        public void FadesShowAndHideTheirObjects()
        {
            Fresh.Start();
            SpriteAutoFade once = null; TextAutoFade auto = null; ImageAutoFade keep = null;
            Engine.Build(() =>
            {
                once = Fade("Once").GetComponent<SpriteAutoFade>();
                once.appearAtOnce = true;
                auto = new GameObject("Auto", typeof(Text)).AddComponent<TextAutoFade>();
                auto.auto = true;
                keep = new GameObject("Keep", typeof(Image)).AddComponent<ImageAutoFade>();
                keep.dontDisactive = true;
            });
            // At once on enable, then faded off and deactivated on request.
            once.gameObject.SetActive(true);
            Assert.Equal(1f, once.beFade.color.a);
            once.FadeOff();
            Engine.Run(4);
            Assert.False(once.gameObject.activeSelf);
            // An automatic fade comes in, waits and goes; one that must not deactivate only turns its image off.
            Assert.Equal(1f, auto.beFade.color.a, 2);
            keep.FadeOff();
            Engine.Run(4);
            Assert.False(auto.gameObject.activeSelf);
            Assert.True(keep.gameObject.activeSelf);
            Assert.False(keep.beFade.enabled);
        }

        [Fact]
        public void NightTintsSpritesAndPutsOutTheSunLight()
        {
            Fresh.Start();
            TimeOnHill.day = false; TimeOnHill.sunRiseOrSeting = false;
            SpriteRenderer hill = null, cloud = null; GameObject sun = null, star = null;
            Engine.Build(() =>
            {
                hill = new GameObject("Hill", typeof(SpriteRenderer), typeof(NightTeinte)).GetComponent<SpriteRenderer>();
                cloud = new GameObject("Cloud", typeof(SpriteRenderer), typeof(AutoFade), typeof(NightTeinte)).GetComponent<SpriteRenderer>();
                sun = new GameObject("Sun", typeof(Image), typeof(ImageAutoFade), typeof(LightInBottle));
                star = new GameObject("Star", typeof(Image), typeof(ImageAutoFade));
                star.AddComponent<LightInBottle>().sun = false;
            });
            Engine.Step();
            // At night sprites are tinted to 0.6 grey with full alpha.
            Assert.Equal(new Color(0.6f, 0.6f, 0.6f, 1), hill.color);
            Engine.Run(5);
            // After five seconds the sun's light is off, while the star's light stays on with its
            // image enabled.
            Assert.False(sun.activeSelf);
            Assert.True(star.activeSelf && star.GetComponent<Image>().enabled);

            // A sunrise brings the sprite's own colour back, after the same 17 seconds as the glow.
            TimeOnHill.day = true;
            // SunRise is a private static field, so it is read and raised through reflection.
            var raise = typeof(TimeOnHill).GetField("SunRise", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);
            ((TimeOnHill.Dele)raise.GetValue(null))();
            // Clouds going away stop the cloud's waiting fade; the next sunrise fades it all the same.
            WeatherMaster.CloudsGoAway();
            ((TimeOnHill.Dele)raise.GetValue(null))();
            // Sixteen seconds after the second sunrise the tint is still on; thirty more and the
            // hill and the cloud are back to white.
            Engine.Run(16);
            Assert.Equal(new Color(0.6f, 0.6f, 0.6f, 1), hill.color);
            Engine.Run(30);
            Assert.True(hill.color.r > 0.999f && hill.color.b > 0.999f && hill.color.a == 1 && cloud.color.r > 0.999f);
        }
    }
}
