// Part of the stand-in for the game's server: start-up (loopback only), the HTTP dispatcher, the socket and the download.
using System.Net;
using System.Net.WebSockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;

string urls = null;
for (int i = 0; i < args.Length; i++)
{
    if (args[i] == "--urls" && i + 1 < args.Length) urls = args[i + 1];
    else if (args[i].StartsWith("--urls=")) urls = args[i]["--urls=".Length..];
}
urls ??= Environment.GetEnvironmentVariable("ASPNETCORE_URLS");
if (string.IsNullOrWhiteSpace(urls)) urls = "http://127.0.0.1:5080";
var urlList = urls.Split(';', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
foreach (var u in urlList)
{
    bool loopback = Uri.TryCreate(u, UriKind.Absolute, out var uri) && uri.Scheme == "http"
        && (uri.Host == "localhost" || IPAddress.TryParse(uri.Host.Trim('[', ']'), out var ip) && IPAddress.IsLoopback(ip));
    if (!loopback)
    {
        Console.Error.WriteLine($"GameServer: refusing to listen on '{u}': only http loopback URLs (127.0.0.1, [::1], localhost)");
        return 1;
    }
}

var dataDir = Environment.GetEnvironmentVariable("GAME_SERVER_DATA");
if (string.IsNullOrEmpty(dataDir))
{
    dataDir = Path.Combine(AppContext.BaseDirectory, "data");
    if (!File.Exists(Path.Combine(dataDir, "accounts.json"))) dataDir = Path.Combine(Directory.GetCurrentDirectory(), "data");
}
G.Load(dataDir);

var builder = WebApplication.CreateBuilder(new WebApplicationOptions { ContentRootPath = AppContext.BaseDirectory });
builder.Logging.ClearProviders();
builder.WebHost.UseUrls(urlList);
var app = builder.Build();
app.UseWebSockets(new WebSocketOptions { KeepAliveInterval = TimeSpan.FromSeconds(30) });

var handlers = new Dictionary<string, Func<Req, object>>();
// One answer at a time, written before a socket that opens after it counts online.
var answering = new SemaphoreSlim(1, 1);
Api.Users(handlers);
Api.Rooms(handlers);
Api.Cards(handlers);
Api.Tests(handlers);

app.Run(async ctx =>
{
    var path = ctx.Request.Path.Value ?? "";
    if (path.StartsWith("/gtl/websocket/"))
    {
        await Socket(ctx, path["/gtl/websocket/".Length..]);
        return;
    }
    if (path == "/gtl/download/" + G.Version.packageFile)
    {
        var file = Path.Combine(G.DataDir, G.Version.packageFile);
        Console.WriteLine($"{DateTime.Now:HH:mm:ss} {ctx.Request.Method} {path} -> {new FileInfo(file).Length} bytes");
        ctx.Response.ContentType = "application/vnd.android.package-archive";
        ctx.Response.ContentLength = new FileInfo(file).Length;
        await ctx.Response.SendFileAsync(file);
        return;
    }
    var raw = await new StreamReader(ctx.Request.Body, Encoding.UTF8).ReadToEndAsync();
    await answering.WaitAsync();
    try
    {
        ResultVO result;
        lock (G.Lock)
        {
            result = Handle(ctx, path, raw);
            G.Sync();
        }
        var shortBody = raw.Length > 160 ? raw[..160] + "…" : raw;
        Console.WriteLine($"{DateTime.Now:HH:mm:ss} {ctx.Request.Method} {path}{ctx.Request.QueryString} {shortBody} -> "
            + (result.success ? "ok" : "refused: " + result.message));
        ctx.Response.ContentType = "application/json;charset=utf-8";
        await ctx.Response.WriteAsync(G.Json(result));
    }
    finally { answering.Release(); }
});

await app.StartAsync();
Console.WriteLine($"GameServer listening on {string.Join(" ", urlList)} (data: {G.DataDir})");
await app.WaitForShutdownAsync();
return 0;

ResultVO Handle(HttpContext ctx, string path, string raw)
{
    try
    {
        if (!path.StartsWith("/gtl/") || !handlers.TryGetValue(path[4..], out var handler))
            throw new Oops("接口不存在：" + path);
        JsonObject body = null;
        if (raw.TrimStart().StartsWith("{"))
        {
            try { body = JsonNode.Parse(raw) as JsonObject; }
            catch (Exception) { throw new Oops("请求格式错误"); }
        }
        var data = handler(new Req { Ctx = ctx, Path = path[4..], Raw = raw, Body = body });
        return new ResultVO { success = true, message = "成功", data = data };
    }
    catch (Oops e)
    {
        return new ResultVO { success = false, message = e.Message };
    }
    catch (Exception e)
    {
        Console.WriteLine("  error: " + e);
        return new ResultVO { success = false, message = "服务器出错：" + e.Message };
    }
}

async Task Socket(HttpContext ctx, string wsid)
{
    Account account;
    lock (G.Lock) G.ByWsid.TryGetValue(wsid, out account);
    if (!ctx.WebSockets.IsWebSocketRequest || account == null)
    {
        Console.WriteLine($"{DateTime.Now:HH:mm:ss} socket refused for '{wsid}'");
        ctx.Response.StatusCode = account == null ? 403 : 400;
        return;
    }
    var conn = new Conn { Ctx = ctx, Wsid = wsid };
    await answering.WaitAsync();
    try
    {
        lock (G.Lock)
        {
            if (G.Conns.TryGetValue(wsid, out var old)) old.Close();
            G.Conns[wsid] = conn;
            SetOffline(account, false);
            Console.WriteLine($"{DateTime.Now:HH:mm:ss} socket open: {account.vo.name}");
            G.Sync();
        }
    }
    finally { answering.Release(); }
    var buffer = new byte[8192];
    var message = new MemoryStream();
    var sending = Task.CompletedTask;
    try
    {
        conn.Ws = await ctx.WebSockets.AcceptWebSocketAsync(); // online before the client sees the handshake
        sending = conn.SendLoop();
        while (conn.Ws.State == WebSocketState.Open)
        {
            var got = await conn.Ws.ReceiveAsync(buffer, ctx.RequestAborted);
            if (got.MessageType == WebSocketMessageType.Close) break;
            message.Write(buffer, 0, got.Count);
            if (!got.EndOfMessage) continue;
            var text = Encoding.UTF8.GetString(message.ToArray());
            message.SetLength(0);
            lock (G.Lock)
            {
                if (text == "HEART_BEAT") { account.heartbeats++; G.Heartbeats++; }
                else Console.WriteLine($"  socket text from {account.vo.name} ignored: {text}");
            }
        }
    }
    catch (Exception) { }
    lock (G.Lock)
    {
        if (G.Conns.TryGetValue(wsid, out var cur) && cur == conn) G.Conns.Remove(wsid);
        if (!G.Online(account)) SetOffline(account, true);
        Console.WriteLine($"{DateTime.Now:HH:mm:ss} socket closed: {account.vo.name}");
        G.Sync();
    }
    conn.Close();
    await sending;
}

static void SetOffline(Account a, bool offline)
{
    foreach (var p in G.Rooms.SelectMany(r => r.playerList).Where(p => p.userVO.email == a.vo.email))
        p.offline = offline;
}

/// <summary>The answers, registered by path (without /gtl) in Api*.cs.</summary>
public static partial class Api
{
    public static string Md5(string file) =>
        Convert.ToHexStringLower(MD5.HashData(File.ReadAllBytes(file)));
}
