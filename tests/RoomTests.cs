// The room. The second player is HTTP requests as their client would send them.
using System.Net.WebSockets;
using System.Text.Json.Nodes;
using UnityEngine.UI;

namespace GameTests;

using Xunit;

/// <summary>
/// Every test reads the server's room through G.Rooms[0], so it assumes that room is the one the
/// client is in.
/// </summary>
public class RoomTests
{
    static string No => G.Rooms[0].no;

    /// <summary>
    /// The password is sent after MD5.encrypt, and the wsid is read from data.wsid of the reply.
    /// </summary>
    static string Wsid(string email) => JsonNode.Parse(Client.Post("/user/login",
        "{\"email\":\"" + email + "\",\"password\":\"" + MD5.encrypt("123456") + "\"}"))["data"]["wsid"].ToString();

    /// <summary>
    /// more must begin with a comma, such as ,"identity":"marisa", because it is placed straight
    /// after the roomNo member.
    /// </summary>
    static string Call(string path, string wsid, string more = "") =>
        Client.Post(path, "{\"wsid\":\"" + wsid + "\",\"roomNo\":\"" + No + "\"" + more + "}");

    static void Test(string json) => Client.Post("/test/room", "{\"no\":\"" + No + "\"," + json + "}");

    static bool On(Client c, string path)
    {
        // Turns Find's exception into false, so Until conditions can also wait for something to
        // disappear.
        try { return c.Find(path) != null; } catch (Exception) { return false; }
    }

    /// <summary>
    /// Null for a missing path, so comparisons in Until fail instead of throwing.
    /// </summary>
    static string Text(Client c, string path) => On(c, path) ? c.Get<Text>(path).text : null;

    // The main panel opens on the socket, before the dicts the identity panel and the seats read.
    static void Login(Client c, string user)
    {
        c.Login(user);
        c.Until(() => GlobalData.dictList.Count > 0, "the dicts");
    }

    static Client Enter(string user = "alice")
    {
        Client c = Client.Boot();
        Login(c, user);
        c.Click("adventureBtn");
        c.Until(() => UIManager.Instance.IsPanel("gameSelectStatus"), "the identity panel");
        c.Click("confirmBtn");
        c.Until(() => UIManager.Instance.IsPanel("gamePlay"), "the room");
        return c;
    }

    static string Join(string email)
    {
        string wsid = Wsid(email);
        Call("/room/selectIdentity", wsid, ",\"identity\":\"marisa\"");
        return wsid;
    }

    [Fact]
    public void SeatsShowThePlayersAndOnlyTheOwnerSetsSeatsAndAi()
    {
        Client c = Enter();
        Assert.Equal("[房主]爱丽丝", Text(c, "seat4/nickname"));
        Assert.True(On(c, "seat4/identity/reimu"));
        Join("bob");
        c.Until(() => Text(c, "seat0/nickname") == "鲍勃" && On(c, "seat0/identity/marisa"), "bob in seat 0");
        // The seats run from seat0 to seat4, and bob takes the first free one. Untaken seats show
        // the waiting tip.
        Assert.True(On(c, "seat3/waitingTips"));

        c.Click("seat3/closeSeatBtn");
        c.Until(() => On(c, "seat3/closeSeatTips") && On(c, "seat3/openSeatBtn"), "seat 3 closed");
        c.Type("aiDropdown", "2");
        c.Until(() => Text(c, "seat1/nickname") == "电脑1号" && Text(c, "seat2/nickname") == "电脑2号", "two AI players");
        c.Until(() => On(c, "seat1/aiOption/ai") && On(c, "seat2/aiOption/ai"), "the AI marks");
        // With seat3 closed, four of the five seats stay open, so limit is 4: alice, bob and two
        // AI.
        Assert.Equal(4, G.Rooms[0].limit);

        // The client is told bob owns the room; the server, which would take alice's requests, is not.
        JsonNode room = JsonNode.Parse(Client.Get("/test/state"))["data"]["rooms"][0];
        // Moves the owner in this copy only: bob's VO becomes the room owner and the two player
        // entries swap their owner flags.
        room["owner"] = room["playerList"][1]["userVO"].DeepClone();
        room["playerList"][0]["owner"] = false;
        room["playerList"][1]["owner"] = true;
        Client.Push("alice", "ROOM_OBJ", room.ToJsonString());
        c.Until(() => Text(c, "seat0/nickname") == "[房主]鲍勃" && Text(c, "seat4/nickname") == "爱丽丝", "bob the owner");
        c.Click("seat3/openSeatBtn");
        c.Type("aiDropdown", "0");
        c.Wait(10);
        // Once alice is no longer the owner on the client, neither opening seat3 nor setting AI to
        // 0 reaches the server, so limit and cur stay at 4.
        Assert.Equal(4, G.Rooms[0].limit);
        Assert.Equal(4, G.Rooms[0].cur);
    }

