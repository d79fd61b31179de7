// Stand-in for the game's leaderboard server: HTTP on 127.0.0.1 that keeps the highest posted score of each id, in the
// file that GAME_LEADERBOARD_FILE names (so it outlives one launch), else in memory.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;
using UnityEngine;

namespace LeaderboardService
{
    public class LeaderboardServer
    {
        record Player(string id, string packageName, long point, string name, string picture, string lan);

        public string BaseUrl;
        readonly HttpListener listener = new HttpListener();
        readonly Dictionary<string, Player> players = new Dictionary<string, Player>();
        readonly string file = Environment.GetEnvironmentVariable("GAME_LEADERBOARD_FILE");

        public static LeaderboardServer Start()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            LeaderboardServer server = new LeaderboardServer { BaseUrl = $"http://127.0.0.1:{port}/api/" };
            if (File.Exists(server.file))
                foreach (Player p in JsonSerializer.Deserialize<Player[]>(File.ReadAllText(server.file)))
                    server.players[p.id] = p;
            server.listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            server.listener.Start();
            new Thread(server.Serve) { IsBackground = true }.Start();
            return server;
        }

        public void Stop() => listener.Close();

        void Serve()
        {
            while (true)
            {
                HttpListenerContext c;
                try { c = listener.GetContext(); } catch { return; }
                int status = 200;
                IEnumerable<Player> result = null;
                try
                {
                    string path = c.Request.Url.AbsolutePath;
                    string text = new StreamReader(c.Request.InputStream).ReadToEnd();
                    JsonNode q = text.Length > 0 ? JsonNode.Parse(text) : new JsonObject();
                    string apId = (string)q["apId"];
                    switch (path)
                    {
                        case "/api/submitScore":
                            Player p = new Player((string)q["id"], (string)q["packageName"], long.Parse((string)q["point"]), (string)q["name"], "", (string)q["lan"]);
                            if (!players.TryGetValue(p.id, out Player held) || held.point < p.point)
                                players[p.id] = p;
                            if (file != null)
                                File.WriteAllText(file, JsonSerializer.Serialize(players.Values));
                            result = new[] { p };
                            Debug.Log($"[Leaderboard server] submitScore id={p.id} point={p.point}");
                            break;
                        case "/api/getGlobalLeaderboard":
                            result = Ranked(players.Values);
                            Debug.Log($"[Leaderboard server] getGlobalLeaderboard apId={apId}: {result.Count()} players");
                            break;
                        case "/api/getFriendsLeaderboard":
                            string[] ids = ((string)q["friendList"] ?? "").Split(',').Append(apId).ToArray();
                            result = Ranked(players.Values.Where(x => ids.Contains(x.id)));
                            Debug.Log($"[Leaderboard server] getFriendsLeaderboard apId={apId} friends={q["friendList"]}: {result.Count()} players");
                            break;
                        default:
                            status = 404;
                            Debug.Log("[Leaderboard server] 404 " + path);
                            break;
                    }
                }
                catch
                {
                    status = 400;
                }
                byte[] body = Encoding.UTF8.GetBytes(result == null ? "" : JsonSerializer.Serialize(new { result }));
                c.Response.StatusCode = status;
                c.Response.ContentType = "application/json";
                c.Response.OutputStream.Write(body);
                c.Response.Close();
            }
        }

        static IEnumerable<Player> Ranked(IEnumerable<Player> list) => list.OrderByDescending(x => x.point).ToList();
    }
}
