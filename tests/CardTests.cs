/*
 * Checks reserving hours, receiving cards from the server, the new-card panel, the card strip and
 * the plant book. The first tests run the whole game with a script of clicks and read its printed
 * object states, log and saved data. The later tests build single components in this process, set
 * their statics, then call methods or step the engine. All saves go through ES3 under
 * Application.persistentDataPath, so each test points that path at its own folder before saving or
 * loading. ServerTrees asks the shared server which trees it deals, so the expected cards follow
 * its answers rather than fixed ids.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Text;
using System.Text.Json.Nodes;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>Reserving hours, collecting and keeping cards, the new-card panel, the
    /// card strip and the plant book; then the rules they rest on.</summary>
    public class CardTests : IClassFixture<Server>
    {
        readonly Server server;
        public CardTests(Server server) { this.server = server; }

        /// <summary>
        /// One settings object shared by every ES3 call here, so saves and loads agree on file and
        /// options under whichever persistentDataPath is current at the time of the call.
        /// </summary>
        static readonly ES3Settings S = new ES3Settings();
        /// <summary>
        /// Days are counted on UTC plus eight hours rather than the machine's local time, so near
        /// midnight the date of ChinaNow can differ from the date of DateTime.Now.
        /// </summary>
        static DateTime ChinaNow => DateTime.UtcNow.AddHours(8);
        /// <summary>
        /// A spring card of tree t and picture number i; the last field is the same fixed text for
        /// every card built here.
        /// </summary>
        static Card Card(Tree t, int i) => new Card(Season.spring, t, i, "1;2");

        /// <summary>A data folder holding the given saves, as the game would have written them.</summary>
        static string Saved(params (string key, object value)[] saves)
        {
            // Switching the path first sends every save below into the new folder; the path stays
            // set after return, so later loads in the same test read this folder until something
            // moves it again.
            Application.persistentDataPath = Example.NewDataFolder();
            foreach (var (key, value) in saves) ES3.Save(key, value, S);
            return Application.persistentDataPath;
        }

        /// <summary>
        /// The path is set back to data before loading because a game run or another Saved call may
        /// have moved it; the list read is the one stored under "all_my_cards".
        /// </summary>
        static List<Card> SavedCards(string data)
        {
            Application.persistentDataPath = data;
            return ES3.Load<List<Card>>("all_my_cards", S);
        }

        /// <summary>The trees the server stand-in deals for the hour of the days after the given dates.</summary>
        int[] ServerTrees(int hour, params DateTime[] dates)
        {
            // Each date is moved one day forward and written as yyyy-MM-dd, so hour 0 with one
            // date gives {"Time":[{"Day":"<the next day>","Hour":0}]}; the ids come back in the
            // array order of the reply.
            var body = "{\"Time\":[" + string.Join(",", dates.Select(d => "{\"Day\":\"" + d.AddDays(1).ToString("yyyy-MM-dd") + "\",\"Hour\":" + hour + "}")) + "]}";
            using var client = new HttpClient();
            // Both the post and the body read block on .Result, keeping the helper synchronous
            // like the tests that call it.
            var json = client.PostAsync(server.Url + "/v1/cards/", new StringContent(body)).Result.Content.ReadAsStringAsync().Result;
            return JsonNode.Parse(json)["IDs"].AsArray().Select(n => (int)n).ToArray();
        }

        [Fact]
        public void ReservedHoursAreSavedAndShownAgainAfterARestart()
        {
            var yesterday = ChinaNow.AddDays(-1);
            var data = Saved(("all_my_cards", new List<Card> { Card(Tree.prunus, 1) }), ("today_reserve", new CardRecord(yesterday, 1, 2, 3)),
                ("all_got_cards", new List<CardRecord> { new CardRecord(yesterday, 1, 2, 3) }));
            const string R = "Canvas/Reserve/";
            // Opens the panel and shows its state, reserves hours 5, 6 and 7, clicks 8 with all
            // three slots taken, frees 6, clicks 8 again, then closes and reopens the panel to
            // show the sign once more.
            var first = Example.Run(server.Url, data, "wait 1\nclick Canvas/ReserveButton\nshow " + R + "NotYetReserveSigh\nshow " + R + "Hour2/Flower\nshow " + R + "Hour5/Flower\n"
                + "click " + R + "Hour5\nclick " + R + "Hour6\nclick " + R + "Hour7\nclick " + R + "Hour8\nclick " + R + "Hour6\nclick " + R + "Hour8\n"
                + "click " + R + "Close\nclick Canvas/ReserveButton\nshow " + R + "NotYetReserveSigh\nquit\n", 2);
            Assert.Contains(R + "NotYetReserveSigh: active", first);
            Assert.Contains(R + "Hour2/Flower: active", first);
            Assert.Contains(R + "Hour5/Flower: inactive", first);
            // Slots fill in order 0, 1, 2; the first click on 8 finds no free slot and prints
            // nothing, the second click on 6 frees index 1, and the second click on 8 takes it, so
            // the saved slots are 5, 8, 7.
            foreach (var s in new[] { "index: 0 hour: 5", "index: 1 hour: 6", "index: 2 hour: 7", "index: 1 hour: 8" }) Assert.Contains(s, first);
            Assert.DoesNotContain("index: 2 hour: 8", first);
            Assert.Contains(R + "NotYetReserveSigh: inactive", first);

            // A second start on the same folder must load the reservation saved by the first run.
            var second = Example.Run(server.Url, data, "wait 1\nclick Canvas/ReserveButton\nwait 0.5\nshow " + R + "Hour2/Flower\nquit\n", 2);
            // The saved 5, 8, 7 come back by index as 5, 7, 8, so the slots are filled in
            // ascending hour order on load, and the freed hour 6 does not come back; yesterday's
            // hour 2 keeps its flower.
            foreach (var s in new[] { "index: 0 hour: 5", "index: 1 hour: 7", "index: 2 hour: 8", R + "Hour2/Flower: active" }) Assert.Contains(s, second);
            Assert.DoesNotContain("hour: 6", second);
        }

        [Fact]
        public void EarlierReservationsGiveTheServersCardsOnlyOnce()
        {
            var twoDaysAgo = ChinaNow.AddDays(-2);
            // A record two days old that was never collected, holding hour 0, the out-of-range
            // hour 30 and a closed last slot.
            var data = Saved(("all_my_cards", new List<Card> { Card(Tree.prunus, 1) }), ("today_reserve", new CardRecord(twoDaysAgo, 0, 30, -1)));
            var first = Example.Run(server.Url, data, "wait 2.5\nquit\n", 4);
            // The old record's hours and its replay as yesterday's (last slot closed): hour 0 twice, hour 30 refused.
            Assert.Contains("【非法预约！】", first);
            Assert.Contains("新获得卡片【数目】：2", first);
            // The saved prunus card stays first, followed by the two dealt trees in the order they
            // are asked for; ServerTrees shifts each date forward one day before asking.
            var expected = new[] { Tree.prunus }.Concat(ServerTrees(0, twoDaysAgo, twoDaysAgo.AddDays(1)).Select(i => (Tree)i));
            Assert.Equal(expected, SavedCards(data).Select(c => c.my_tree));

            // A second start on the same data must not collect the record again, so the list stays
            // at one saved plus two dealt cards.
            var second = Example.Run(server.Url, data, "wait 1.5\nquit\n", 4);
            Assert.DoesNotContain("新获得卡片", second);
            Assert.Equal(3, SavedCards(data).Count);
        }

        [Fact]
        public void ANewGameIsGivenTwoCardsThatAreKept()
        {
            var data = Example.NewDataFolder();
            // A fresh folder with no save; choosing in the guide starts a new game, which is what
            // hands out the gift cards.
            var first = Example.Run(server.Url, data, "wait 1\nclick EntreScene/guide/Choice\nwait 1\nquit\n", 2);
            Assert.Contains("新游戏赠卡", first);
            Assert.Contains("【总数目】：2", first);
            var cards = SavedCards(data).Select(c => c.my_image_path).ToList();
            Assert.Equal(2, cards.Count);
            // This relies on SavedCards just above having pointed persistentDataPath at data, so
            // unlockedTree is loaded from the same folder. The unlocked trees must equal the
            // distinct trees of the two cards, whether the two trees differ or not.
            Assert.Equal(ES3.Load<List<Tree>>("unlockedTree", S).OrderBy(t => t), SavedCards(data).Select(c => c.my_tree).Distinct().OrderBy(t => t));

            // The restart must neither repeat the gift nor show the new-card panel, and the saved
            // image paths must keep their order.
            var second = Example.Run(server.Url, data, "wait 2\nshow Canvas/NewCards\nquit\n", 2);
            Assert.DoesNotContain("新游戏赠卡", second);
            Assert.Contains("Canvas/NewCards: inactive", second);
            Assert.Equal(cards, SavedCards(data).Select(c => c.my_image_path));
        }

        [Fact]
        public void TheNewCardsPanelShowsEachCardThenSlidesAway()
        {
            const string C = "Canvas/NewCards/Frame/Card";
            // Starts a new game, shows the amount, taps the card for the star, clicks through both
            // cards, checks the panel is still up, then clicks once more and waits a second for it
            // to leave.
            var output = Example.Run(server.Url, Example.NewDataFolder(), "wait 1\nclick EntreScene/guide/Choice\nwait 1\nshow Canvas/NewCards/Amount\n"
                + "tap " + C + "\nshow Canvas/NewCards/Star(Clone)\nclick " + C + "\nclick " + C + "\nshow Canvas/NewCards\nclick " + C + "\nwait 1\nshow Canvas/NewCards\nquit\n", 2);
            Assert.Contains("Canvas/NewCards/Amount: active text=\"2张！\"", output);
            Assert.Contains("Canvas/NewCards/Star(Clone): active", output);
            // Splitting on "Sound: frog" yields one more part than there are matches, so this
            // counts exactly two frog sounds.
            Assert.Equal(2, output.Split("Sound: frog").Length - 1);
            Assert.Contains("Canvas/NewCards: active", output);
            Assert.Contains("Canvas/NewCards: inactive", output);
        }

        [Fact]
        public void TheCardStripRollsOnSwipesAndCountsDuplicates()
        {
            // The first card is duplicated, so the strip opens on a card whose count badge reads
            // 2; the other two cards are single.
            var data = Saved(("all_my_cards", new List<Card> { Card(Tree.prunus, 1), Card(Tree.prunus, 1), Card(Tree.cerasus, 2), Card(Tree.malus, 3) }));
            const string N = "Canvas/Cards/Card/NumberImage";
            var output = Example.Run(server.Url, data, "wait 1\nclick Canvas/CardsButton\nshow " + N + "\nswipe left\nwait 0.5\nshow " + N + "\nswipe right\nwait 0.5\nshow " + N
                + "\nclick Canvas/Cards/ObserveButton\nshow Canvas/Cards/Observe\nquit\n", 2);
            var shown = output.Split('\n').Where(l => l.StartsWith(N)).ToArray();
            // The badge follows the card: shown with 2 on the duplicate, hidden after rolling to a
            // single card while its text stays at 2, and shown again after rolling back.
            Assert.Equal(new[] { N + ": active text=\"2\"", N + ": inactive text=\"2\"", N + ": active text=\"2\"" }, shown);
            Assert.Contains("Canvas/Cards/Observe: active", output);

            // With no cards at all, the script's click on the card is refused as not interactable.
            var empty = Example.Run(server.Url, Saved(("all_my_cards", new List<Card>())), "wait 1\nclick Canvas/CardsButton\nclick Canvas/Cards/Card\nquit\n", 2);
            Assert.Contains("cannot click Canvas/Cards/Card (not interactable)", empty);
        }

        [Fact]
        public void ThePlantBookShowsUnlockedTreesAndFollowsNewCards()
        {
            var twoDaysAgo = ChinaNow.AddDays(-2);
            // Nothing is owned or unlocked, so the only source of cards is the two-day-old record
            // of hour 0; the other two slots hold no hour.
            var data = Saved(("all_my_cards", new List<Card>()), ("unlockedTree", new List<Tree>()), ("today_reserve", new CardRecord(twoDaysAgo, 0, -2, -3)));
            var dealt = ServerTrees(0, twoDaysAgo, twoDaysAgo.AddDays(1)).Select(i => (Tree)i).ToArray();
            // The first tree the server does not deal here, skipping Tree.none, so its page must
            // stay locked for the whole run.
            var locked = Enum.GetValues<Tree>().First(t => t != Tree.none && !dealt.Contains(t));
            string B = "Canvas/PlantBook/", tree = dealt[0].ToString();
            // Shows the first dealt tree's page and tip 0.5 s in, before the cards arrive, then
            // again 2.5 s later, then the locked tree's page and tip.
            var output = Example.Run(server.Url, data, "wait 0.5\nclick Canvas/PlantBookButton\nshow " + B + tree + "\nshow " + B + tree + "Tip\nwait 2.5\nshow " + B + tree + "\nshow " + B + tree
                + "Tip\nshow " + B + locked + "\nshow " + B + locked + "Tip\nquit\n", 2);
            // The expected tip is the third comma-separated field of the treename.csv line that
            // starts with the tree's name followed by a comma.
            var tip = File.ReadAllLines(Path.Combine(UnityEngine.Resources.Root, "treename.csv")).First(l => l.StartsWith(tree + ",")).Split(',')[2];
            var lines = output.Split('\n').Where(l => l.StartsWith(B)).ToArray();
            // Before the cards arrive the page is inactive and its tip shows the locked text.
            // Afterwards the page is active and shows the csv tip, while the undealt tree stays
            // inactive and locked.
            Assert.Equal(new[] { B + tree + ": inactive text=\"" + tree + "\"", B + tree + "Tip: active text=\"尚未解锁本页\"", B + tree + ": active text=\"" + tree + "\"",
                B + tree + "Tip: active text=\"" + tip + "\"", B + locked + ": inactive text=\"" + locked + "\"", B + locked + "Tip: active text=\"尚未解锁本页\"" }, lines);
        }

        // ---- the rules these rest on, in this process ----

        static object Call(object target, string method, params object[] args) =>
            target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Invoke(target, args);
        /// <summary>
        /// Finds a static field of any visibility, so tests can replace the lists and records that
        /// components keep between runs.
        /// </summary>
        static FieldInfo Static(Type t, string name) => t.GetField(name, BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public);

        static GetCard NewGetCard(List<CardRecord> got, List<CardRecord> waiting)
        {
            // Fresh.Start runs first and both lists are set before the component exists, so the
            // new GetCard works on the caller's own lists and the test can inspect them
            // afterwards.
            Fresh.Start();
            Static(typeof(GetCard), "all_got_cards").SetValue(null, got);
            Static(typeof(GetCard), "waiting_list").SetValue(null, waiting);
            return new GameObject("GetCard").AddComponent<GetCard>();
        }

        [Fact]
        public void ReceivedCardsAreLookedUpInTheLastFiveAndNotedInTheLastSeven()
        {
            // Six records on six consecutive days from one fixed day, each holding hour 9 and two
            // slots without an hour.
            var day = new DateTime(2024, 3, 10);
            var got = Enumerable.Range(0, 6).Select(i => new CardRecord(day.AddDays(i), 9, -2, -3)).ToList();
            var g = NewGetCard(got, new List<CardRecord>());
            string D(int i) => day.AddDays(i).ToShortDateString();
            // Lookups take the short date string; D(5) is the last record's day.
            Assert.True((bool)Call(g, "CheckIfHaveThisCard", D(5), 9));
            Assert.False((bool)Call(g, "CheckIfHaveThisCard", D(5), 10));
            Assert.False((bool)Call(g, "CheckIfHaveThisCard", D(0), 9));   // sixth from the end: not looked at
            // Noting searches further back than looking up: the first record is outside the last
            // five but within the last seven. Hour 9 is found there, false is returned and nothing
            // is appended.
            Assert.False((bool)Call(g, "NoteHaveGotThisCard", day, 9));    // but already noted there
            Assert.Equal(6, got.Count);

            // Hours 10 and 11 fill the two free slots of the last record, which then reads 9, 10,
            // 11.
            Assert.True((bool)Call(g, "NoteHaveGotThisCard", day.AddDays(5), 10));
            Assert.True((bool)Call(g, "NoteHaveGotThisCard", day.AddDays(5), 11));
            Assert.Equal(new[] { 9, 10, 11 }, got[5].reserved_hours);
            Assert.True((bool)Call(g, "CheckIfHaveThisCard", D(5), 12));   // a full day counts every hour as received
            // With all three slots of that day filled, a further hour starts a new record for the
            // same day, appended at index 6 with the hour in its first slot.
            Assert.True((bool)Call(g, "NoteHaveGotThisCard", day.AddDays(5), 12));
            // A day with no record is also appended at the end, not in date order, so it lands at
            // index 7.
            Assert.True((bool)Call(g, "NoteHaveGotThisCard", day.AddDays(-1), 8));
            Assert.Equal(new[] { 12, -2, -3 }, got[6].reserved_hours);
            Assert.Equal(new[] { 8, -2, -3 }, got[7].reserved_hours);
            // Each successful note saves the list, so the stored "all_got_cards" holds all eight
            // records.
            Assert.Equal(8, ES3.Load<List<CardRecord>>("all_got_cards", S).Count);
        }

        [Fact]
        public void TheWaitingListTakesOneRecordADayWithReceivedHoursMarked()
        {
            // Two received records: hour 4 on the first day, and hours 4, 5 and 6 on the next.
            var day = new DateTime(2024, 3, 10, 9, 0, 0);
            var waiting = new List<CardRecord>();
            var g = NewGetCard(new List<CardRecord> { new CardRecord(day, 4, -2, -3), new CardRecord(day.AddDays(1), 4, 5, 6) }, waiting);
            // Hour 4 was already received that day, so its slot is marked in place while 7 and the
            // closed last slot are kept.
            Call(g, "AddRecordInWaitingList", new CardRecord(day, 4, 7, -1));
            Call(g, "AddRecordInWaitingList", new CardRecord(day.AddHours(3), 8, 9, 10));   // same day again
            Call(g, "AddRecordInWaitingList", new CardRecord(day.AddDays(1), 4, 5, 6));     // all received
            Call(g, "AddRecordInWaitingList", new CardRecord(day.AddDays(2), -1, 24, -886)); // no hour to ask
            // Only the first record got in; the later one for the same day, the fully received day
            // and the record with no hour to ask were all left out.
            Assert.Equal(new[] { -88, 7, -1 }, Assert.Single(waiting).reserved_hours);
        }

        [Fact]
        public void YesterdaysReservationIsMarkedRed()
        {
            Fresh.Start();
            // The three reservation records and the date text are static, so they are reset to
            // records without hours and an empty date before the button reads them.
            foreach (var f in new[] { "today_reserve", "today_reserve_copy", "last_reserve" }) Static(typeof(HourButton), f).SetValue(null, new CardRecord(DateTime.Now, -1, -2, -3));
            Static(typeof(HourButton), "today_date").SetValue(null, "");
            Fresh.Clock();
            // Yesterday's reservation of hour 0, saved under the key HourButton loads.
            ES3.Save("today_reserve", new CardRecord(ChinaNow.AddDays(-1), 0, -2, -3), S);
            GameObject hour = null;
            Engine.Build(() =>
            {
                hour = new GameObject("Hour0", typeof(RectTransform), typeof(Image));
                hour.AddComponent<HourButton>().myHour = 0;
                new GameObject("Flower", typeof(RectTransform), typeof(Image)).transform.SetParent(hour.transform);
                hour.transform.Find("Flower").gameObject.SetActive(false);
            });
            // One step starts the button, which must colour its hidden flower red because hour 0
            // was reserved yesterday.
            Engine.Step();
            Assert.Equal(Color.red, hour.transform.Find("Flower").GetComponent<Image>().color);
        }

        static GameObject NewCardMaster()
        {
            // The card lists, duplicate counts, unlocked trees and event are static and outlive a
            // scene, so each is replaced before a new CardMaster starts; setting HaveNewCards to
            // null drops handlers left by earlier tests.
            CardMaster.all_my_cards = new List<Card>(); CardMaster.different_cards = new List<Card>(); CardMaster.my_different_cards = new List<Card>();
            CardMaster.sameCards = new Dictionary<string, int>(); CardMaster.unlockedTree = new List<Tree>(); CardMaster.HaveNewCards = null;
            GameObject go = null;
            Engine.Build(() =>
            {
                go = new GameObject("CardMaster", typeof(AddCard), typeof(CardMaster));
                go.GetComponent<CardMaster>().showCardPanel = new GameObject("Panel");
                go.GetComponent<CardMaster>().showCardPanel.SetActive(false);
            });
            // One step lets the new components start and load the saved cards; the reload at the
            // end of the next test depends on this.
            Engine.Step();
            return go;
        }

        [Fact]
        public void AddNewCardsReplacesBadTreesCountsDuplicatesDeletesAndIsReloaded()
        {
            Fresh.Start();
            EntreScene.realTime = false;   // a wrong clock: a new game is given no card
            var master = NewCardMaster().GetComponent<CardMaster>();
            Assert.Empty(CardMaster.all_my_cards);
            int events = 0;
            CardMaster.HaveNewCards += () => events++;
            var log = new List<string>();
            Action<string> onLog = log.Add;
            Debug.Logged += onLog;
            // The handler is removed in finally, so a throwing AddNewCards does not leave it
            // attached to the static log event for later tests.
            try { master.AddNewCards(0, 3, 3, 3, 3, 11); }
            finally { Debug.Logged -= onLog; }
            Assert.Contains("有无效树序号:0", log);
            Assert.Contains("有无效树序号:11", log);
            var trees = CardMaster.all_my_cards.Select(c => (int)c.my_tree).ToArray();
            // The invalid ids 0 and 11 at both ends are replaced with some tree from 1 to 9; which
            // tree is not checked.
            Assert.All(new[] { trees[0], trees[5] }, t => Assert.InRange(t, 1, 9));
            Assert.Equal(new[] { 3, 3, 3, 3 }, trees.Skip(1).Take(4));
            Assert.Equal(1, events);
            Assert.True(master.showCardPanel.activeSelf);
            Assert.Contains(Tree.amygdalus, CardMaster.unlockedTree);
            // sameCards counts cards per picture, so its values add up to all six cards, and it
            // has one entry per different picture.
            Assert.Equal(6, CardMaster.sameCards.Values.Sum());
            Assert.Equal(CardMaster.sameCards.Count, CardMaster.different_cards.Count);
            Assert.True(CardMaster.sameCards.Values.Max() > 1);   // four amygdalus cards on three pictures
            Assert.All(CardMaster.all_my_cards, c => Assert.NotNull(c.GetMySprite()));

            // Deletes one of the amygdalus cards; the counts drop to five and the per-picture
            // lists shrink to match.
            var gone = CardMaster.all_my_cards[1];
            master.DeleteCard(gone);
            Assert.Equal(5, CardMaster.sameCards.Values.Sum());
            Assert.Equal(CardMaster.sameCards.Count, CardMaster.my_different_cards.Count);
            var kept = CardMaster.all_my_cards.Select(c => c.my_image_path).ToList();

            // After Engine.Reset a new CardMaster reads everything back from the save, which must
            // match the state after the delete.
            Engine.Reset();
            NewCardMaster();
            Assert.Equal(kept, CardMaster.all_my_cards.Select(c => c.my_image_path));
            Assert.Equal(5, CardMaster.sameCards.Values.Sum());
            Assert.Contains(Tree.amygdalus, CardMaster.unlockedTree);
        }

        /// <summary>A server of hour cards only, answering each hour with the given id.</summary>
        static HttpListener HourCardsServer(Func<int, int> idOfHour, out string url) => Server.Listen(c =>
        {
            // Reads the request's "Time" array and answers one id per entry, chosen from its
            // "Hour" alone, in the same order.
            var ids = JsonNode.Parse(new StreamReader(c.Request.InputStream).ReadToEnd())["Time"].AsArray().Select(e => idOfHour((int)e["Hour"]));
            c.Response.OutputStream.Write(Encoding.UTF8.GetBytes("{\"IDs\":[" + string.Join(",", ids) + "]}"));
        }, out url);

        [Fact]
        public void ServerAnswersMinus99AndPastValidIndexMaxGiveNoCard()
        {
            // Hour 1 is answered with -99, hour 2 with 11, and every other hour with 5.
            using var listener = HourCardsServer(h => h == 1 ? -99 : h == 2 ? 11 : 5, out var url);
            var data = Fresh.Start();
            // Marks a different announcement as seen; after the run the key must hold the current
            // one.
            ES3.Save("usedAnnouce", "seen", S);
            ES3.Save("all_my_cards", new List<Card>(), S);
            var twoDaysAgo = ChinaNow.AddDays(-2);
            // Two days old and never collected, with hours 1, 2 and 4.
            ES3.Save("today_reserve", new CardRecord(twoDaysAgo, 1, 2, 4), S);
            Static(typeof(GetCard), "all_got_cards").SetValue(null, new List<CardRecord>());
            Static(typeof(GetCard), "waiting_list").SetValue(null, new List<CardRecord>());
            Fresh.Clock();
            NewLettre.lettreState = NewLettre.State.none;
            GetDataFromServer.treeSpecies = new[] { -1 };
            ShowAnnounce announce = null;
            Engine.Build(() =>
            {
                new GameObject("GetDataFromServer").AddComponent<GetDataFromServer>().serverUrl = url;
                var box = new GameObject("ShowAnnounce", typeof(RectTransform));
                new GameObject("Text", typeof(RectTransform), typeof(Text)).transform.SetParent(box.transform);
                announce = box.AddComponent<ShowAnnounce>();
                announce.button = new GameObject("Button", typeof(RectTransform), typeof(Button)).GetComponent<Button>();
            });
            var master = NewCardMaster();
            // GetCard is added only after the CardMaster has started.
            master.AddComponent<GetCard>();
            // Real-time pacing with a time scale of 10 lets the replies from the listener arrive
            // within the 2.5 s run.
            Engine.RealTimePacing = true;
            Time.timeScale = 10;
            var log = new List<string>();
            Action<string> onLog = log.Add;
            Debug.Logged += onLog;
            try { Engine.Run(2.5f); }
            finally { Debug.Logged -= onLog; }

            // Hour 1's -99 is logged as a failed get, carrying the record's short date and the
            // hour.
            Assert.Contains(log, l => l.StartsWith("【超时或者未发卡，获取卡片失败！】" + twoDaysAgo.ToShortDateString() + " 1"));
            Assert.Equal(announce.GetStringByIdAndName("post-version", "say"), ES3.Load<string>("usedAnnouce", S));
            // Only hour 4's id 5 becomes a card; id 11 for hour 2 is past the valid trees and
            // gives nothing.
            Assert.Equal(new[] { Tree.armeniacaM }, SavedCards(data).Select(c => c.my_tree));
            // Only hour 4 is noted as received, in one record.
            Assert.Equal(new[] { 4, -2, -3 }, ES3.Load<List<CardRecord>>("all_got_cards", S).Single().reserved_hours);
        }

        [Fact]
        public void TheMinuteCheckGrantsTheCardOfYesterdaysReservedHourOnce()
        {
            var data = Fresh.Start();
            ES3.Save("all_my_cards", new List<Card>(), S);
            Static(typeof(GetCard), "all_got_cards").SetValue(null, new List<CardRecord>());
            Static(typeof(GetCard), "waiting_list").SetValue(null, new List<CardRecord>());
            NewLettre.lettreState = NewLettre.State.none;
            Engine.Build(() =>
            {
                var entre = new GameObject("EntreScene", typeof(EntreScene));
                new GameObject("black").transform.SetParent(entre.transform);
                new GameObject("noInternet").transform.SetParent(entre.transform);
                new GameObject("GetDataFromServer").AddComponent<GetDataFromServer>().serverUrl = server.Url;
            });
            Engine.RealTimePacing = true;
            Time.timeScale = 60;
            // At most fifty runs of 0.1 s; the assertion that follows fails if the check never
            // clears.
            for (int i = 0; i < 50 && EntreScene.WrongTime(); i++) Engine.Run(0.1f);   // the clock check's round trip
            Assert.False(EntreScene.WrongTime());
            var getCard = NewCardMaster().AddComponent<GetCard>();
            Engine.Step();
            // Yesterday's record, as StartGetCards would have set it, with the hour now running still open
            // in every slot: the first check grants it, the next ones find it received and close their slot.
            var yesterday = ChinaNow.AddDays(-1);
            // Every slot holds the current hour, so each of the minute checks meets the same open
            // hour.
            var record = new CardRecord(yesterday, ChinaNow.Hour, ChinaNow.Hour, ChinaNow.Hour);
            Static(typeof(GetCard), "wait_to_be_got").SetValue(null, record);
            typeof(GetCard).GetField("today_need_get_cards", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(getCard, true);
            Engine.Run(4f);   // 240 s: four minute checks
            Assert.Equal(new[] { -886, -886, -886 }, record.reserved_hours);
            // The one card is the server's tree for the current hour of the day after yesterday,
            // since ServerTrees moves its dates forward one day.
            Assert.Equal(new[] { (Tree)ServerTrees(ChinaNow.Hour, yesterday)[0] }, SavedCards(data).Select(c => c.my_tree));
            Assert.Equal(ChinaNow.Hour, ES3.Load<List<CardRecord>>("all_got_cards", S).Single().reserved_hours[0]);
        }

        [Fact]
        public void TheStripShowsNeighboursTiltsWhileRollingAndTheSignWhenEmpty()
        {
            Fresh.Start();
            // cardIndexNow is static, so the strip is put back on the first card.
            Static(typeof(ShowCard), "cardIndexNow").SetValue(null, 0);
            CardMaster.HaveNewCards = null;
            // Six cards alternating prunus and pyrus over pictures 1 to 3, so index 1 is pyrus01
            // and index 5 is pyrus03.
            var cards = Enumerable.Range(1, 3).SelectMany(i => new[] { Card(Tree.prunus, i), Card(Tree.pyrus, i) }).ToList();
            CardMaster.different_cards = new List<Card>();
            CardMaster.sameCards = new Dictionary<string, int>();
            GameObject panel = null, observe = null, sign = null;
            ShowCard strip = null;
            Engine.Build(() =>
            {
                panel = new GameObject("Cards", typeof(RectTransform), typeof(Slide));
                GameObject Ui(string name, Transform parent, params Type[] types) { var g = new GameObject(name, new[] { typeof(RectTransform), typeof(Image) }.Concat(types).ToArray()); g.transform.SetParent(parent); return g; }
                var card = Ui("Card", panel.transform, typeof(Button), typeof(CardRotate));
                new GameObject("Number", typeof(RectTransform), typeof(Text)).transform.SetParent(Ui("NumberImage", card.transform).transform);
                strip = card.AddComponent<ShowCard>();
                strip.cardLeft = Enumerable.Range(0, 3).Select(i => Ui("L" + i, panel.transform, typeof(CardRotate)).GetComponent<Image>()).ToArray();
                strip.cardRight = Enumerable.Range(0, 3).Select(i => Ui("R" + i, panel.transform, typeof(CardRotate)).GetComponent<Image>()).ToArray();
                strip.leftSign = Ui("LeftSign", panel.transform);
                strip.rightSign = Ui("RightSign", panel.transform);
                sign = Ui("NoCardSign", panel.transform, typeof(NoCardSign));
                observe = Ui("Observe", panel.transform, typeof(ObserveCard));
                observe.GetComponent<ObserveCard>().beCopiedImage = card.GetComponent<Image>();
                observe.SetActive(false);
            });
            Engine.Step();
            Image img = strip.GetComponent<Image>();
            // With no different cards, the card image is off, the button cannot be pressed and the
            // empty sign shows.
            Assert.False(img.enabled);
            Assert.False(strip.GetComponent<Button>().interactable);
            Assert.True(sign.GetComponent<Image>().enabled);

            // The panel is turned off and on around the new data so the strip refreshes when
            // enabled; pyrus01 is counted 3 and every other picture 1.
            panel.SetActive(false);
            CardMaster.different_cards = cards;
            foreach (var c in cards) CardMaster.sameCards[c.my_image_path] = 1;
            CardMaster.sameCards["Cards/pyrus01"] = 3;
            panel.SetActive(true);
            Engine.Step();
            bool[] Shown(Image[] side) => side.Select(i => i.enabled).ToArray();
            Assert.True(img.enabled);
            Assert.False(sign.GetComponent<Image>().enabled);
            // On the first card there is nothing to the left and at least three cards to the
            // right, so all three right neighbours show.
            Assert.Equal(new[] { false, false, false }, Shown(strip.cardLeft));
            Assert.Equal(new[] { true, true, true }, Shown(strip.cardRight));
            // A count of 1 hides the badge.
            Assert.False(strip.transform.Find("NumberImage").gameObject.activeSelf);

            // Rolling to index 1 shows pyrus01 with one card to its left and its badge reading 3.
            global::Example.Program.Swipe("left");
            Assert.NotEqual(0f, strip.transform.localRotation.eulerAngles.z);   // tilted while rolling
            Assert.Equal("pyrus01", img.sprite.name);
            Assert.Equal("3", strip.transform.Find("NumberImage/Number").GetComponent<Text>().text);
            Assert.Equal(new[] { true, false, false }, Shown(strip.cardLeft));
            Engine.Run(1);
            // A second later the tilt is gone; the remainder around 360 also treats an angle such
            // as 359.999 as zero.
            Assert.True(Math.Abs(Math.IEEERemainder(strip.transform.localRotation.eulerAngles.z, 360)) < 0.01);

            // Three more steps reach index 4, leaving only index 5 to its right.
            for (int i = 0; i < 3; i++) strip.NextCard(true);
            Assert.Equal(new[] { true, false, false }, Shown(strip.cardRight));   // one card left to the right
            // The last step reaches index 5, pyrus03, with no neighbours on the right.
            strip.NextCard(true);
            Assert.Equal("pyrus03", img.sprite.name);
            Assert.Equal(new[] { false, false, false }, Shown(strip.cardRight));
            // Opening Observe copies the strip's current sprite into its own image.
            observe.SetActive(true);
            Assert.Same(img.sprite, observe.GetComponent<Image>().sprite);
        }
    }
}