    [Fact]
    public void ReadyCancelAndTheOwnersStart()
    {
        Client c = Client.Boot();
        string bob = Wsid("bob");
        // bob makes the room before alice logs in. Her adventure then seats her in his room as a
        // plain player, with the ready button and no start button.
        Client.Post("/room/selectIdentity", "{\"wsid\":\"" + bob + "\",\"identity\":\"marisa\"}");
        Login(c, "alice");
        c.Click("adventureBtn");
        c.Until(() => UIManager.Instance.IsPanel("gameSelectStatus"), "the identity panel");
        c.Click("confirmBtn");
        c.Until(() => On(c, "btnReady") && Text(c, "seat0/nickname") == "[房主]鲍勃", "bob's room");
        Assert.False(On(c, "btnStartGame"));
        c.Click("btnReady");
        c.Until(() => On(c, "btnReadyCancel") && !On(c, "btnReady"), "the cancel button");
        c.Click("btnReadyCancel");
        c.Until(() => On(c, "btnReady") && !On(c, "btnReadyCancel"), "the ready button");

        Test("\"owner\":\"alice\"");
        // bob's status request brings a room update that carries the new owner, alice, to her
        // client.
        Call("/room/playerStatus", bob, ",\"playerStatus\":1");
        c.Until(() => !On(c, "btnReady"), "alice the owner");
        c.Type("aiDropdown", "2");
        c.Until(() => G.Rooms[0].cur == 4, "two AI players");
        c.Until(() => On(c, "btnStartGame"), "the start button");
        c.Click("btnStartGame");
        // cur 4 against five open seats is refused with this tip. Closing seat3 brings limit down
        // to 4, and start then sets the room status to 2.
        c.Until(() => Text(c, "TipsItem/text") == "房间还有空余座位", "the free seat tip");
        c.Click("seat3/closeSeatBtn");
        c.Until(() => On(c, "btnStartGame") && GlobalData.ROOMOBJ.limit == 4, "a full room");
        c.Click("btnStartGame");
        c.Until(() => G.Rooms[0].status == 2, "the game started");
    }

    [Fact]
    public void PlayerInfoKickAndLeave()
    {
        Client c = Enter();
        Join("bob");
        c.Until(() => Text(c, "seat0/nickname") == "鲍勃", "bob in seat 0");
        // Holding seat0 for 0.6 s opens its menu; the 0.7 s wait covers the hold.
        c.Run("hold seat0 0.6");
        c.Wait(0.7f);
        Assert.True(On(c, "seat0/holdMenu/kickBtn"));
        c.Run("hold seat0/holdMenu/infoBtn 0");
        c.Frames(3);
        Assert.Equal("鲍勃", Text(c, "playerInfoView/playerName"));
        Assert.Equal("积分: 80", Text(c, "playerInfoView/pointText"));
        Assert.Equal("稳扎稳打", Text(c, "playerInfoView/declarText"));
        Assert.StartsWith("魔法使技能", Text(c, "playerInfoView/skillText"));

        c.Run("hold seat0 0.6");
        c.Wait(0.7f);
        c.Click("seat0/holdMenu/kickBtn");
        // Kicking bob leaves only alice, cur 1, and his seat shows the waiting tip again.
        c.Until(() => G.Rooms[0].cur == 1 && On(c, "seat0/waitingTips"), "bob kicked");

        string bob = Join("bob");
        Test("\"owner\":\"bob\"");
        Call("/room/kickPlayer", bob, ",\"kickWsid\":\"" + GlobalData.USERVO.wsid + "\"");
        // Once the server owner is bob, his kick request sends alice back to main with a tip.
        c.Until(() => UIManager.Instance.IsPanel("main") && Text(c, "TipsItem/text") == "您被房主踢出房间", "alice kicked");

        c.Click("adventureBtn");
        c.Until(() => UIManager.Instance.IsPanel("gameSelectStatus"), "the identity panel");
        c.Click("confirmBtn");
        c.Until(() => UIManager.Instance.IsPanel("gamePlay"), "the room again");
        c.Click("btnExitGame");
        // cur 1 after she leaves means only bob remains in the first room.
        c.Until(() => UIManager.Instance.IsPanel("main") && G.Rooms[0].cur == 1, "alice gone");
    }

