// Game server stand-in: serves the game's REST routes under /api/ on 127.0.0.1, keeping every account in memory.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public class Building
    {
        public int id;
        public string asset_id;
        public int grid_pos_x;
        public int grid_pos_z;
        public int upgrade_level = 1;
        public bool is_constructing;
    }

    public class Process
    {
        public int id;
        public int placed_object_id;
        public int slot_id;
        public string asset_id;
        public int amount = 1;
        public DateTime production_ending_at;
        public bool is_autocompleting;
    }

    public class Account
    {
        public int Id;
        public string Token, Uuid, Email, Password, FacebookId, Username, Locale = "en_GB", PushPlayerId, AvatarUrl = "";
        public bool FastMode, PushEnabled;
        public Dictionary<string, int> Inventory = new Dictionary<string, int>();
        public List<Building> Buildings = new List<Building>();
        public List<Process> Processes = new List<Process>();
        public List<JObject> Quests = new List<JObject>();
        public Dictionary<string, int> QuestCursor = new Dictionary<string, int>();
        public Dictionary<string, int> AchievementStages = new Dictionary<string, int>();
        public int GuildId;
        public string GuildStatus = "none";
        public bool IsAdmin;
        public DateTime AutomatedUnlock = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        public Process AutomatedProcess;
        public int DailyIndex = -1;
        public DateTime DailyDay;
        public List<JObject> Lottery = new List<JObject>();
        public int LotteryDraws;
        public DateTime NextAdAt;
        public int GiftPickupsLeft = 5;

        public int this[string key]
        {
            get { int v; return Inventory.TryGetValue(key, out v) ? v : 0; }
            set { Inventory[key] = value; }
        }
    }

    public class Guild
    {
        public int Id, Level = 1, Xp, FounderId, Capacity = 20;
        public string Name;
        public DateTime CreatedAt;
        public JObject Quest;
    }

    /// <summary>A refused request: answered with its HTTP code and one error.</summary>
    public class Refused : Exception
    {
        public int Code;
        public string ErrorId;
        public Refused(string errorId, int code = 422) : base(errorId) { ErrorId = errorId; Code = code; }
    }

    public class Request
    {
        public string Method, Path, Token;
        public int VisitId = -1;
        public string[] Args = new string[0];
        public Dictionary<string, string> Form = new Dictionary<string, string>();
        public Account Acc, Target;
        public JObject Extra = new JObject();
        public List<JObject> ChangedQuests = new List<JObject>();

        public string this[string key] { get { string v; return Form.TryGetValue(key, out v) ? v : null; } }

        public string Str(string key)
        {
            string v = this[key];
            if (v == null) throw new Refused("missing_field");
            return v;
        }

        public int Int(string key) { return int.Parse(Str(key)); }
    }

    public partial class Server : IDisposable
    {
        public readonly object Lock = new object();
        public readonly Dictionary<int, Account> Accounts = new Dictionary<int, Account>();
        public readonly Dictionary<int, Guild> Guilds = new Dictionary<int, Guild>();
        public JObject Balancing, Localisation, StartState, QuestData, Lotteries;
        /// <summary>The localisation of each language held, by its key; Localisation is en_GB's.</summary>
        public readonly Dictionary<string, JObject> Localisations = new Dictionary<string, JObject>();
        public JArray DailyRewards, Achievements;
        public string ApiVersionMin = "1.0";
        public TimeSpan AdCooldown = TimeSpan.FromSeconds(30);
        /// <summary>While set, every request gets 503 Service Unavailable, as a server that can't be reached.</summary>
        public bool Unavailable;
        /// <summary>Requests whose path starts with SlowPath are answered only after SlowDelay, as on a slow network.</summary>
        public string SlowPath;
        public TimeSpan SlowDelay;
        public string Url { get; private set; }

        HttpListener listener;
        int nextId = 1;
        Dictionary<string, Func<Request, JToken>> routes;
        static readonly HashSet<string> openRoutes = new HashSet<string> { "serverstatus", "localisation/*", "balancing/all",
            "cdn/assets/platform/*", "cdn/bundles/*", "accounts/create", "accounts/login/email", "accounts/login/facebook" };

        public static DateTime Now { get { return DateTime.UtcNow; } }

        public static string Time(DateTime t) { return t.ToUniversalTime().ToString("yyyy-MM-dd'T'HH:mm:ss.fff'Z'"); }

        public static Server Start(int port = 0)
        {
            Server s = new Server();
            s.Load();
            s.Listen(port);
            return s;
        }

        public Account FindAccount(string token)
        {
            lock (Lock) return token == null ? null : Accounts.Values.FirstOrDefault(a => a.Token == token);
        }

        void Load()
        {
            string dir = Path.Combine(AppContext.BaseDirectory, "Data");
            Func<string, JToken> read = f => JToken.Parse(File.ReadAllText(Path.Combine(dir, f)));
            Balancing = (JObject)read("balancing.json");
            foreach (string file in Directory.GetFiles(dir, "localisation_*.json"))
                Localisations[Path.GetFileNameWithoutExtension(file).Substring("localisation_".Length)] = (JObject)read(file);
            Localisation = Localisations["en_GB"];
            StartState = (JObject)read("start.json");
            QuestData = (JObject)read("quests.json");
            Lotteries = (JObject)read("lotteries.json");
            DailyRewards = (JArray)read("daily_rewards.json");
            Achievements = (JArray)read("achievements.json");

            // Derived parts of balancing: the all_buildings and all_events_and_goods unions and the square grid.
            JObject buildings = (JObject)Balancing["buildings"], all = new JObject();
            foreach (JProperty cat in buildings.Properties().ToList())
                foreach (JProperty b in ((JObject)cat.Value).Properties())
                    all[b.Name] = b.Value;
            buildings["all_buildings"] = all;
            JObject goods = new JObject();
            foreach (JProperty p in ((JObject)Balancing["goods"]).Properties().Concat(((JObject)Balancing["events"]).Properties()))
                goods[p.Name] = p.Value;
            Balancing["all_events_and_goods"] = goods;
            int half = (int)Balancing["grid_size"] / 2;
            JObject grid = new JObject();
            for (int z = -half; z < half; z++)
            {
                JObject row = new JObject();
                for (int x = -half; x < half; x++) row[x.ToString()] = 0;
                grid[z.ToString()] = row;
            }
            Balancing["grid_extension"] = grid;

            routes = Routes();
            lock (Lock) Seed();
        }

        void Listen(int port)
        {
            for (int attempt = 0; ; attempt++)
            {
                int p = port;
                if (p == 0)
                {
                    TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
                    probe.Start();
                    p = ((IPEndPoint)probe.LocalEndpoint).Port;
                    probe.Stop();
                }
                listener = new HttpListener();
                listener.Prefixes.Add("http://127.0.0.1:" + p + "/");
                try
                {
                    listener.Start();
                    Url = "http://127.0.0.1:" + p;
                    break;
                }
                catch (HttpListenerException)
                {
                    listener.Close();
                    if (port != 0 || attempt >= 5) throw;
                }
            }
            Thread thread = new Thread(Loop);
            thread.IsBackground = true;
            thread.Start();
        }

        void Loop()
        {
            while (listener.IsListening)
            {
                HttpListenerContext c;
                try { c = listener.GetContext(); }
                catch { return; }
                ThreadPool.QueueUserWorkItem(_ => Serve(c));
            }
        }

        public void Stop()
        {
            try { listener.Stop(); listener.Close(); }
            catch (ObjectDisposedException) { }
        }

        public void Dispose() { Stop(); }

        void Serve(HttpListenerContext c)
        {
            int code = 200;
            JObject reply;
            try
            {
                if (Unavailable) throw new Refused("unavailable", 503);
                Request r = Parse(c.Request);
                if (SlowPath != null && r.Path.StartsWith(SlowPath)) Thread.Sleep(SlowDelay);
                lock (Lock) reply = Handle(r);
            }
            catch (Refused e) { code = e.Code; reply = Error(e.ErrorId); }
            catch (Exception e) { code = 500; reply = Error("server_error"); System.Console.WriteLine("GameServer: " + e); }
            byte[] body = Encoding.UTF8.GetBytes(reply.ToString(Formatting.None));
            try
            {
                c.Response.StatusCode = code;
                c.Response.ContentType = "application/json";
                c.Response.ContentLength64 = body.Length;
                c.Response.OutputStream.Write(body, 0, body.Length);
                c.Response.Close();
            }
            catch (Exception) { }
        }

        static Request Parse(HttpListenerRequest req)
        {
            Request r = new Request();
            r.Method = req.HttpMethod;
            string path = req.Url.AbsolutePath;
            r.Path = path.StartsWith("/api/") ? path.Substring(5).Trim('/') : path.Trim('/');
            r.Token = req.Headers["Authentication"];
            int visit;
            if (int.TryParse(req.Headers["User-ID"], out visit)) r.VisitId = visit;
            string body = req.HasEntityBody ? new StreamReader(req.InputStream, Encoding.UTF8).ReadToEnd() : "";
            foreach (string pair in (req.Url.Query.TrimStart('?') + "&" + body).Split('&'))
            {
                if (pair.Length == 0) continue;
                int eq = pair.IndexOf('=');
                string k = Decode(eq < 0 ? pair : pair.Substring(0, eq)), v = eq < 0 ? "" : Decode(pair.Substring(eq + 1));
                r.Form[k] = v;
            }
            return r;
        }

        static string Decode(string s) { return Uri.UnescapeDataString(s.Replace('+', ' ')); }

        JObject Handle(Request r)
        {
            string key = r.Path;
            Func<Request, JToken> handler;
            if (!routes.TryGetValue(key, out handler))
            {
                string[] parts = r.Path.Split('/');
                foreach (KeyValuePair<string, Func<Request, JToken>> route in routes)
                {
                    string[] pattern = route.Key.Split('/');
                    if (pattern.Length != parts.Length || !route.Key.Contains("*")) continue;
                    List<string> args = new List<string>();
                    bool match = true;
                    for (int i = 0; i < parts.Length && match; i++)
                    {
                        if (pattern[i] == "*") args.Add(parts[i]);
                        else match = pattern[i] == parts[i];
                    }
                    if (!match) continue;
                    key = route.Key;
                    handler = route.Value;
                    r.Args = args.ToArray();
                    break;
                }
            }
            if (handler == null) throw new Refused("not_found", 404);
            if (!openRoutes.Contains(key))
            {
                r.Acc = Accounts.Values.FirstOrDefault(a => a.Token != null && a.Token == r.Token);
                if (r.Acc == null) throw new Refused("unauthorized", 401);
            }
            Account visited;
            r.Target = r.VisitId != -1 && Accounts.TryGetValue(r.VisitId, out visited) ? visited : r.Acc;

            JToken data = handler(r) ?? new JObject();
            JObject reply = new JObject();
            reply["status"] = true;
            reply["data"] = data;
            reply["servertime"] = Time(Now);
            if (r.Method == "POST" && r.Acc != null && key.StartsWith("gamestate/"))
            {
                JObject changes = Changes(r);
                if (changes != null) reply["changes"] = changes;
            }
            foreach (JProperty p in r.Extra.Properties()) reply[p.Name] = p.Value;
            return reply;
        }

        JObject Error(string id)
        {
            JToken text = Localisation["errors"][id];
            JObject error = new JObject();
            error["error_id"] = id;
            error["error_title"] = id;
            error["error_text"] = text == null ? id : (string)text;
            JObject reply = new JObject();
            reply["status"] = false;
            reply["errors"] = new JArray(error);
            return reply;
        }
    }
}
