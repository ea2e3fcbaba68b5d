// Stand-in for the game's server: answers the client's ops over HTTP on 127.0.0.1, keeps the state in --data and serves --res.
// Its one clock (unixtime, the day) starts at the real time and moves on at a game's request by the larger of the real
// time and that engine's simulated time (header Engine-Clock) since its previous request, so the game's clock follows its frames.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using LitJson;

public partial class GameServer
{
    public int Port { get; private set; }
    public string Url => "http://127.0.0.1:" + Port;

    HttpListener http;
    Thread loop;
    string res, data;
    World world;
    readonly Dictionary<int, Acct> users = new Dictionary<int, Acct>();
    readonly HashSet<Acct> dirty = new HashSet<Acct>();
    bool changed;   // world needs writing
    JsonData mails, gifts;
    Dictionary<int, int> labels;
    double clock = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
    readonly Stopwatch real = Stopwatch.StartNew();
    readonly Dictionary<string, (double sim, double real, double at)> engines = new Dictionary<string, (double, double, double)>();   // engine -> its seconds, the real time and the clock at its previous request

    public void Start(int port, string resDir, string dataDir)
    {
        res = Path.GetFullPath(resDir);
        data = Path.GetFullPath(dataDir);
        Directory.CreateDirectory(data);
        string g = Path.Combine(data, "global.json");
        world = File.Exists(g) ? JsonMapper.ToObject<World>(File.ReadAllText(g)) : new World();
        foreach (string f in Directory.GetFiles(data, "user_*.json"))
        {
            Acct a = JsonMapper.ToObject<Acct>(File.ReadAllText(f));
            users[a.id] = a;
        }
        mails = JsonMapper.ToObject(Own("mail.json"));
        gifts = JsonMapper.ToObject(Own("giftcodes.json"));
        if (port == 0)
        {
            TcpListener l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
        }
        Port = port;
        http = new HttpListener();
        http.Prefixes.Add(Url + "/");
        http.Start();
        loop = new Thread(Serve) { IsBackground = true };
        loop.Start();
    }

    public void Stop()
    {
        if (http == null) return;
        http.Close();
        loop.Join(2000);
        http = null;
    }

    static string Own(string name) => File.ReadAllText(Path.Combine(AppContext.BaseDirectory, name));

    // One request at a time, so the handlers need no locks.
    void Serve()
    {
        while (true)
        {
            HttpListenerContext c;
            try { c = http.GetContext(); } catch { return; }
            try { Answer(c); }
            catch (Exception e)
            {
                Console.Error.WriteLine(e);
                try { c.Response.StatusCode = 500; c.Response.Close(); } catch { }
            }
        }
    }

    void Answer(HttpListenerContext c)
    {
        HttpListenerRequest q = c.Request;
        byte[] body = null;
        Tick(q.Headers["Engine-Clock"]);
        string path = q.Url.AbsolutePath;
        if (q.HttpMethod == "GET" && path.StartsWith("/res/"))
        {
            string f = Path.GetFullPath(Path.Combine(res, Uri.UnescapeDataString(path.Substring(5))));
            if (f.StartsWith(res + Path.DirectorySeparatorChar) && File.Exists(f)) body = File.ReadAllBytes(f);
        }
        else if (q.HttpMethod == "POST")
        {
            Dictionary<string, string> form = Form(q);
            form.TryGetValue("op", out string op);
            form.TryGetValue("param", out string param);
            int.TryParse(q.Headers["UUID"], out int uuid);
            string text;
            try { text = Op(op ?? "", string.IsNullOrWhiteSpace(param) ? Obj() : JsonMapper.ToObject(param), uuid); }
            catch (Exception e)
            {
                Console.Error.WriteLine("op " + op + ": " + e.Message);
                text = J("ret", 1, "op", op ?? "", "version", "1", "unixtime", Now, "msg", "error").ToJson();
            }
            Flush();
            body = Encoding.UTF8.GetBytes(text);
            c.Response.ContentType = "text/plain; charset=utf-8";
        }
        if (body == null) c.Response.StatusCode = 404;
        else
        {
            c.Response.ContentLength64 = body.Length;
            c.Response.OutputStream.Write(body, 0, body.Length);
        }
        c.Response.Close();
    }

