// Stand-in for the game's server: keeps users, scores, weekly points and mission progress in memory and answers the game's form posts on 127.0.0.1 with the JSON it parses.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using System.Web;

namespace GameServer
{
    public sealed class Server
    {
        private static readonly DateTime ZeroDate = new DateTime(1970, 1, 4);

        private readonly object sync = new object();
        private readonly List<User> users = new List<User>();
        private HttpListener listener;

        public int Port { get; private set; }
        public string Address { get { return "http://127.0.0.1:" + Port; } }

        // Weekly mission of week w is WeeklyMissionIds[w % Length]; with none, -1 (the game's own "no weekly mission").
        public int[] WeeklyMissionIds = new int[0];

        public static int Week { get { return (DateTime.UtcNow - ZeroDate).Days / 7; } }

        // port 0 picks a free loopback port.
        public void Start(int port = 0)
        {
            if (port == 0)
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            Port = port;
            listener = new HttpListener();
            listener.Prefixes.Add(Address + "/");
            listener.Start();
            Task.Run(Loop);
        }

        public void Stop()
        {
            listener.Close();
        }

        private async Task Loop()
        {
            while (true)
            {
                HttpListenerContext ctx;
                try { ctx = await listener.GetContextAsync(); }
                catch (Exception) { return; }
                _ = Task.Run(() => Reply(ctx));
            }
        }

        private void Reply(HttpListenerContext ctx)
        {
            var res = ctx.Response;
            try
            {
                string body;
                using (var reader = new StreamReader(ctx.Request.InputStream))
                    body = reader.ReadToEnd();
                string json = null;
                if (ctx.Request.HttpMethod == "POST")
                    lock (sync)
                    {
                        var answer = Handle(ctx.Request.Url.AbsolutePath, HttpUtility.ParseQueryString(body));
                        if (answer != null)
                            json = JsonSerializer.Serialize(answer);
                    }
                if (json == null)
                    res.StatusCode = 404;
                else
                {
                    var bytes = Encoding.UTF8.GetBytes(json);
                    res.ContentType = "application/json";
                    res.OutputStream.Write(bytes, 0, bytes.Length);
                }
            }
            catch (Exception)
            {
                res.StatusCode = 400;
            }
            res.Close();
        }

        private object Handle(string path, NameValueCollection f)
        {
            int week = Week;
            bool created;
            var me = Find(f, out created);
            switch (path)
            {
                case "/CheckUser":
                    me.Fn = f["fn"] ?? "";
                    me.Ln = f["ln"] ?? "";
                    return ToDb(me, created);
                case "/CheckFBIds":
                case "/CheckGCIds":
                    var keys = (path == "/CheckFBIds"
                        ? JsonSerializer.Deserialize<long[]>(f["ids"]).Select(id => "f" + id)
                        : JsonSerializer.Deserialize<string[]>(f["ids"]).Select(id => "g" + id)).ToList();
                    me.Friends.UnionWith(keys);
                    return users.Where(u => u != me && u.Keys.Any(keys.Contains)).Select(u => ToDb(u, false)).ToList();
                case "/SetGCId":
                case "/SetFBId":
                    return true;
                case "/SetScore":
                    var theme = me.Theme(byte.Parse(f["theme"]));
                    int mode = byte.Parse(f["mode"]);
                    theme.M[mode] = (int)Math.Max(theme.M[mode], long.Parse(f["score"]));
                    theme.Updated = DateTime.UtcNow;
                    return true;
                case "/SetMapProgress":
                    me.Mp = int.Parse(f["progress"]);
                    return true;
                case "/WeeklyTournamentStatus":
                    return new { last = Last(me.Points, week), lastEval = me.TournamentEval, ywoy = week, now = DateTime.UtcNow, points = (int)Get(me.Points, week) };
                case "/WeeklyTournamentSetStatus":
                    me.TournamentEval = week;
                    return true;
                case "/WeeklyTournamentSetStatusAndGetFriendsStatus":
                    me.TournamentEval = week;
                    goto case "/WeeklyTournamentFriendsStatus";
                case "/WeeklyTournamentFriendsStatus":
                {
                    int w = int.Parse(f["ywoy"]), pos, count;
                    var list = Ranking(me, u => u.Points, w, f, out pos, out count);
                    return new { pos, points = (int)Get(me.Points, w), count, list = list.Select(e => new { fbid = e.Item1.Fid, gid = e.Item1.Gid, pos = e.Item2, points = (int)e.Item1.Points[w] }) };
                }
                case "/WeeklyTournamentSendPoints":
                    Raise(me.Points, int.Parse(f["ywoy"]), int.Parse(f["points"]));
                    return true;
                case "/WeeklyMissionGetStatus":
                {
                    int last = Last(me.Progress, week);
                    return new { last, lastEval = me.MissionEval, ywoy = week, now = DateTime.UtcNow, progress = (int)Get(me.Progress, week), lmId = last > 0 ? MissionId(last) : -1, mId = MissionId(week) };
                }
                case "/WeeklyMissionSetStatusAndGetFriendsStatus":
                    me.MissionEval = week;
                    goto case "/WeeklyMissionFriendsStatus";
                case "/WeeklyMissionFriendsStatus":
                {
                    // proportion and missionProgress need the mission goal, which only the game holds; it fills them in from the list.
                    int w = int.Parse(f["ywoy"]), pos, count;
                    var list = Ranking(me, u => u.Progress, w, f, out pos, out count);
                    return new { pos, progress = (int)Get(me.Progress, w), count, list = list.Select(e => new { fbid = e.Item1.Fid, gid = e.Item1.Gid, pos = e.Item2, progress = (int)e.Item1.Progress[w], proportion = 0f }), missionProgress = 0f };
                }
                case "/WeeklyMissionSendProgress":
                    Raise(me.Progress, int.Parse(f["ywoy"]), double.Parse(f["progress"].Replace(',', '.'), CultureInfo.InvariantCulture));
                    return true;
            }
            return null;
        }

