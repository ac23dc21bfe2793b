// Stand-in for the game's web server (a game's server is not rebuilt here): a small HTTP server on
// 127.0.0.1 that answers serverController's requests from memory (high waves, shared mazes and their
// stats) and serves the version file that gameControllerScript.CheckVersion reads. No accounts, no
// persistence; Dispose stops it.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Web;

namespace StandIns
{
    public class GameServer : IDisposable
    {
        class Score { public string name, map; public int wave, difficulty; }
        class Maze { public int id; public string name, map, color, registrant; }
        class Stats { public string total, leader, highWave; }

        readonly HttpListener listener = new HttpListener();
        readonly List<Score> scores = new List<Score>();
        readonly List<Maze> mazes = new List<Maze>();
        readonly Dictionary<(string, int), Stats> stats = new Dictionary<(string, int), Stats>();
        int lastMazeId;

        public readonly int port;
        // The server's address with a trailing slash, e.g. for serverController.serverURL.
        public readonly string url;
        // Served at url + "version.txt", in the form "[version,url]message".
        public string versionText { get; set; } = "";

        // Port 0 picks a free port.
        public GameServer(int port = 0)
        {
            if (port == 0)
            {
                TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            this.port = port;
            url = "http://127.0.0.1:" + port + "/";
            listener.Prefixes.Add(url);
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public void Dispose() { listener.Close(); }

        void Serve()
        {
            while (true)
            {
                HttpListenerContext context;
                try { context = listener.GetContext(); }
                catch (Exception) { return; }
                HttpListenerRequest request = context.Request;
                int status = 200;
                string reply;
                try
                {
                    string data = request.HasEntityBody ? new StreamReader(request.InputStream, Encoding.UTF8).ReadToEnd() : request.Url.Query;
                    reply = Answer(request.Url.AbsolutePath, HttpUtility.ParseQueryString(data));
                    if (reply == null) { status = 404; reply = "Not Found"; }
                }
                catch (Exception e) { status = 500; reply = e.Message; }
                byte[] bytes = Encoding.UTF8.GetBytes(reply);
                context.Response.StatusCode = status;
                context.Response.ContentType = "text/plain; charset=utf-8";
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }

        // The reply body, or null for an unknown path.
        string Answer(string path, NameValueCollection f)
        {
            switch (path)
            {
                case "/version.txt":
                    return versionText;
                case "/gethighwaves":
                {
                    Score[] found = scores.Where(s => s.map == f["map"] && s.difficulty == int.Parse(f["difficulty"]))
                        .OrderByDescending(s => s.wave).ToArray();
                    return Page(found.Select(s => s.name + "\t" + s.wave), found.Length, f);
                }
                case "/postscore":
                {
                    int wave;
                    if (!int.TryParse(f["wave"], out wave)) return "Invalid wave";
                    scores.Add(new Score { name = f["name"], map = f["map"], wave = wave, difficulty = int.Parse(f["difficulty"]) });
                    return "";
                }
                case "/updatestats":
                    stats[(f["map"], int.Parse(f["difficulty"]))] = new Stats { total = f["total"], leader = f["leader"], highWave = f["highWave"] };
                    return "";
                case "/getmaps":
                {
                    int difficulty = int.Parse(f["difficulty"]);
                    Func<Maze, Stats> statsOf = m => stats.TryGetValue((m.map, difficulty), out Stats s) ? s : new Stats { total = "0", leader = "", highWave = "" };
                    Func<string, int> number = s => int.TryParse(s, out int n) ? n : 0;
                    // Newest first, and ties in the other orders keep that.
                    IEnumerable<Maze> found = mazes.Where(m => f["userOnly"] != "1" || m.registrant == f["user"]).OrderByDescending(m => m.id);
                    switch (f["order"])
                    {
                        case "total": found = found.OrderByDescending(m => number(statsOf(m).total)); break;
                        case "wave": found = found.OrderByDescending(m => number(statsOf(m).highWave)); break;
                        case "name": found = found.OrderBy(m => m.name, StringComparer.OrdinalIgnoreCase); break;
                    }
                    Maze[] list = found.ToArray();
                    return Page(list.Select(m =>
                    {
                        Stats s = statsOf(m);
                        return string.Join("\t", m.name, m.map, m.color, s.total, s.leader, s.highWave, m.registrant);
                    }), list.Length, f);
                }
                case "/sharemaze":
                {
                    Maze shared = mazes.Find(m => m.map == f["map"]);
                    if (shared != null && shared.registrant != f["registrant"]) return "This maze has already been shared";
                    // Sharing again by its registrant renames it and changes its colour.
                    if (shared == null) mazes.Add(shared = new Maze { id = ++lastMazeId, map = f["map"], registrant = f["registrant"] });
                    shared.name = f["name"];
                    shared.color = f["color"];
                    return "";
                }
                case "/unsharemaze":
                    return mazes.RemoveAll(m => m.map == f["map"]) > 0 ? "" : "Maze not found";
                default:
                    return null;
            }
        }

        // Line 0 the total count, then the rows of the requested page; pages count from 1.
        static string Page(IEnumerable<string> rows, int total, NameValueCollection f)
        {
            int pageNum = int.Parse(f["page"]), perPage = int.Parse(f["perPage"]);
            if (pageNum < 1 || perPage < 1) return "Invalid page";
            IEnumerable<string> page = rows.Skip((pageNum - 1) * perPage).Take(perPage);
            return string.Join("\n", new[] { total.ToString() }.Concat(page));
        }
    }
}
