// Stand-in of the game's server. It answers the calls that src/GetDataFromServer.cs makes, in the
// JSON shapes that the game reads (Clock, TreeIndex, AdsContent, TodayAnnounce, Letter), on
// http://127.0.0.1:{port}/. Usage: GameServer PORT [MESSAGES_FILE] (default: messages.json beside
// the program). Every request is logged on standard output; Ctrl-C or a kill ends it.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;

namespace GameServer
{
    public static class Program
    {
        static readonly JsonSerializerOptions Json = new JsonSerializerOptions
        {
            Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping // keeps Chinese text readable
        };
        static readonly UTF8Encoding Utf8 = new UTF8Encoding(false); // no BOM: the game reads body[0]
        static readonly object LogLock = new object();
        static JsonObject messages;

        public static int Main(string[] args)
        {
            int port;
            if (args.Length < 1 || !int.TryParse(args[0], out port) || port < 1 || port > 65535)
            {
                Console.Error.WriteLine("usage: GameServer PORT [MESSAGES_FILE]");
                return 2;
            }
            string file = args.Length > 1 ? args[1] : Path.Combine(AppContext.BaseDirectory, "messages.json");
            messages = JsonNode.Parse(File.ReadAllText(file), null,
                new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true }).AsObject();

            HttpListener listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            Console.WriteLine("Game server stand-in listening on http://127.0.0.1:" + port + "/ (messages: " + file + ")");
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                ThreadPool.QueueUserWorkItem(_ => Handle(context));
            }
        }

        static void Handle(HttpListenerContext context)
        {
            HttpListenerRequest request = context.Request;
            string path = Uri.UnescapeDataString(request.Url.AbsolutePath);
            int status = 200;
            string body;
            try
            {
                string[] parts = path.Trim('/').Split('/');
                if (path.TrimEnd('/') == "/v1/clock" && request.HttpMethod == "GET")
                {
                    DateTime now = ChinaNow();
                    body = new JsonObject
                    {
                        ["Day"] = now.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture),
                        ["Time"] = now.ToString("HH:mm:ss", CultureInfo.InvariantCulture)
                    }.ToJsonString(Json);
                }
                else if (path.TrimEnd('/') == "/v1/cards" && request.HttpMethod == "GET")
                {
                    body = TreeIndex(SixCards(DateOnly.FromDateTime(ChinaNow())));
                }
                else if (path.TrimEnd('/') == "/v1/cards" && request.HttpMethod == "POST")
                {
                    string posted;
                    using (StreamReader reader = new StreamReader(request.InputStream, Utf8))
                    {
                        posted = reader.ReadToEnd();
                    }
                    body = HourCards(posted);
                }
                else if (parts.Length == 4 && parts[0] == "v1" && parts[1] == "messages" && request.HttpMethod == "GET"
                         && (parts[2] == "ads" || parts[2] == "announce" || parts[2] == "plot"))
                {
                    JsonNode found = FindMessage(parts[2], parts[3]);
                    body = found == null ? JsonSerializer.Serialize("not found") : found.ToJsonString(Json);
                }
                else
                {
                    status = 404;
                    body = JsonSerializer.Serialize("no such call");
                }
            }
            catch (Exception e)
            {
                status = 500;
                body = JsonSerializer.Serialize("server error: " + e.Message);
            }

            byte[] bytes = Utf8.GetBytes(body);
            try
            {
                context.Response.StatusCode = status;
                context.Response.ContentType = "application/json; charset=utf-8";
                context.Response.ContentLength64 = bytes.Length;
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
            catch (Exception e)
            {
                Log(request.HttpMethod + " " + path + " -> write failed: " + e.Message);
                return;
            }
            Log(request.HttpMethod + " " + path + " -> " + status + " " + body);
        }

        static void Log(string line)
        {
            lock (LogLock)
            {
                Console.WriteLine(ChinaNow().ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) + " " + line);
            }
        }

        /// <summary>The machine's clock in UTC+8, the time the game uses.</summary>
        static DateTime ChinaNow()
        {
            return DateTime.UtcNow.AddHours(8);
        }

        static string TreeIndex(IEnumerable<int> ids)
        {
            JsonArray array = new JsonArray();
            foreach (int id in ids)
            {
                array.Add(id);
            }
            return new JsonObject { ["IDs"] = array }.ToJsonString(Json);
        }

        /// <summary>A tree id from 1 to 10, fixed for a given key (a SplitMix64 step).</summary>
        static int TreeOf(long key)
        {
            ulong z = unchecked((ulong)key * 0x9E3779B97F4A7C15UL + 0x632BE59BD9B4E019UL);
            z = unchecked((z ^ (z >> 30)) * 0xBF58476D1CE4E5B9UL);
            z = unchecked((z ^ (z >> 27)) * 0x94D049BB133111EBUL);
            z ^= z >> 31;
            return (int)(z % 10UL) + 1;
        }

        /// <summary>The day's six cards: the same all day, from the date alone.</summary>
        static int[] SixCards(DateOnly day)
        {
            int[] ids = new int[6];
            for (int i = 0; i < 6; i++)
            {
                ids[i] = TreeOf(day.DayNumber * 100L + i);
            }
            return ids;
        }

        /// <summary>
        /// Body {"Time":[{"Day":"yyyy-MM-dd","Hour":h},...]} (CardTime as LitJson writes it);
        /// answers {"IDs":[...]}, one per entry, -88 for an hour outside 0..23 or a bad day.
        /// </summary>
        static string HourCards(string posted)
        {
            JsonNode root;
            try
            {
                root = JsonNode.Parse(posted);
            }
            catch (JsonException)
            {
                return JsonSerializer.Serialize("bad request");
            }
            JsonArray time = root is JsonObject o && o["Time"] is JsonArray a ? a : null;
            if (time == null)
            {
                return JsonSerializer.Serialize("bad request");
            }
            List<int> ids = new List<int>();
            foreach (JsonNode entry in time)
            {
                DateOnly day;
                int hour = -1;
                string dayText = entry?["Day"] is JsonValue d && d.TryGetValue(out string s) ? s : null;
                bool hourOk = entry?["Hour"] is JsonValue h && h.TryGetValue(out hour) && hour >= 0 && hour <= 23;
                bool dayOk = DateOnly.TryParseExact(dayText, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out day);
                ids.Add(hourOk && dayOk ? TreeOf(day.DayNumber * 100L + 10 + hour) : -88);
            }
            return TreeIndex(ids);
        }

        /// <summary>
        /// A message of a kind by id; ":" is the newest (the last listed). The announce call also
        /// finds the "weather" entries (id = date + "00"), which are never the newest announcement.
        /// </summary>
        static JsonNode FindMessage(string kind, string id)
        {
            JsonArray list = messages[kind] as JsonArray;
            if (list == null || list.Count == 0)
            {
                return null;
            }
            if (id == ":")
            {
                return list[list.Count - 1];
            }
            List<JsonNode> lists = new List<JsonNode>(list);
            if (kind == "announce" && messages["weather"] is JsonArray weather)
            {
                lists.AddRange(weather);
            }
            foreach (JsonNode entry in lists)
            {
                if (entry?["Id"] != null && entry["Id"].ToJsonString() == id)
                {
                    return entry;
                }
            }
            return null;
        }
    }
}
