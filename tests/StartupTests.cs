/*
 * Runs the sample game's start-up against a local server and checks both its printed output and
 * its static state. The first three tests drive a separate process with a newline-separated script
 * of wait, click and show commands, using a fresh data folder each time. The later tests build the
 * entry scene inside the test process and step the engine until a condition holds.
 * GetDataFromServer and EntreScene keep their results in static fields, so each test clears or
 * resets a field before waiting on it.
 */
using System;
using System.Text;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>Start-up against the server stand-in.</summary>
    public class StartupTests : IClassFixture<Server>
    {
        readonly Server server;
        public StartupTests(Server server) { this.server = server; }

        /// <summary>
        /// Points at a port from Server.FreePort with no listener started on it, so every request
        /// made to it fails.
        /// </summary>
        static string DeadServer => "http://127.0.0.1:" + Server.FreePort();

        [Fact]
        public void ClockCheckLoadsHillScene()
        {
            var data = Example.NewDataFolder();
            var output = Example.Run(server.Url, data, "wait 2\nclick EntreScene/guide/Choice\nwait 6\nshow Canvas\nshow EntreScene/guide\nquit\n");
            Assert.Contains("检查时间结果为：True", output);
            Assert.Contains("Canvas: active", output);
            Assert.Contains("EntreScene/guide: inactive", output);
        }

        [Fact]
        public void OfflineStartShowsNoInternetAndLoadsOnItsButton()
        {
            var data = Example.NewDataFolder();
            // This first run clicks through the guide against the live server, so the second run,
            // which shares the data folder, reaches the offline screen rather than the guide.
            Example.Run(server.Url, data, "wait 2\nclick EntreScene/guide/Choice\nwait 2\nquit\n");
            var output = Example.Run(DeadServer, data, "wait 2\nshow EntreScene/noInternet\nshow Canvas\nclick EntreScene/noInternet/LoadOffLine\nwait 2\nshow Canvas\nquit\n");
            Assert.Contains("检查时间结果为：False", output);
            Assert.Contains("EntreScene/noInternet: active", output);
            Assert.Contains("no object at Canvas", output);
            Assert.Contains("Canvas: active", output);
        }

        [Fact]
        public void NewPlayerWaitsForTheGuideAndQuitEnds()
        {
            var data = Example.NewDataFolder();
            // There is no wait after the Quit click, so the last line of output must come from the
            // click itself.
            var output = Example.Run(server.Url, data, "wait 3\nshow EntreScene/guide\nshow Canvas\nclick EntreScene/guide/Choice\nwait 2\nshow Canvas\nclick EntreScene/guide/Quit\nshow Canvas\n");
            Assert.Contains("EntreScene/guide: active", output);
            Assert.Contains("no object at Canvas", output);
            Assert.Contains("Canvas: active", output);
            Assert.EndsWith("Application.Quit", output.TrimEnd());
        }

        /// <summary>
        /// Steps at most seconds times 60 frames, which is 300 with the default. It returns
        /// silently on timeout and leaves the following assertion to fail.
        /// </summary>
        static void RunUntil(Func<bool> done, float seconds = 5)
        {
            for (int i = 0; i < seconds * 60 && !done(); i++) Engine.Step();
        }

        static void EntryInProcess(string url)
        {
            Fresh.Start();
            Engine.RealTimePacing = true;
            // Set before Build so that the scene being built uses this server address.
            global::Example.Program.ServerUrl = url;
            Engine.Build(global::Example.EntryScene.Build);
        }

        [Fact]
        public void TimeRecheckAfterALetterWasFetched()
        {
            EntryInProcess(server.Url);
            RunUntil(() => EntreScene.realTime);
            Assert.False(EntreScene.WrongTime());
            GetDataFromServer.instance.GetNewLetter("10");
            RunUntil(() => GetDataFromServer.newLetter != "");
            // Clearing the flag makes the next RunUntil wait for the manual check instead of
            // returning at once.
            EntreScene.realTime = false;
            EntreScene.instance.ManualCheckTime();
            RunUntil(() => EntreScene.realTime);
            Assert.False(EntreScene.WrongTime());
        }

        [Fact]
        public void ServerDataAndErrorMarkers()
        {
            EntryInProcess(server.Url);
            var data = GetDataFromServer.instance;
            // Cleared first so the wait below can only end on a new response.
            GetDataFromServer.sixTreeSpecies = null;
            data.GetSixCard();
            RunUntil(() => GetDataFromServer.sixTreeSpecies != null);
            Assert.Equal(6, GetDataFromServer.sixTreeSpecies.Length);
            Assert.All(GetDataFromServer.sixTreeSpecies, id => Assert.InRange(id, 1, 10));
            data.GetCard(DateTime.Now, 3, 24);
            RunUntil(() => GetDataFromServer.treeSpecies[0] != -1);
            Assert.InRange(GetDataFromServer.treeSpecies[0], 1, 10);
            // A call with a third argument leaves -88 in the second slot.
            Assert.Equal(-88, GetDataFromServer.treeSpecies[1]);
            data.GetNewLetter("10");
            RunUntil(() => GetDataFromServer.newLetter != "");
            Assert.NotEqual("", GetDataFromServer.newLetter);

            // The same statics are rebuilt against a server that cannot be reached, so the error
            // values replace the earlier results.
            EntryInProcess(DeadServer);
            RunUntil(() => GetDataFromServer.realClock.Day == "x");
            Assert.Equal("x", GetDataFromServer.realClock.Day);
            GetDataFromServer.instance.GetCard(DateTime.Now, 3);
            RunUntil(() => GetDataFromServer.treeSpecies[0] != -1);
            Assert.Equal(new[] { -7 }, GetDataFromServer.treeSpecies);
        }

        [Fact]
        public void ACardRequestAnsweredByAnHttpErrorPageFailsAndIsAskedAgain()
        {
            using var listener = Server.Listen(c =>
            {
                c.Response.StatusCode = 500;
                c.Response.OutputStream.Write(Encoding.UTF8.GetBytes("<html>Internal Server Error</html>"));
            }, out var url);
            EntryInProcess(url);
            // The second pass shows that a failed answer does not stop the same request from being
            // sent again.
            for (int i = 0; i < 2; i++)
            {
                GetDataFromServer.instance.GetCard(DateTime.Now, 3);
                RunUntil(() => GetDataFromServer.treeSpecies[0] != -1);
                Assert.Equal(new[] { -7 }, GetDataFromServer.treeSpecies);
            }
        }
    }
}
