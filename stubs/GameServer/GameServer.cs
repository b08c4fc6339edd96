// Stand-in for the game's server: the HTTP routes of shared/PROTOCOL.md, data kept in memory, answers made from what was sent.
// Usage: GameServer.exe [port (default 80)] [data folder (default: src/Data found above the program)]
// It serves files/{name} and the address answer games/{name} (the game's Website) from the data folder.
// The SocketIO guild room events go over plain HTTP (stubs/SocketIO.cs): POST socket/emit?sid=.. with
// {"ev":..,"data":{..}}, and POST socket/poll?sid=.. answers the events queued for that session as [{"ev":..,"data":{..}}].
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public static class GameServer
{
    class Client
    {
        public string Id, Un;
        public int No;
        public JObject Keys = new JObject();
        // pending "later" changes: key -> "int$5" (later_add sums them)
        public JObject LaterSet = new JObject(), LaterAdd = new JObject();
        public string LaterSupport = "";
        public bool Locked;
    }

    class Guild
    {
        public string Id, Project;
        public JObject Keys = new JObject();   // name, description, flag, trophy, ...
        public List<string> Members = new List<string>(), Messages = new List<string>(), Aids = new List<string>();
    }

    // a SocketIO client: the guild room it joined and the events waiting for its next poll
    class Session
    {
        public string Room;
        public DateTime Seen = DateTime.UtcNow;
        public JArray Queue = new JArray();
    }

    static readonly object Gate = new object();
    static readonly Dictionary<string, Session> Sessions = new Dictionary<string, Session>();
    static readonly Dictionary<string, Client> Clients = new Dictionary<string, Client>();
    static readonly Dictionary<string, Guild> Guilds = new Dictionary<string, Guild>();
    static readonly Random Rnd = new Random();
    static int LastClientNo = 0;
    static string DataDir;

    public static int Main(string[] args)
    {
        int port = args.Length > 0 ? int.Parse(args[0]) : 80;
        DataDir = args.Length > 1 ? args[1] : FindDataDir();
        var listener = new HttpListener();
        listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        listener.Start();
        Console.WriteLine("game server stand-in on http://127.0.0.1:" + port + "/ files from " + DataDir);
        while (true)
        {
            var ctx = listener.GetContext();
            ThreadPool.QueueUserWorkItem(_ => Serve(ctx));
        }
    }

    static string FindDataDir()
    {
        for (var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory); dir != null; dir = dir.Parent)
        {
            string p = Path.Combine(dir.FullName, "src", "Data");
            if (Directory.Exists(p))
                return p;
        }
        return Path.Combine(Directory.GetCurrentDirectory(), "src", "Data");
    }

    static void Serve(HttpListenerContext ctx)
    {
        int code = 200;
        byte[] answer;
        try
        {
            string body;
            using (var r = new StreamReader(ctx.Request.InputStream, Encoding.UTF8))
                body = r.ReadToEnd();
            // /api/{ProjectName or Guilds}/{path...}
            var parts = ctx.Request.Url.AbsolutePath.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(Uri.UnescapeDataString).ToArray();
            object result = null;
            if (parts.Length >= 3 && parts[0] == "api")
            {
                if (parts[2] == "files" && parts.Length == 4 && ctx.Request.HttpMethod == "GET")
                    result = File(parts[3]);
                else
                    lock (Gate)
                        result = Route(ctx.Request.HttpMethod, parts.Skip(2).ToArray(), body);
            }
            else if (parts.Length == 2 && parts[0] == "games" && ctx.Request.HttpMethod == "GET")
                result = File(parts[1]);
            else if (parts.Length == 2 && parts[0] == "socket" && ctx.Request.QueryString["sid"] != null)
                lock (Gate)
                    result = Socket(parts[1], ctx.Request.QueryString["sid"], body);
            if (result == null)
            {
                code = 404;
                answer = Encoding.UTF8.GetBytes("not found");
            }
            else
                answer = result as byte[] ?? Encoding.UTF8.GetBytes(result as string ?? JsonConvert.SerializeObject(result));
        }
        catch (Exception e)
        {
            code = 500;
            answer = Encoding.UTF8.GetBytes(e.Message);
        }
        Console.WriteLine(ctx.Request.HttpMethod + " " + ctx.Request.Url.PathAndQuery + " -> " + code);
        try
        {
            ctx.Response.StatusCode = code;
            ctx.Response.ContentLength64 = answer.Length;
            ctx.Response.OutputStream.Write(answer, 0, answer.Length);
            ctx.Response.Close();
        }
        catch (Exception) { }
    }

    static byte[] File(string name)
    {
        string path = Path.Combine(DataDir, Path.GetFileName(name));
        return System.IO.File.Exists(path) ? System.IO.File.ReadAllBytes(path) : null;
    }

    // p: the path after /api/{ProjectName}/. Answers a string (sent as is), a JToken (sent as JSON) or null (404).
    static object Route(string method, string[] p, string body)
    {
        JObject json = string.IsNullOrWhiteSpace(body) ? new JObject() : JObject.Parse(body);
        string route = method + " " + p[0];
        Client c;
        switch (route)
        {
            case "GET ping":
                return DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ssZ");

            case "PUT client":
                c = new Client { No = ++LastClientNo, Id = Guid.NewGuid().ToString("N").Substring(0, 24), Keys = json };
                c.Un = GameClient.ClientNoToInvID(c.No) + "-" + Rnd.Next(1000, 100000);
                Clients[c.Id] = c;
                return new JObject { ["client_id"] = c.Id, ["client_un"] = c.Un, ["client_no"] = c.No };

            case "PUT client_id":
                if (p.Length < 2 || !Clients.TryGetValue(p[1], out c))
                    return "none";
                c.Keys.Merge(json, new JsonMergeSettings { MergeArrayHandling = MergeArrayHandling.Replace });
                return "ok";

            case "GET client_id":
                if (p.Length < 2 || !Clients.TryGetValue(p[1], out c))
                    return "none";
                return c.Locked ? "locked" : (object)c.Keys;

            case "GET later":
            {
                if (p.Length < 2 || !Clients.TryGetValue(p[1], out c))
                    return "none";
                if (c.Locked)
                    return "locked";
                var answer = new JObject
                {
                    ["later_set"] = c.LaterSet.Count == 0 ? "" : c.LaterSet.ToString(Formatting.None),
                    ["later_add"] = c.LaterAdd.Count == 0 ? "" : c.LaterAdd.ToString(Formatting.None),
                    ["later_support"] = c.LaterSupport,
                };
                // delivered once
                c.LaterSet = new JObject();
                c.LaterAdd = new JObject();
                c.LaterSupport = "";
                return answer;
            }

            case "PUT later":
                // The operators' side (the game never sends it): queues later_set/later_add changes
                // ({key:"int$5"}) and a later_support answer for the client's next GET later, and
                // locks or unlocks the account.
                if (p.Length < 2 || !Clients.TryGetValue(p[1], out c))
                    return "none";
                c.LaterSet.Merge(json["later_set"]);
                c.LaterAdd.Merge(json["later_add"]);
                c.LaterSupport = (string)json["later_support"] ?? c.LaterSupport;
                c.Locked = (bool?)json["locked"] ?? c.Locked;
                return "ok";

            case "GET find_opp":
            {
                // Only the trophy count is sent, so the caller may be among the nearest; the game
                // then plays an anonymous opponent. One of the two nearest is picked at random.
                int trophy = int.Parse(p[1]);
                var nearest = Clients.Values.OrderBy(x => Math.Abs(Int(x.Keys, "trophy") - trophy)).ThenBy(x => Rnd.Next()).Take(2).ToList();
                return nearest.Count == 0 ? "none" : nearest[Rnd.Next(nearest.Count)].Id;
            }

            case "PUT client_restore":
            {
                c = p.Length < 3 ? null : Clients.Values.FirstOrDefault(x => x.No.ToString() == p[1] && x.Un == p[2]);
                if (c == null)
                    return "none";
                var flat = new JObject();
                foreach (var kv in c.Keys)
                    flat[kv.Key] = kv.Value.Type == JTokenType.String ? (string)kv.Value : kv.Value.ToString(Formatting.None);
                flat["_id"] = c.Id;
                flat["client_un"] = c.Un;
                flat["client_no"] = c.No.ToString();
                return flat;
            }

            case "PUT client_inv":
            {
                c = p.Length < 3 ? null : Clients.Values.FirstOrDefault(x => x.No.ToString() == p[1]);
                if (c == null || !int.TryParse(p[2], out int gold))
                    return "none";
                // The inviter gets the gold and one more invite count on its next later/ call.
                AddLater(c, "gold", gold);
                AddLater(c, "inv_cnt", 1);
                return "ok";
            }

            case "PUT clients":
            {
                var ids = (json["userIds"] as JArray)?.Select(x => (string)x) ?? Enumerable.Empty<string>();
                var fields = ((string)json["detail"] ?? "").Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                string sortBy = (string)json["sortBy"];
                bool descending = (int?)json["ascending"] == -1;
                var found = ids.Where(Clients.ContainsKey).Distinct().Select(id => Clients[id]);
                if (!string.IsNullOrEmpty(sortBy))
                    found = descending ? found.OrderByDescending(x => Int(x.Keys, sortBy)) : found.OrderBy(x => Int(x.Keys, sortBy));
                return new JArray(found.Select(x => Detail(x, fields)));
            }

            case "GET leader_board":
            {
                int max = p.Length > 2 ? int.Parse(p[2]) : 100;
                string id = p.Length > 3 ? p[3] : "";
                var sorted = Clients.Values.OrderByDescending(x => Int(x.Keys, "trophy")).ToList();
                var list = new JArray(new JObject { ["myRank"] = sorted.FindIndex(x => x.Id == id) + 1 });
                foreach (var x in sorted.Take(max))
                    list.Add(Detail(x, new[] { "name", "trophy", "xp", "avatar_no" }));
                return list;
            }

            case "PUT game_over":
                if (Clients.TryGetValue((string)json["_id"] ?? "", out c))
                    foreach (var key in new[] { "name", "trophy", "xp", "avatar_no" })
                        if (json[key] != null)
                            c.Keys[key] = json[key];
                return "ok";

            case "PUT guild":
            case "GET guild":
                return GuildRoute(method, p, json);
        }
        return null;
    }

    static object GuildRoute(string method, string[] p, JObject json)
    {
        Guild g;
        string what = p.Length > 1 ? p[1] : "";
        if (method == "PUT" && what == "new")
        {
            string name = ((string)json["name"] ?? "").Trim();
            string project = p.Length > 2 ? p[2] : "";
            if (name == "" || Guilds.Values.Any(x => x.Project == project && (string)x.Keys["name"] == name))
                return "none";
            g = new Guild { Id = Guid.NewGuid().ToString("N").Substring(0, 24), Project = project };
            g.Keys["name"] = name;
            g.Keys["description"] = json["description"] ?? "";
            g.Keys["flag"] = json["flag"] ?? 0;
            g.Keys["leader"] = json["leader"];
            g.Keys["trophy"] = 0;
            Guilds[g.Id] = g;
            return g.Id;
        }
        if (what == "rand" && method == "GET")
        {
            string project = p.Length > 2 ? p[2] : "";
            string search = p.Length > 3 ? p[3] : "none";
            int limit = p.Length > 4 ? int.Parse(p[4]) : 20;
            var found = Guilds.Values.Where(x => x.Project == project
                    && (search == "none" || ((string)x.Keys["name"]).IndexOf(search, StringComparison.OrdinalIgnoreCase) >= 0))
                .OrderBy(x => Rnd.Next()).Take(limit).ToList();
            if (found.Count == 0)
                return "";
            return new JArray(found.Select(x => new JObject
            {
                ["_id"] = x.Id, ["name"] = x.Keys["name"], ["trophy"] = x.Keys["trophy"], ["flag"] = x.Keys["flag"],
                ["members"] = new JArray(x.Members),
            }));
        }
        if (p.Length < 3 || !Guilds.TryGetValue(p[2], out g))
            return what == "id" || what == "clients" || what == "update" ? "none" : null;
        switch (method + " " + what)
        {
            case "GET id":
                var answer = (JObject)g.Keys.DeepClone();
                answer["_id"] = g.Id;
                answer["messages"] = new JArray(g.Messages);
                answer["aids"] = new JArray(g.Aids);
                answer["members"] = new JArray(g.Members);
                return answer;
            case "PUT clients":
                string prev = (string)json["prevId"], after = (string)json["afterId"];
                if (prev != null)
                    g.Members.Remove(prev);
                if (after != null && !g.Members.Contains(after))
                    g.Members.Add(after);
                return "ok";
            case "PUT update":
                g.Keys.Merge(json, new JsonMergeSettings { MergeArrayHandling = MergeArrayHandling.Replace });
                return "ok";
        }
        return null;
    }

    static object Socket(string what, string sid, string body)
    {
        // a session not polled for a minute is gone (its client closed or quit)
        foreach (var old in Sessions.Where(x => DateTime.UtcNow - x.Value.Seen > TimeSpan.FromMinutes(1)).ToList())
            Sessions.Remove(old.Key);
        if (!Sessions.TryGetValue(sid, out Session session))
            Sessions[sid] = session = new Session();
        session.Seen = DateTime.UtcNow;
        if (what == "poll")
        {
            var queued = session.Queue;
            session.Queue = new JArray();
            return queued;
        }
        if (what != "emit")
            return null;
        var e = JObject.Parse(body);
        var data = e["data"] as JObject ?? new JObject();
        string guild = (string)data["guild"];
        Guilds.TryGetValue(guild ?? "", out Guild g);
        switch ((string)e["ev"])
        {
            case "joinGuild":
                session.Room = guild;
                break;
            case "chat":
                // kept on the guild, at most the 100 rows the chat list shows; the room gets them all
                if (g == null) break;
                Keep(g.Messages, (string)data["message"], 100);
                ToRoom(guild, "chatChanged", new JObject { ["messages"] = new JArray(g.Messages) });
                break;
            case "aidRequest":
                if (g == null) break;
                Keep(g.Aids, (string)data["request"], 50);
                ToRoom(guild, "aidsChanged", new JObject { ["aids"] = new JArray(g.Aids) });
                break;
            case "reqOnlineStat":
                // the members answer to the asker's session
                ToRoom(guild, "reqOnlineStat", new JObject { ["reciever"] = sid });
                break;
            case "resOnlineStat":
                // to one asker (its session id) or to a whole guild room
                string to = (string)data["reciever"] ?? "";
                var state = new JObject { ["_id"] = data["_id"], ["online"] = data["online"] };
                if (Sessions.TryGetValue(to, out Session asker))
                    asker.Queue.Add(new JObject { ["ev"] = "resOnlineStat", ["data"] = state });
                else
                    ToRoom(to, "resOnlineStat", state);
                break;
        }
        return "ok";
    }

    static void Keep(List<string> list, string entry, int max)
    {
        list.Add(entry ?? "");
        if (list.Count > max)
            list.RemoveRange(0, list.Count - max);
    }

    static void ToRoom(string room, string ev, JObject data)
    {
        foreach (var s in Sessions.Values.Where(x => room != null && x.Room == room))
            s.Queue.Add(new JObject { ["ev"] = ev, ["data"] = data.DeepClone() });
    }

    static void AddLater(Client c, string key, int amount)
    {
        int prev = 0;
        if (c.LaterAdd[key] != null)
            int.TryParse(((string)c.LaterAdd[key]).Split('$').Last(), out prev);
        c.LaterAdd[key] = "int$" + (prev + amount);
    }

    static JObject Detail(Client c, IEnumerable<string> fields)
    {
        var o = new JObject { ["_id"] = c.Id };
        foreach (var f in fields)
            o[f] = c.Keys[f];
        return o;
    }

    static int Int(JObject keys, string key)
    {
        var v = keys[key];
        if (v == null)
            return 0;
        double.TryParse(v.ToString(), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out double d);
        return (int)d;
    }
}
