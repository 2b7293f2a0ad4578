// Stand-in for the game's server (not part of this project): a small HTTP server on 127.0.0.1 that
// answers from a data folder (tuning, promos, tournaments, spin blobs, downloadable files) and keeps
// what the game uploads (saves, logs, tracking events, tournament scores, the guid of each social network id) as files in
// a store folder. Receipt
// verification always refuses.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    /// <summary>
    /// Answers HTTP requests one at a time on a background thread started by Start; with port 0,
    /// the constructor uses the port the system just gave a probe listener. The path, trimmed of
    /// slashes, picks the handling: time and verify give fixed-form JSON, posts under social/ keep
    /// a registry file, and posts under leaderboards/ keep a board whose rows are matched on g,
    /// ordered by s and ranked in r from 0. Posts under saves/ overwrite a file, and other posts
    /// append a line to a .log file. Other requests read saves/ paths from the store folder and all
    /// else from the data folder, or answer 404.
    /// </summary>
    public sealed class Server : IDisposable
    {
        readonly string _dataDir, _storeDir;
        readonly HttpListener _listener = new HttpListener();
        Thread _thread;

        public string Url { get; }

        /// <summary>Serves dataDir on 127.0.0.1:port (0: a free port); uploads go to storeDir.</summary>
        public Server(string dataDir, string storeDir, int port = 0)
        {
            _dataDir = Path.GetFullPath(dataDir);
            _storeDir = Path.GetFullPath(storeDir);
            Directory.CreateDirectory(_storeDir);
            if (port == 0)
            {
                TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            Url = "http://127.0.0.1:" + port;
            _listener.Prefixes.Add(Url + "/");
        }

        public Server Start()
        {
            _listener.Start();
            _thread = new Thread(Loop) { IsBackground = true, Name = "GameServer" };
            _thread.Start();
            return this;
        }

        void Loop()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext ctx;
                try { ctx = _listener.GetContext(); }
                catch (Exception) { return; }
                try { Answer(ctx); }
                catch (Exception e)
                {
                    // The answer failed part way, or the client went away: nothing more to send then.
                    try { Send(ctx.Response, 500, e.Message); } catch (Exception) { }
                }
            }
        }

        void Answer(HttpListenerContext ctx)
        {
            string path = Uri.UnescapeDataString(ctx.Request.Url.AbsolutePath).Trim('/');
            if (path.Contains("..")) { Send(ctx.Response, 400, "bad path"); return; }
            string body = "";
            if (ctx.Request.HasEntityBody)
                using (StreamReader r = new StreamReader(ctx.Request.InputStream, Encoding.UTF8)) body = r.ReadToEnd();

            if (path == "time") { Send(ctx.Response, 200, "{\"now\":" + DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() + "}"); return; }
            if (path == "verify") { Send(ctx.Response, 200, "{\"valid\":false}"); return; }
            if (ctx.Request.HttpMethod == "POST" && path.StartsWith("social/"))
            {
                // A social network id keeps the guid that registered it first.
                string registry = Path.Combine(_storeDir, path);
                lock (this)
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(registry));
                    if (!File.Exists(registry)) File.WriteAllText(registry, body);
                    Send(ctx.Response, 200, File.ReadAllText(registry));
                }
                return;
            }
            if (ctx.Request.HttpMethod == "POST" && path.StartsWith("leaderboards/"))
            {
                // A player's score replaces their earlier one; the answer is the board, best first.
                string board = Path.Combine(_storeDir, path + ".json");
                lock (this)
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(board));
                    JArray rows = File.Exists(board) ? JArray.Parse(File.ReadAllText(board)) : new JArray();
                    JObject mine = JObject.Parse(body);
                    foreach (JToken row in rows.Where(r => (string)r["g"] == (string)mine["g"]).ToList()) row.Remove();
                    rows.Add(mine);
                    JArray ranked = new JArray(rows.OrderByDescending(r => (double)r["s"]));
                    for (int i = 0; i < ranked.Count; i++) ranked[i]["r"] = i;
                    File.WriteAllText(board, ranked.ToString());
                    Send(ctx.Response, 200, ranked.ToString());
                }
                return;
            }
            if (ctx.Request.HttpMethod == "POST")
            {
                string file = Path.Combine(_storeDir, path);
                Directory.CreateDirectory(Path.GetDirectoryName(file));
                lock (this)
                {
                    if (path.StartsWith("saves/")) File.WriteAllText(file, body);
                    else File.AppendAllText(file + ".log", body + "\n");
                }
                Send(ctx.Response, 200, "{\"ok\":true}");
                return;
            }
            string stored = Path.Combine(_storeDir, path);
            string served = Path.Combine(_dataDir, path);
            string found = path.StartsWith("saves/") ? (File.Exists(stored) ? stored : null) : (File.Exists(served) ? served : null);
            if (found == null) { Send(ctx.Response, 404, "not found"); return; }
            Send(ctx.Response, 200, File.ReadAllBytes(found));
        }

        static void Send(HttpListenerResponse res, int status, string text) { Send(res, status, Encoding.UTF8.GetBytes(text)); }
        static void Send(HttpListenerResponse res, int status, byte[] bytes)
        {
            res.StatusCode = status;
            res.ContentLength64 = bytes.Length;
            res.OutputStream.Write(bytes, 0, bytes.Length);
            res.OutputStream.Close();
        }

        public void Dispose()
        {
            if (_listener.IsListening) _listener.Stop();
            _listener.Close();
        }

        public static void Main(string[] args)
        {
            string data = args.Length > 0 ? args[0] : "example/data";
            int port = args.Length > 1 ? int.Parse(args[1]) : 5080;
            string store = args.Length > 2 ? args[2] : Path.Combine(Path.GetTempPath(), "game-server-store");
            using (Server s = new Server(data, store, port).Start())
            {
                Console.WriteLine("Game server stand-in on " + s.Url + " over " + data);
                Thread.Sleep(Timeout.Infinite);
            }
        }
    }
}
