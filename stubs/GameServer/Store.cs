// Part of the stand-in for the game's server: its data files, the in-memory state and the pushes.
using System.Net.WebSockets;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Channels;

public static class G
{
    public static readonly object Lock = new();
    public static readonly JsonSerializerOptions J = new()
    {
        IncludeFields = true,
        PropertyNameCaseInsensitive = true,
        Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
    };

    public static string DataDir;
    public static List<Account> Accounts;
    public static List<DictObj> Dicts;
    public static List<StoryVO> Stories;
    public static List<CardDef> Cards;
    public static VersionVO Version;
    public static string VersionOverride;

    public static readonly Dictionary<string, Account> ByWsid = new(); // every wsid ever handed out
    public static readonly Dictionary<string, Conn> Conns = new();     // wsid -> open socket
    public static readonly List<RoomObj> Rooms = new();
    public static int NextRoomNo = 1001, NextAi = 1, Heartbeats;
    public static readonly List<string> Actions = new();
    public static readonly List<object> Responses = new();

    static string lastIdle = "", lastList = "";
    static readonly Dictionary<string, string> lastRoom = new();

    public static T Read<T>(string file) =>
        JsonSerializer.Deserialize<T>(File.ReadAllText(Path.Combine(DataDir, file)), J);

    public static void Load(string dir)
    {
        DataDir = dir;
        var vos = Read<List<UserVO>>("accounts.json");
        var secrets = Read<List<Secret>>("accounts.json");
        Accounts = vos.Select((v, i) => new Account
        {
            vo = v,
            password = secrets[i].password.ToLowerInvariant(),
            unlocked = Math.Max(1, secrets[i].unlocked),
        }).ToList();
        foreach (var a in Accounts) a.vo.wsid = null;
        Dicts = Read<List<DictObj>>("dicts.json");
        for (int i = 0; i < Dicts.Count; i++) if (Dicts[i].id == 0) Dicts[i].id = i + 1;
        Stories = Read<List<StoryVO>>("stories.json");
        Cards = Read<List<CardDef>>("cards.json");
        Version = Read<VersionVO>("version.json");
    }

    public static string Json(object o) => JsonSerializer.Serialize(o, J);

    public static bool Online(Account a) => a.vo.wsid != null && Conns.ContainsKey(a.vo.wsid);

    public static IEnumerable<Account> OnlineUsers => Accounts.Where(Online);

    public static RoomObj RoomOf(string email) =>
        Rooms.FirstOrDefault(r => r.playerList.Any(p => p.userVO.email == email));

    public static List<UserVO> Idle() =>
        OnlineUsers.Where(a => RoomOf(a.vo.email) == null).Select(a => a.vo).ToList();

    public static IEnumerable<DictObj> Identities =>
        Dicts.Where(d => d.type == "identity").OrderBy(d => d.sort);

    /// <summary>Sends a JSON text verbatim to one wsid's socket; false if it has none.</summary>
    public static bool SendRaw(string wsid, string text, string what)
    {
        if (wsid == null || !Conns.TryGetValue(wsid, out var c)) return false;
        var name = ByWsid.TryGetValue(wsid, out var a) ? a.vo.name : wsid;
        Console.WriteLine($"  push {what} -> {name}");
        c.Post(text);
        return true;
    }

    public static void Send(string wsid, string type, object data) =>
        SendRaw(wsid, Json(new { type, data }), type);

    public static void ToAll(string type, object data)
    {
        foreach (var a in OnlineUsers.ToList()) Send(a.vo.wsid, type, data);
    }

    public static void ToRoom(RoomObj r, string type, object data)
    {
        foreach (var p in r.playerList.Where(p => !p.ai)) Send(p.userVO.wsid, type, data);
    }

    public static void Record(Account a, string path, string body)
    {
        Actions.Add($"{DateTime.Now:yyyy-MM-dd HH:mm:ss} {a.vo.email} {path} {body}");
        if (Actions.Count > 500) Actions.RemoveAt(0);
    }

    /// <summary>
    /// Runs after every request and socket event: pushes IDLE_USER when the idle list changed,
    /// ROOM_ATTR_CHANGE "ROOM_LIST" when the room list changed, and ROOM_OBJ to the players of
    /// every room that changed.
    /// </summary>
    public static void Sync()
    {
        var idle = Idle();
        var s = Json(idle);
        if (s != lastIdle) { lastIdle = s; ToAll("IDLE_USER", idle); }
        s = Json(Rooms.Select(r => new { r.no, r.name, r.cur, r.limit, r.status }));
        if (s != lastList) { lastList = s; ToAll("ROOM_ATTR_CHANGE", "ROOM_LIST"); }
        foreach (var r in Rooms)
        {
            s = Json(r);
            if (lastRoom.TryGetValue(r.no, out var old) && old == s) continue;
            lastRoom[r.no] = s;
            foreach (var p in r.playerList.Where(p => !p.ai))
                SendRaw(p.userVO.wsid, "{\"type\":\"ROOM_OBJ\",\"data\":" + s + "}", "ROOM_OBJ " + r.no);
        }
        foreach (var no in lastRoom.Keys.Except(Rooms.Select(r => r.no)).ToList()) lastRoom.Remove(no);
    }
}

/// <summary>One open socket: pushes go through a queue, so they leave in order, one at a time.</summary>
public class Conn
{
    public WebSocket Ws;
    public HttpContext Ctx;
    public string Wsid;
    readonly Channel<string> queue = Channel.CreateUnbounded<string>();

    public void Post(string text) => queue.Writer.TryWrite(text);

    /// <summary>Sends what is queued, then closes the socket normally.</summary>
    public void Close() => queue.Writer.TryComplete();

    public async Task SendLoop()
    {
        try
        {
            await foreach (var text in queue.Reader.ReadAllAsync())
                await Ws.SendAsync(Encoding.UTF8.GetBytes(text), WebSocketMessageType.Text, true, default);
            if (Ws.State is WebSocketState.Open or WebSocketState.CloseReceived)
                await Ws.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, "closed", default);
        }
        catch (Exception) { }
    }
}

/// <summary>One HTTP request: its parameters come from the JSON body first, then the query string.</summary>
public class Req
{
    public HttpContext Ctx;
    public string Path, Raw;
    public JsonObject Body;

    public string S(string key)
    {
        if (Body != null && Body.TryGetPropertyValue(key, out var n))
            return n == null ? null : n is JsonValue v && v.TryGetValue<string>(out var s) ? s : n.ToJsonString();
        var q = Ctx.Request.Query[key];
        return q.Count > 0 ? q[0] : null;
    }

    public string Need(string key) =>
        string.IsNullOrEmpty(S(key)) ? throw new Oops("缺少参数：" + key) : S(key);

    public int I(string key) =>
        int.TryParse(S(key), out var i) ? i : throw new Oops("参数错误：" + key);

    /// <summary>The account whose wsid is in the given parameter ("wsid", or "from" for chat).</summary>
    public Account UserBy(string key) =>
        G.ByWsid.TryGetValue(S(key) ?? "", out var a) ? a : throw new Oops("用户未登录");

    public Account User => UserBy("wsid");
}