    static Dictionary<string, string> Form(HttpListenerRequest q)
    {
        string s = new StreamReader(q.InputStream, Encoding.UTF8).ReadToEnd();
        Dictionary<string, string> f = new Dictionary<string, string>();
        foreach (string kv in s.Split('&'))
        {
            int i = kv.IndexOf('=');
            if (i > 0) f[WebUtility.UrlDecode(kv.Substring(0, i))] = WebUtility.UrlDecode(kv.Substring(i + 1));
        }
        return f;
    }

    // An engine's first request finds the clock where it is; so does one whose seconds went back (it started again:
    // the tests restart the game in one process).
    void Tick(string engineClock)
    {
        string[] e = (engineClock ?? "").Split(' ');
        if (e.Length != 2 || !double.TryParse(e[1], NumberStyles.Float, CultureInfo.InvariantCulture, out double sim)) return;
        double now = real.Elapsed.TotalSeconds;
        if (engines.TryGetValue(e[0], out var was) && sim >= was.sim) clock = Math.Max(clock, was.at + Math.Max(now - was.real, sim - was.sim));
        engines[e[0]] = (sim, now, clock);
    }

    void Flush()
    {
        foreach (Acct a in dirty) File.WriteAllText(Path.Combine(data, "user_" + a.id + ".json"), JsonMapper.ToJson(a));
        dirty.Clear();
        if (changed) File.WriteAllText(Path.Combine(data, "global.json"), JsonMapper.ToJson(world));
        changed = false;
    }

    // ---- helpers ----
    long Now => (long)clock;
    string Today => DateTimeOffset.FromUnixTimeSeconds(Now).LocalDateTime.ToString("yyyy-MM-dd");
    static JsonData Obj() { JsonData j = new JsonData(); j.SetJsonType(JsonType.Object); return j; }
    static JsonData Arr() { JsonData j = new JsonData(); j.SetJsonType(JsonType.Array); return j; }
    static JsonData J(params object[] kv)
    {
        JsonData j = Obj();
        for (int i = 0; i < kv.Length; i += 2)
            j[(string)kv[i]] = kv[i + 1] switch { JsonData d => d, int n => new JsonData(n), long n => new JsonData(n), _ => new JsonData(kv[i + 1].ToString()) };
        return j;
    }
    string Msg(string op, JsonData msg) => J("ret", 0, "op", op, "version", "1", "unixtime", Now, "msg", msg).ToJson();
    static string S(JsonData p, string k) => p.IsObject && p.ContainsKey(k) && p[k] != null ? p[k].ToString() : "";
    static int I(JsonData p, string k) => int.TryParse(S(p, k), out int n) ? n : 0;
    static int Int(JsonData d) => int.Parse(d.ToString());
    void Dirty(params Acct[] a) { foreach (Acct x in a) dirty.Add(x); }
    Acct User(int id) => users.TryGetValue(id, out Acct a) ? a : null;
    static JsonData Info(Acct a) => JsonMapper.ToObject(a.sec["2001"]);
    void SetInfo(Acct a, JsonData info) { a.sec["2001"] = info.ToJson(); Dirty(a); }
    static string Nick(Acct a) => Info(a)["nickname"].ToString();

    Acct NewAcct(string passport, string password)
    {
        Acct a = new Acct { id = world.nextUser++, passport = passport, password = password };
        JsonData start = JsonMapper.ToObject(Own("newuser.json").Replace("{uid}", a.id.ToString()).Replace("{now}", Now.ToString()));
        foreach (string k in start.Keys) a.sec[k] = start[k].ToJson();
        users[a.id] = a;
        world.passports[passport] = a.id;
        changed = true;
        Dirty(a);
        return a;
    }