        // A user is known by its Facebook id (when not 0) or its Game Center id (when not empty); a request naming both links them.
        private User Find(NameValueCollection f, out bool created)
        {
            long fid = long.Parse(f["fid"] ?? "0");
            string gid = f["gid"] ?? "";
            var user = users.FirstOrDefault(u => fid != 0 && u.Fid == fid) ?? users.FirstOrDefault(u => gid != "" && u.Gid == gid);
            created = user == null;
            if (created)
                users.Add(user = new User());
            if (fid != 0)
                user.Fid = fid;
            if (gid != "")
                user.Gid = gid;
            return user;
        }

        // The sender and its friends (either side registered the other) with an entry for week w, best first; idx/count page the list (count -1 = all).
        private List<Tuple<User, int>> Ranking(User me, Func<User, Dictionary<int, double>> table, int w, NameValueCollection f, out int pos, out int count)
        {
            var ranked = users.Where(u => (u == me || u.Keys.Any(me.Friends.Contains) || me.Keys.Any(u.Friends.Contains)) && table(u).ContainsKey(w))
                .OrderByDescending(u => table(u)[w]).ToList();
            pos = ranked.IndexOf(me);
            count = ranked.Count;
            int idx = int.Parse(f["idx"] ?? "0"), take = int.Parse(f["count"] ?? "-1");
            return ranked.Select((u, i) => Tuple.Create(u, i)).Skip(idx).Take(take < 0 ? count : take).ToList();
        }

        private int MissionId(int w)
        {
            return WeeklyMissionIds.Length > 0 ? WeeklyMissionIds[w % WeeklyMissionIds.Length] : -1;
        }

        // The previous week when the user took part in it, else 0 (nothing to evaluate).
        private static int Last(Dictionary<int, double> table, int week)
        {
            return table.ContainsKey(week - 1) ? week - 1 : 0;
        }

        private static double Get(Dictionary<int, double> table, int w)
        {
            double v;
            return table.TryGetValue(w, out v) ? v : 0;
        }

        private static void Raise(Dictionary<int, double> table, int w, double value)
        {
            table[w] = Math.Max(Get(table, w), value);
        }

        private static object ToDb(User u, bool isNew)
        {
            return new
            {
                fid = u.Fid, gid = u.Gid, fn = u.Fn, ln = u.Ln, isNew,
                t = u.Themes.Values.Select(t => new { _id = t.Id, created_at = t.Created, updated_at = t.Updated, m0 = t.M[0], m1 = t.M[1], m2 = t.M[2] }),
                mp = u.Mp
            };
        }

        private sealed class User
        {
            public long Fid;
            public string Gid = "", Fn = "", Ln = "";
            public int Mp, TournamentEval, MissionEval;
            public readonly HashSet<string> Friends = new HashSet<string>();
            public readonly Dictionary<byte, ThemeScores> Themes = new Dictionary<byte, ThemeScores>();
            public readonly Dictionary<int, double> Points = new Dictionary<int, double>();
            public readonly Dictionary<int, double> Progress = new Dictionary<int, double>();

            public IEnumerable<string> Keys
            {
                get
                {
                    if (Fid != 0)
                        yield return "f" + Fid;
                    if (Gid != "")
                        yield return "g" + Gid;
                }
            }

            public ThemeScores Theme(byte id)
            {
                ThemeScores t;
                if (!Themes.TryGetValue(id, out t))
                    Themes.Add(id, t = new ThemeScores { Id = id, Created = DateTime.UtcNow, Updated = DateTime.UtcNow });
                return t;
            }
        }

        private sealed class ThemeScores
        {
            public byte Id;
            public DateTime Created, Updated;
            public readonly int[] M = new int[3];
        }
    }
}
