// Test helpers: the game server stand-in and the example, each started as its own process, as a
// player would run them; and an in-process scene for the rules' tests.
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>The server stand-in on a free port of 127.0.0.1, for one test class.</summary>
    public sealed class Server : IDisposable
    {
        readonly Process process;
        public readonly string Url;

        public Server()
        {
            // A port taken between FreePort and the server's start ends the server: start it again on another.
            for (int attempt = 0; attempt < 3; attempt++)
            {
                int port = FreePort();
                Url = "http://127.0.0.1:" + port;
                process = Start("GameServer.dll", port.ToString());
                process.BeginOutputReadLine();   // its request log is drained, so the server never blocks on a full pipe
                process.BeginErrorReadLine();
                for (int i = 0; i < 300 && !process.HasExited; i++)
                {
                    try { new HttpProbe().Get(Url + "/v1/clock/"); return; } catch { Thread.Sleep(100); }
                }
                try { process.Kill(true); } catch { }
            }
        }

        public static int FreePort()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        /// <summary>A small HTTP server of a test's own on a free port of 127.0.0.1, giving each request the answer.</summary>
        public static HttpListener Listen(Action<HttpListenerContext> answer, out string url)
        {
            url = "http://127.0.0.1:" + FreePort();
            var listener = new HttpListener();
            listener.Prefixes.Add(url + "/");
            listener.Start();
            new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        var c = listener.GetContext();
                        answer(c);
                        c.Response.Close();
                    }
                }
                catch (Exception) { }
            }) { IsBackground = true }.Start();
            return listener;
        }

        internal static Process Start(string dll, string args)
        {
            var info = new ProcessStartInfo("dotnet", "\"" + Path.Combine(AppContext.BaseDirectory, dll) + "\" " + args)
            {
                RedirectStandardOutput = true, RedirectStandardError = true, RedirectStandardInput = true, UseShellExecute = false,
                StandardOutputEncoding = System.Text.Encoding.UTF8
            };
            return Process.Start(info);
        }

        public void Dispose() { try { process.Kill(true); } catch { } process.Dispose(); }

        class HttpProbe
        {
            public void Get(string url) { using var c = new System.Net.Http.HttpClient(); c.GetStringAsync(url).Wait(); }
        }
    }

    /// <summary>Runs the example on typed commands against a server and a data folder.</summary>
    public static class Example
    {
        public static string NewDataFolder()
        {
            var dir = Path.Combine(Path.GetTempPath(), "hill-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        /// <summary>Runs the commands and returns everything the run printed.</summary>
        public static string Run(string serverUrl, string data, string commands, float timescale = 1f)
        {
            var script = Path.Combine(data, "script.txt");
            File.WriteAllText(script, commands);
            using var p = Server.Start("Example.dll", "--server " + serverUrl + " --data \"" + data + "\" --script \"" + script + "\" --timescale " + timescale.ToString(System.Globalization.CultureInfo.InvariantCulture));
            var output = p.StandardOutput.ReadToEndAsync();
            if (!p.WaitForExit(180000)) { p.Kill(true); throw new TimeoutException("the example did not end"); }
            return output.Result;
        }
    }
}

namespace Tests
{
    /// <summary>For the rules' tests: a clean engine, the clock not yet verified and a fresh save folder in this process, frames not paced.</summary>
    public static class Fresh
    {
        public static string Start()
        {
            UnityEngine.Engine.Reset();
            UnityEngine.Engine.RealTimePacing = false;
            Clock(false);
            UnityEngine.Application.persistentDataPath = Example.NewDataFolder();
            return UnityEngine.Application.persistentDataPath;
        }

        /// <summary>The game's clock check, as passed (or failed) just now.</summary>
        public static void Clock(bool verified = true)
        {
            EntreScene.realTime = verified;
            EntreScene.boardTime = DateTime.Now;
        }
    }

    /// <summary>The device's local hour for this process and the processes it starts.</summary>
    public sealed class DeviceClock : IDisposable
    {
        readonly string tz = Environment.GetEnvironmentVariable("TZ");
        public DeviceClock(int hour)
        {
            int offset = ((hour - DateTime.UtcNow.Hour) % 24 + 36) % 24 - 12;
            Environment.SetEnvironmentVariable("TZ", "Etc/GMT" + (offset == 0 ? "" : (offset > 0 ? "-" : "+") + Math.Abs(offset)));
            TimeZoneInfo.ClearCachedData();
        }
        public void Dispose() { Environment.SetEnvironmentVariable("TZ", tz); TimeZoneInfo.ClearCachedData(); }
    }
}
