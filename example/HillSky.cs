// The host's part: the hill's sky, weather, camera and panels, as the scene file would hold
// them: TimeOnHill's night objects, stars and sunrise glow; WeatherMaster's rain (MakeRainDrop with the
// Raindrop and ripple prefabs over the River), clouds and rainbow; the background (NightTeinte, MoveBg)
// and the House (HouseMenu, RenderOrder, ChartController for the DialogBox); ScreenFit on the camera;
// the house menu (clock, the rewarded ad's button, tree pane to drag, guide with PageControl); the plant book's
// pages, notes (Note_Box, SendNoteToNoteBox) and link (JumpToUri), added to the book of HillCards.cs;
// the quit panel, sounds (ClickSound, MusicMaster, BgSounds), Slide, fades, DebugShow and TestTree; and the
// drags of Unity's event system (DragEvents), which the stand-in lacks.
// Paths: World/Background, World/House, World/River, World/Sky/{Night,Lights,Stars,SunriseSet},
// World/Weather/{Rain,RainCloud,Cloud0..2,Rainbow}, Canvas/HouseMenu/{Clock,Watch,Book,Help,Trees,TreeCache,Close},
// Canvas/PlantBook/{Flower,Buttons/Page0..2,Page0..2,Notes/{NoteBox,telescope,ticket,hourglass},Link,Hint},
// Canvas/Guide/{Page0..2,Last,Next,Close}, Canvas/QuitPanel/{Yes,No}, Canvas/Tip, Canvas/Debug/{Log,TestTree}.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Example
{
    public static partial class HillScene
    {
        static GameObject Spr(string name, Transform parent, float x, float y, params Type[] components)
        {
            var go = Kit.Obj(name, parent, typeof(SpriteRenderer));
            go.transform.localPosition = new Vector3(x, y, 0);
            foreach (var t in components) go.AddComponent(t);
            return go;
        }

        /// <summary>A button that plays the click sound when selected.</summary>
        static Button SoundButton(string name, Transform parent, UnityEngine.Events.UnityAction onClick, string label)
        {
            var b = Kit.Button(name, parent, onClick, label);
            b.gameObject.AddComponent<ClickSound>().sound = new[] { new AudioClip("click", 0.2f) };
            return b;
        }

        static partial void BuildSky()
        {
            // A screen-space canvas: its world units are the screen's pixels, centred on the screen.
            Canvas.position = new Vector3(Screen.width / 2f, Screen.height / 2f, 0);
            // The background with its corners, far layers that drift with the camera, the house and the river.
            var bg = Spr("Background", World, 0, 0, typeof(NightTeinte));
            Kit.Obj("LeftDown", bg.transform).transform.localPosition = new Vector3(-10, -20, 0);
            Kit.Obj("RightUp", bg.transform).transform.localPosition = new Vector3(10, 20, 0);
            bg.AddComponent<MoveBg>().backgrounds = new[] { Spr("Mountains", World, 0, 6).transform, Spr("Far", World, 0, 10).transform };
            var house = Kit.Sprite("House", World, new Vector3(2, -5, 0), true, 2, 2, typeof(HouseMenu), typeof(RenderOrder), typeof(NightTeinte));
            Kit.Obj("Chat", house.transform, typeof(ChartController));
            var river = Kit.Sprite("River", World, new Vector3(0, -9, 0), true, 24, 1);
            river.tag = "River";
            river.GetComponent<BoxCollider>().size = new Vector3(24, 1, 12);

            // The sky: night objects, stars and the sunrise glow, shown by TimeOnHill.
            var sky = Kit.Obj("Sky", World).transform;
            var nights = new[] { Spr("Night", sky, 0, 10, typeof(SpriteAutoFade)), Spr("Lights", sky, 2, -5, typeof(SpriteAutoFade)) };
            var stars = Spr("Stars", sky, 0, 12, typeof(SpriteAutoFade), typeof(StarsRotate));
            var glow = Spr("SunriseSet", sky, 0, 8, typeof(SpriteAutoFade), typeof(Rotate));
            glow.GetComponent<SpriteAutoFade>().auto = true;
            glow.GetComponent<SpriteAutoFade>().waitForSeconds = 10;
            Kit.Inactive(nights[0], nights[1], stars, glow);
            var time = Kit.Find("TimeOnHill").GetComponent<TimeOnHill>();
            time.nights = nights; time.star = stars; time.sunrise_set = glow;

            // The weather: rain falls from Rain onto the River; clouds and the rainbow fade in and out.
            var weather = Kit.Obj("Weather", World).transform;
            var ripple = Spr("Ripple", null, 0, 0, typeof(SpriteAutoFade));
            ripple.GetComponent<SpriteAutoFade>().auto = true;
            ripple.SetActive(false);
            var drop = Kit.Sprite("Raindrop", null, Vector3.zero, true, 1, 1, typeof(Raindrop));
            drop.transform.localScale = new Vector3(0.05f, 0.4f, 1);
            drop.GetComponent<Raindrop>().ripple = ripple;
            Kit.Obj("ripple", drop.transform).transform.localPosition = new Vector3(0, -0.5f, 0);
            Engine.MakePrefab(ripple); Engine.MakePrefab(drop);
            var rain = Spr("Rain", weather, 0, 1, typeof(MakeRainDrop));
            rain.GetComponent<MakeRainDrop>().raindrop = drop;
            rain.GetComponent<MakeRainDrop>().maxDrops = 50;
            var rainCloud = Spr("RainCloud", weather, 0, 12, typeof(CloudDisappear));
            var clouds = Enumerable.Range(0, 3).Select(i => Spr("Cloud" + i, weather, 6 * i - 6, 14, typeof(Cloud), typeof(CloudDisappear))).ToArray();
            foreach (var c in clouds) c.GetComponent<Cloud>().clouds = new[] { new Sprite("cloud0"), new Sprite("cloud1") };
            clouds[2].GetComponent<Cloud>().randomDisappear = true;
            var rainbow = Spr("Rainbow", weather, 4, 6, typeof(SpriteAutoFade));
            Kit.Inactive(rain, rainCloud, rainbow);
            Kit.Inactive(clouds);
            var master = Kit.Find("WeatherMaster").GetComponent<WeatherMaster>();
            master.rain = new[] { rain, rainCloud }; master.cloud = clouds; master.rainbow = rainbow; master.timeOnHill = time;
            master.rainbow_dayPos = Kit.Obj("RainbowDayPos", weather).transform;
            master.rainbow_dayPos.localPosition = new Vector3(-4, 6, 0);

            // The house menu, opened by the camera's glide to the house.
            var menu = Kit.UI("HouseMenu", Canvas, 900, 1200, typeof(Image), typeof(StopMoveCamera), typeof(DisableHouse));
            var clock = Kit.Text("Clock", menu.transform);
            clock.gameObject.AddComponent<ShowClock>().text = clock;
            var watch = SoundButton("Watch", menu.transform, null, "看视频").gameObject;
            watch.AddComponent<EnableAdsButton>(); watch.AddComponent<ClickDisableButton>();
            watch.AddComponent<DisableWhileNoInternet>().onlyStopButton = true;
            house.GetComponent<HouseMenu>().menu = menu;
            var fit = Kit.Find("Main Camera").AddComponent<ScreenFit>();
            Kit.Obj("housePosition", fit.transform).transform.localPosition = new Vector3(0, -3, 10);
            fit.GetComponent<Camera>().orthographicSize = 8;
            fit.bg_leftDown = bg.transform.Find("LeftDown"); fit.bg_rightUp = bg.transform.Find("RightUp");
            fit.realHouse = house.transform; fit.menu = menu;

            // A pane inside the menu that lets the camera move again and can be dragged; its seed strip pans.
            var pane = Kit.UI("TreeCache", menu.transform, 600, 400, typeof(Image), typeof(MoveCacheTreePane), typeof(ReAllowMoveCamera));
            pane.GetComponent<ReAllowMoveCamera>().sc = menu.GetComponent<StopMoveCamera>();
            var strip = Kit.UI("SlideSeed", pane.transform, 500, 100, typeof(Image), typeof(Pinch)).GetComponent<Pinch>();
            strip.zoom = false; strip.moveUpDown = false;
            pane.GetComponent<MoveCacheTreePane>().slideSeed = strip;
            pane.SetActive(false);
            SoundButton("Trees", menu.transform, () => pane.SetActive(true), "树");
            var close = SoundButton("Close", menu.transform, null, "关闭").gameObject;
            close.AddComponent<DelayButton>();
            close.AddComponent<CloseTheOther>().beCloseWhenClickThis = new[] { pane, menu };

            // The guide: three pages, paged by its buttons and by swipes.
            var guide = Kit.UI("Guide", Canvas, 900, 1200, typeof(Image), typeof(StopMoveCamera), typeof(DisableHouse));
            var pc = guide.AddComponent<PageControl>();
            pc.pages = new[] { "拖动看看山丘", "点小屋打开菜单", "左右滑动翻页" }.Select((t, i) => Kit.Text("Page" + i, guide.transform, t).gameObject).ToArray();
            pc.lastButton = SoundButton("Last", guide.transform, null, "上一页");
            pc.nextButton = SoundButton("Next", guide.transform, null, "下一页");
            SoundButton("Close", guide.transform, () => guide.SetActive(false), "关闭");
            guide.SetActive(false);
            SoundButton("Help", menu.transform, () => guide.SetActive(true), "指南").gameObject.AddComponent<CloseTheOther>().beCloseWhenClickThis = new[] { pane, menu };

            // The plant book (made by HillCards.cs): its page control, page buttons, pages, notes and link.
            var book = Kit.Find("Canvas/PlantBook") ?? Kit.UI("PlantBook", Canvas, 1000, 1600, typeof(Image));
            book.AddComponent<StopMoveCamera>(); book.AddComponent<DisableHouse>(); book.AddComponent<OnEnableCheckHour>();
            var control = book.AddComponent<PlantBookPageControl>();
            control.plant_button = SoundButton("Flower", book.transform, null, "目录");
            control.button_panel = Kit.UI("Buttons", book.transform, 900, 200);
            control.pages = new GameObject[3];
            for (int i = 0; i < 3; i++)
            {
                SoundButton("Page" + i, control.button_panel.transform, null, "第" + (i + 1) + "页").gameObject.AddComponent<PlantBookButton>().page = i;
                var page = control.pages[i] = Kit.UI("Page" + i, book.transform, 900, 1200, typeof(Image));
                var light = Kit.UI("Light", page.transform, 900, 1200, typeof(Image), typeof(ImageAutoFade));
                light.AddComponent<LightInBottle>().sun = i != 2;
                page.SetActive(false);
            }
            var notes = Kit.UI("Notes", book.transform, 900, 300);
            Kit.Text("NoteBox", notes.transform).gameObject.AddComponent<Note_Box>();
            foreach (var id in new[] { "telescope", "ticket", "hourglass" })
                SoundButton(id, notes.transform, null, id).gameObject.AddComponent<SendNoteToNoteBox>().sayThisWhenClick = id;
            SoundButton("Link", book.transform, null, "官网").gameObject.AddComponent<JumpToUri>().id = "home";
            Kit.Text("Hint", book.transform, "左右滑动翻页").gameObject.AddComponent<InvokeDisable>().seconds = 3;
            var slideClose = book.transform.Find("Close")?.gameObject.AddComponent<SlidePushButton>();
            if (slideClose != null) slideClose.slideDirection = SlidePushButton.Direction.down;
            SoundButton("Book", menu.transform, () => book.SetActive(true), "图鉴").gameObject.AddComponent<CloseTheOther>().beCloseWhenClickThis = new[] { pane, menu };
            book.SetActive(false);
            menu.SetActive(false);

            // The dialog that follows the house, the quit panel and the start tip.
            var dialog = Kit.UI("Dialog", Canvas, 948, 485, typeof(DialogBox));
            Kit.Text("Text", dialog.transform, "我的小屋");
            var quit = Kit.Obj("QuitGame", null, typeof(QuitGame)).GetComponent<QuitGame>();
            quit.quitPanel = Kit.UI("QuitPanel", Canvas, 800, 500, typeof(Image));
            Kit.Text("Ask", quit.quitPanel.transform, "要离开山丘吗？");
            SoundButton("Yes", quit.quitPanel.transform, quit.Quit, "离开").gameObject.AddComponent<ClickDisableButton>();
            SoundButton("No", quit.quitPanel.transform, () => quit.quitPanel.SetActive(false), "留下");
            quit.quitPanel.SetActive(false);
            var tip = Kit.Text("Tip", Canvas, "拖动看看山丘，点小屋打开菜单").gameObject.AddComponent<TextAutoFade>();
            tip.auto = true; tip.waitForSeconds = 2;

            // The debug corner: DebugShow's text and a button that spawns a test tree.
            var debug = Kit.UI("Debug", Canvas, 600, 200);
            var log = Kit.Text("Log", debug.transform);
            log.gameObject.AddComponent<DebugShow>().text = log;
            var testTree = Kit.Obj("TestTree", World, typeof(TestTree));
            var tt = testTree.GetComponent<TestTree>();
            tt.t = Tree.prunus; tt.hours = -40; tt.position = new Vector3(-3, -6, 0);
            testTree.SetActive(false);
            Kit.Button("TestTree", debug.transform, () => testTree.SetActive(true), "测试树");

            // Sounds: music by day or night, birds by day.
            var music = Kit.Obj("MusicMaster", null, typeof(AudioSource), typeof(MusicMaster)).GetComponent<MusicMaster>();
            music.musicSource = music.GetComponent<AudioSource>();
            music.day = new AudioClip("dayMusic", 120); music.night = new AudioClip("nightMusic", 120);
            music.fadeInSeconds = music.fadeOutSeconds = 5;
            var bgs = Kit.Obj("BgSounds", null, typeof(BgSounds)).GetComponent<BgSounds>();
            AudioSource Source(string name, float length)
            {
                var s = Kit.Obj(name, bgs.transform, typeof(AudioSource)).GetComponent<AudioSource>();
                s.clip = new AudioClip(name.ToLowerInvariant(), length); s.loop = true;
                return s;
            }
            bgs.Water = Source("Water", 30); bgs.Bird = Source("Bird", 30); bgs.Insect = Source("Insect", 30);

            Kit.Obj("Slide", null, typeof(Slide));
            Kit.Obj("EventSystem", null, typeof(DragEvents)).GetComponent<DragEvents>().draggables = new[] { pane };
        }

        static partial void WireSky()
        {
            // TestTree spawns the same sapling that sowing plants (PlantTree's sample tree, HillQuiz.cs).
            var plant = Kit.Find("World").GetComponentsInChildren<PlantTree>(true).FirstOrDefault();
            if (plant != null) Kit.Find("World/TestTree").GetComponent<TestTree>().tree = plant.sampleTree;
            // Grown trees (Resources Trees/<tree>, HillQuiz.cs) sort by their root; the visitor (HillLetters.cs) carries MRFair.
            foreach (Tree tree in Enum.GetValues(typeof(Tree)))
                Resources.Load<GameObject>("Trees/" + tree)?.AddComponent<RenderOrderForTree>();
            Kit.Find("World/MRFsay")?.AddComponent<MRFair>();
            // The house menu's video is the rewarded ad (AdsBasic, HillLetters.cs).
            var ads = Kit.Find("AdsBasic")?.GetComponent<AdsBasic>();
            if (ads != null) Kit.Find("Canvas/HouseMenu/Watch").GetComponent<Button>().onClick.AddListener(ads.UserChoseToWatchAd);
        }
    }

    /// <summary>The host's event system for drags: a one-finger touch that begins over one of the
    /// draggable UI objects drags it.</summary>
    public class DragEvents : MonoBehaviour
    {
        public GameObject[] draggables;
        GameObject dragged;

        void Update()
        {
            if (Input.touchCount != 1) return;
            var t = Input.GetTouch(0);
            var e = new PointerEventData { position = t.position };
            if (t.phase == TouchPhase.Began)
            {
                dragged = draggables.FirstOrDefault(g => g.activeInHierarchy && Contains((RectTransform)g.transform, t.position));
                e.pointerEnter = dragged;
                if (dragged != null) foreach (var h in dragged.GetComponents<IBeginDragHandler>()) h.OnBeginDrag(e);
            }
            else if (dragged == null) return;
            else if (t.phase == TouchPhase.Moved) foreach (var h in dragged.GetComponents<IDragHandler>()) h.OnDrag(e);
            else if (t.phase == TouchPhase.Ended)
            {
                foreach (var h in dragged.GetComponents<IEndDragHandler>()) h.OnEndDrag(e);
                dragged = null;
            }
        }

        static bool Contains(RectTransform r, Vector2 p)
        {
            Vector2 half = Vector3.Scale(r.sizeDelta / 2f, r.lossyScale), c = r.position;
            return Mathf.Abs(p.x - c.x) <= half.x && Mathf.Abs(p.y - c.y) <= half.y;
        }
    }
}