    [Fact]
    public void InviteAnIdleUserAndAcceptAnInvitation()
    {
        Client c = Enter();
        var socket = new ClientWebSocket();
        socket.ConnectAsync(new Uri(Client.Url.Replace("http", "ws") + "/websocket/" + Wsid("carol")), default).Wait();
        // carol shows up in the online list only because of her open socket; clicking her sends
        // the invitation.
        c.Until(() => On(c, "onlineUserListView/content/UserItem/clickBtn"), "carol in the online list");
        c.Click("onlineUserListView/content/UserItem/clickBtn");
        c.Until(() => Text(c, "TipsItem/text") == "发送邀请成功", "the invitation sent");

        c = Client.Boot();
        Login(c, "bob");
        string alice = Wsid("alice");
        Client.Post("/room/selectIdentity", "{\"wsid\":\"" + alice + "\",\"identity\":\"reimu\"}");
        // alice's new room is made over HTTP, and her invitation goes to the wsid of the client
        // just booted as bob.
        Call("/room/inviteUser", alice, ",\"toWsid\":\"" + GlobalData.USERVO.wsid + "\"");
        c.Until(() => Text(c, "NoticeItem/content") == "爱丽丝邀请你一起游戏，去吗？", "the invitation");
        c.Click("yesBtn");
        c.Until(() => UIManager.Instance.IsPanel("gameSelectStatus"), "the identity panel");
        c.Click("confirmBtn");
        // Accepting goes through the identity panel and seats bob in alice's room, where her seat0
        // shows her as owner.
        c.Until(() => Text(c, "seat0/nickname") == "[房主]爱丽丝", "alice's room");
    }

    [Fact]
    public void RoomChatSendsTypedAndQuickPhrasesAndShowsIncomingOverTheSeat()
    {
        Client c = Enter();
        string bob = Join("bob");
        c.Until(() => Text(c, "seat0/nickname") == "鲍勃", "bob in seat 0");
        Func<int> count = () => c.Find("roomChat/chatContainer").transform.childCount;
        c.Type("roomChat/textInput", "你好");
        c.Click("roomChat/sendBtn");
        c.Until(() => count() == 1 && Text(c, "seat4/popTalk/text") == "你好", "my message");
        Assert.Equal("", c.Get<InputField>("roomChat/textInput").text);
        c.Get<InputField>("roomChat/textInput").text = "  ";
        // An input of only spaces sends nothing; the count below includes only the three real
        // messages.
        c.Click("roomChat/sendBtn");
        c.Type("roomChat/dropdown", "2");
        c.Until(() => Text(c, "seat4/popTalk/text") == "合作愉快", "the quick phrase");
        Client.Post("/chat/sendMessage2Room", "{\"from\":\"" + bob + "\",\"message\":\"嗨\",\"to\":\"" + No + "\"}");
        c.Until(() => Text(c, "seat0/popTalk/text") == "嗨", "bob's message over his seat");
        // The three are the typed message, the quick phrase and bob's message. bob's also shows
        // over seat0, his seat.
        Assert.Equal(3, count());
        Assert.Equal("鲍勃", Text(c, "roomChat/chatContainer/ChatItem/messageFrom"));
    }
}