    // Gold from market sales and likes reach the stored info at once; the owner's running client
    // does not know them, so they are added to its saves until it next loads its farm.
    void Credit(Acct a, string field, int n)
    {
        JsonData info = Info(a);
        info[field] = Int(info[field]) + n;
        SetInfo(a, info);
        if (field == "gold") a.addGold += n; else a.addGood += n;
    }

    int FriendMax(Acct a) => 20 + 5 * a.friendExtend;

    JsonData Card(Acct a)
    {
        JsonData i = Info(a);
        return J("gender", i["gender"], "level", i["level"], "vip", i["vip"]["level"], "buildCount", i["buildCount"], "nickname", i["nickname"], "sign", i["sign"]);
    }

    // The dialog shows its empty label for a list that is not an object; Loading needs an object.
    JsonData Friends(Acct a, bool emptyAsArray)
    {
        JsonData list = Obj();
        foreach (int f in a.friends) if (User(f) != null) list[f.ToString()] = Card(User(f));
        return J("list", list.Count == 0 && emptyAsArray ? Arr() : list, "total", FriendMax(a), "extend", a.friendExtend);
    }

    int Docks(Acct a)
    {
        if (a.docksDay != Today) { a.docks = 3; a.docksDay = Today; Dirty(a); }
        return a.docks;
    }

    int BoatMax(Acct a) => 2 + a.boatExtend;

    JsonData Boats(Acct a)
    {
        JsonData list = Obj();
        foreach (KeyValuePair<string, Boat> b in a.boats) list[b.Key] = J("boatId", b.Value.boatId, "status", b.Value.host > 0 ? 1 : 0, "display", b.Value.display);
        return J("list", list, "total", BoatMax(a), "extend", a.boatExtend, "count", Docks(a));
    }

    static Berth Berth(Acct a, int pos)
    {
        if (!a.berths.ContainsKey(pos.ToString())) a.berths[pos.ToString()] = new Berth();
        return a.berths[pos.ToString()];
    }

    static JsonData Berths(Acct a)
    {
        JsonData j = Obj();
        for (int i = 1; i <= 5; i++) { Berth b = Berth(a, i); j[i.ToString()] = J("userId", b.userId, "boatId", b.boatId, "boatSid", b.boatSid, "stime", b.stime); }
        return j;
    }

    // Market categories are the items' lableId in the data table res/item.json.
    int Label(int itemId)
    {
        if (labels == null)
        {
            labels = new Dictionary<int, int>();
            string f = Path.Combine(res, "item.json");
            if (File.Exists(f))
                foreach (string line in File.ReadLines(f).Skip(1).Where(l => l.StartsWith("{")))
                {
                    JsonData r = JsonMapper.ToObject(line);
                    labels[Int(r["id"])] = r.ContainsKey("lableId") ? Int(r["lableId"]) : 0;
                }
        }
        return labels.TryGetValue(itemId, out int n) ? n : 0;
    }
}

public class World
{
    public int nextUser = 100001, nextId = 1;
    public Dictionary<string, int> passports = new Dictionary<string, int>(), nicks = new Dictionary<string, int>();
    public Dictionary<string, Listing> market = new Dictionary<string, Listing>();
}

public class Acct
{
    public int id, logins, friendExtend, boatSeq, boatExtend, docks, addGold, addGood, gotGold, gotGood;
    public long mark;
    public string passport, password, docksDay = "";
    public Dictionary<string, string> sec = new Dictionary<string, string>();   // reply op -> section JSON
    public List<int> friends = new List<int>();
    public Dictionary<string, Boat> boats = new Dictionary<string, Boat>();
    public Dictionary<string, Berth> berths = new Dictionary<string, Berth>();
    public Dictionary<string, string> likedBy = new Dictionary<string, string>();   // user id -> day of the like
    public Dictionary<string, Note> book = new Dictionary<string, Note>();
    public List<string> gifts = new List<string>(), mailSeen = new List<string>();
}

public class Boat { public int boatId, display, host, pos; }
public class Berth { public int userId, boatId, boatSid; public long stime; }
public class Note { public int fromId, gender; public string nickname, text; public long atime; }
public class Listing { public int uid, itemId, num, price; public long etime; }
