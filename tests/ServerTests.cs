// The project's own services against the server's stand-in.
using Newtonsoft.Json.Linq;

namespace GameTests;

using Xunit;

/// <summary>
/// Runs LoginService, HttpService and the socket push handlers against the server the client boots
/// with. It covers dropping a repeated login while one is in flight, showing a refusal in
/// ConfirmPanel, and HttpService's callback order. It also covers what login loads and how pushed
/// messages reach GlobalData and the static handlers. Server data is edited under G.Lock before
/// login.
/// </summary>
public class ServerTests
{
    [Fact]
    public void LoginServiceDropsASecondCallWhileBusyAndShowsTheServersRefusal()
    {
        Client client = Client.Boot();
        client.Until(() => UIManager.Instance.IsPanel("login"), "the login panel");
        LoginService service = new LoginService();
        List<string> wsids = new List<string>();
        service.login("alice", MD5.encrypt("123456"), res => wsids.Add((string)JObject.Parse(res.ToString())["wsid"]));
        service.login("alice", MD5.encrypt("123456"), res => wsids.Add("second"));
        // The second call, made while the first is still busy, is dropped: only one answer comes,
        // even after a further 0.5 seconds.
        client.Until(() => wsids.Count == 1, "the login answer");
        client.Wait(0.5f);
        Assert.Single(wsids);
        Assert.True(StrUtil.isNotBlank(wsids[0]));

        // final cleared busy: the next call is sent, and its refusal shows in ConfirmPanel
        UIManager.Instance.PushPanel("loading");
        service.login("alice", MD5.encrypt("654321"), res => wsids.Add("wrong"));
        client.Until(() => UIManager.Instance.IsPanel("confirm"), "the confirm panel");
        Assert.Equal("用户名或密码错误", ((ConfirmPanel)UIManager.Instance.getTopPanel()).content.text);
        client.Click("yes");
        Assert.True(UIManager.Instance.IsPanel("login"));
        // The wrong-password callback never ran.
        Assert.Single(wsids);
    }

    [Fact]
    public void HttpServiceRunsFinalBeforeSuccessOrError()
    {
        Client client = Client.Boot();
        List<string> calls = new List<string>();
        // Clears the log, sends, and waits for two entries: final plus one success or error.
        void Call(Action<HttpService.Success, HttpService.Error, HttpService.Final> send)
        {
            calls.Clear();
            send(data => calls.Add("success"), error => calls.Add("error " + error), () => calls.Add("final"));
            client.Until(() => calls.Count == 2, "the answer");
        }
        Call((s, e, f) => HttpService.get("/version/getVersion", null, s, e, f));
        Assert.Equal(new[] { "final", "success" }, calls);
        Call((s, e, f) => HttpService.post("/user/login", MapUtil.create().add("email", "nobody").add("password", "x"), s, e, f));
        Assert.Equal(new[] { "final", "error 用户名或密码错误" }, calls);
        Call((s, e, f) => HttpService.get("/download/game.apk", null, s, e, f)); // not JSON
        // A 200 answer that is not JSON is reported as an error carrying the status.
        Assert.Equal(new[] { "final", "error 服务器返回出错：200 OK" }, calls);

        string url = GlobalData.URL;
        // Nothing listens on port 9, so the request gets no response.
        GlobalData.URL = "http://127.0.0.1:9/gtl";
        Call((s, e, f) => HttpService.post("/user/login", MapUtil.create(), s, e, f));
        GlobalData.URL = url;
        Assert.Equal(new[] { "final", "error 服务器无响应" }, calls);
    }

    [Fact]
    public void LoginLoadsDictsAndStoriesAndPushesReachTheHandlers()
    {
        Client client = Client.Boot();
        // Server data is changed under its lock before login reads it: timer 45, and three stories
        // unlocked for the account.
        lock (G.Lock)
        {
            G.Dicts.First(d => d.code == "timer").value = "45";
            G.Accounts.First(a => a.vo.email == "alice").unlocked = 3;
        }
        client.Login("alice");
        // MapRandom's OnEnable, on the main panel's first enable, leaves one of its three maps
        Assert.Single(client.Get<MapRandom>("mapRandom").renders, r => r.activeSelf);
        client.Until(() => GlobalData.TIMER == 45 && GlobalData.MYSTORYIDX != null && GlobalData.dictMap.Count > 0
            && GlobalData.talkNormalMap.Count > 0, "the dicts and stories");
        // dictMap keeps this key order.
        Assert.Equal(new[] { "reimu", "marisa", "scientist", "businessman", "idol" }, GlobalData.dictMap.Keys);
        Assert.Equal(2, GlobalData.talkNormalMap["reimu"].Count);
        // my stories: the enabled ones up to the first locked one; the last gives chapter and section
        Assert.Equal(6, GlobalData.ALLSTORYIDX.Count);
        // Six stories exist; with three unlocked, MYSTORYIDX holds three, and the third gives
        // chapter 1, section 3.
        Assert.Equal(3, GlobalData.MYSTORYIDX.Count);
        Assert.Equal((1, 3), (GlobalData.USERVO.chapter, GlobalData.USERVO.section));

        string seenNo = null, chat = null;
        // The handler reads GlobalData.ROOMOBJ, so the global is already set when the event fires.
        DoWsMsgService.dealWithRoomObj += room => seenNo = GlobalData.ROOMOBJ.no;
        DoWsMsgService.dealWithChatMsg += msg => chat = msg.fromName + ":" + msg.message;
        Client.Push("alice", "ROOM_OBJ", "{\"no\":\"1007\",\"playerList\":[]}");
        Client.Push("alice", "CHAT_MESSAGE", "{\"fromName\":\"鲍勃\",\"message\":\"你好\",\"scope\":\"2\"}");
        Client.Push("alice", "USERVO", "{\"email\":\"alice\",\"name\":\"新名字\"}");
        // Waiting on the last push and then checking the first two holds because the pushes are
        // handled in the order sent.
        client.Until(() => GlobalData.USERVO.name == "新名字", "the pushes");
        Assert.Equal("1007", seenNo);
        Assert.Equal("鲍勃:你好", chat);
    }
}
