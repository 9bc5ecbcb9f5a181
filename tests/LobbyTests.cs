// The lobby (main panel, rooms, identity, adventure, chat, user panel, profile, tutorial, map story).
namespace GameTests;

using System.Net.WebSockets;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Each test boots through Enter with a saved account rather than through the login form. Other
/// players are made through HTTP, with a socket only when the test needs them online.
/// </summary>
public class LobbyTests
{
    /// <summary>Boots with the saved account and enters the game through the enter button.</summary>
    static Client Enter(string user)
    {
        Client client = Client.Boot(savedUser: user);
        client.Until(() => client.Shows("enterGame"), "the enter button");
        client.Click("enterGame");
        // All three must be ready before a test clicks on: the story indices, the dicts, and a
        // server-side socket for this user.
        client.Until(() => GlobalData.MYSTORYIDX != null && GlobalData.dictList.Count > 0 && Connected(), "main, stories, dicts, socket");
        return client;
    }

    static bool Connected()
    {
        // Reads the server's connection table under its lock. The result is false until the client
        // has a user VO and that user's wsid has a socket.
        lock (G.Lock) return GlobalData.USERVO != null && G.Conns.ContainsKey(GlobalData.USERVO.wsid);
    }

    /// <summary>Logs another player in on the server (with a socket if asked); returns the wsid.</summary>
    static string Other(string email, bool socket = false)
    {
        // Reads data.wsid from the login reply. A reply without data makes the indexer chain
        // throw.
        string wsid = (string)JObject.Parse(Client.Post("/user/login", "{\"email\":\"" + email + "\",\"password\":\"e14fcd72fc01736928c70c08a0328de5\"}"))["data"]["wsid"];
        // Only a socket makes the player count as online, which the IDLE_USER push and the chat
        // tests depend on. The URL swaps the http prefix for ws.
        if (socket) new ClientWebSocket().ConnectAsync(new Uri(Client.Url.Replace("http", "ws") + "/websocket/" + wsid), default).Wait();
        return wsid;
    }

    /// <summary>
    /// Seats the player as marisa. When roomNo is null the room is chosen by the server, and
    /// callers read its number from data.no.
    /// </summary>
    static JObject Seat(string wsid, string roomNo = null) =>
        JObject.Parse(Client.Post("/room/selectIdentity", new JObject { ["wsid"] = wsid, ["identity"] = "marisa", ["roomNo"] = roomNo }.ToString()));

    static string Text(Client c, string path) => c.Get<Text>(path).text;

    [Fact]
    public void MainPanelShowsTheUserOnlineCountAndNoticeAndANewPlayerSkipsTheStory()
    {
        Client client = Enter("alice");
        // With only alice connected the count is 1. bob's socket below must raise it to 2 through
        // a push, without a reload.
        client.Until(() => Text(client, "MainPanel/notice").StartsWith("欢迎") && Text(client, "userCount") == "1", "notice and count");
        Assert.Equal("主角:爱丽丝", Text(client, "MainPanel/nickName"));
        Assert.Equal("30", Text(client, "MainPanel/leftTime"));
        Assert.Equal("1", client.Get<Image>("avatarImage").sprite.name);
        Assert.True(client.Find("skinTransform/reimu").activeSelf);
        // Transform.Find also reaches inactive children, so it is used to check that the marisa
        // skin is hidden.
        Assert.False(client.Find("skinTransform").transform.Find("marisa").gameObject.activeSelf);
        Other("bob", socket: true);
        client.Until(() => Text(client, "userCount") == "2", "the IDLE_USER push");

        // A user on chapter 0 goes to the story panel instead of main. Skipping stores chapter 1
        // on both the client and the server account.
        client = Enter("newbie");
        client.Until(() => UIManager.Instance.IsPanel("gameStory"), "the story panel");
        client.Click("skipBtn");
        client.Until(() => UIManager.Instance.IsPanel("main"), "main after skip");
        Assert.Equal(1, GlobalData.USERVO.chapter);
        Assert.Equal(1, G.Accounts.First(a => a.vo.email == "newbie").vo.chapter);
    }

    [Fact]
    public void RoomListLabelsRoomsReloadsOnPushAndRefusesMissingOrStartedRooms()
    {
        Client client = Enter("alice");
        // bob has no socket, but seating him is enough to push a room list to alice.
        string no = (string)Seat(Other("bob"))["data"]["no"];
        client.Until(() => client.Shows("roomNo \"等待中\""), "the pushed room list");
        Assert.Equal("鲍勃的房间", Text(client, "roomName"));

        // Status 2 marks the room as started, and clicking a started room is refused with a tip.
        // Status 0 below makes it waiting again.
        Client.Post("/test/room", "{\"no\":\"" + no + "\",\"status\":2}");
        client.Until(() => client.Shows("roomNo \"游戏中\""), "the started label");
        client.Click("roomName");
        client.Until(() => client.Shows("房间已开始游戏"), "the started tip");

        // An invitation to a room number the server doesn't have is accepted on screen, and then
        // the join fails with the missing-room tip.
        Client.Push("alice", "INVITE_INFO", "{\"roomNo\":\"9999\",\"from\":{\"name\":\"鲍勃\"}}");
        client.Until(() => client.Shows("鲍勃邀请你一起游戏，去吗？"), "the invitation");
        client.Click("yesBtn");
        client.Until(() => client.Shows("房间不存在"), "the missing tip");

        Client.Post("/test/room", "{\"no\":\"" + no + "\",\"status\":0}");
        client.Until(() => client.Shows("roomNo \"等待中\""), "the waiting label");
        client.Click("roomName");
        client.Until(() => UIManager.Instance.IsPanel("gameSelectStatus"), "the identity panel");
        // Joining from the list passes the room's number to the identity panel. The adventure path
        // leaves it null.
        Assert.Equal(no, client.Get<GameSelectStatusPanel>("GameSelectStatusPanel").roomNo);
    }

    [Fact]
    public void ChosenIdentityEntersTheRoom()
    {
        Client client = Enter("alice");
        string no = (string)Seat(Other("bob"))["data"]["no"];
        client.Until(() => client.Shows("roomName"), "the room");
        client.Click("roomName");
        client.Until(() => UIManager.Instance.IsPanel("gameSelectStatus"), "the identity panel");
        client.Wait(0.5f);
        // The panel lists five identities. Before any click it shows reimu's name and skill.
        Assert.Equal(5, client.Find("container").transform.childCount);
        Assert.Equal("巫女", Text(client, "selectName"));
        Assert.Equal("结界:回合开始时可以查看牌堆顶的一张牌。", Text(client, "descText"));
        client.Click("idol");
        client.Wait(0.5f);
        Assert.Equal("偶像", Text(client, "selectName"));
        Assert.StartsWith("应援:", Text(client, "descText"));
        client.Click("confirmBtn");
        // After confirming, bob is the owner and alice sits in seat4 with the identity she picked.
        client.Until(() => UIManager.Instance.IsPanel("gamePlay") && client.Shows("[房主]鲍勃"), "the room");
        Assert.Equal(no, GlobalData.ROOMOBJ.no);
        Assert.Equal("爱丽丝", Text(client, "seat4/nickname"));
        Assert.True(client.Find("seat4/identity/idol").activeSelf);
        Assert.False(UIManager.Instance.IsPanel("gameSelectStatus"));
    }

    [Fact]
    public void AdventureSeatsThePlayerOrReturnsToTheirRoom()
    {
        Client client = Enter("alice");
        client.Click("adventureBtn");
        client.Until(() => UIManager.Instance.IsPanel("gameSelectStatus"), "the identity panel");
        Assert.Null(client.Get<GameSelectStatusPanel>("GameSelectStatusPanel").roomNo);
        client.Click("confirmBtn");
        // Adventure with no room number makes a new room owned by the player.
        client.Until(() => UIManager.Instance.IsPanel("gamePlay") && client.Shows("[房主]爱丽丝"), "a new room");

        client = Enter("bob");
        // bob's own wsid is seated over HTTP first. Because he is already in a room, adventure
        // goes straight back to that room without the identity panel.
        string no = (string)Seat(GlobalData.USERVO.wsid)["data"]["no"];
        client.Click("adventureBtn");
        client.Until(() => UIManager.Instance.IsPanel("gamePlay") && client.Shows("[房主]鲍勃"), "bob's room");
        Assert.Equal(no, GlobalData.ROOMOBJ.no);
    }

    [Fact]
    public void LobbyChatSendsToAllOrPrivatelyMarksUnreadAndShowsTheSender()
    {
        Client client = Enter("alice");
        string bob = Other("bob", socket: true);
        Client.Post("/chat/sendMessage", "{\"from\":\"" + bob + "\",\"message\":\"大家好\",\"to\":\"world\"}");
        client.Until(() => client.Shows("messageText \"大家好\""), "the world message");
        // Clicking the sender's name switches the input to the private channel addressed to that
        // sender. The input is cleared once the message is sent.
        client.Click("messageFrom");
        Assert.Equal("私聊", Text(client, "channel"));
        Assert.Equal("对鲍勃说：", Text(client, "textInput/placeholder"));
        client.Type("textInput", "悄悄话");
        client.Click("sendBtn");
        client.Until(() => client.Shows("messageText \"悄悄话\"") && client.Get<InputField>("textInput").text == "", "the private message");

        client.Click("chatToggle");
        // While the chat is closed, a new world message lights the unread dot (child 0 of the
        // toggle). Opening the chat clears it.
        Assert.False(MoveAB.isOpen);
        Client.Post("/chat/sendMessage", "{\"from\":\"" + bob + "\",\"message\":\"在吗\",\"to\":\"world\"}");
        client.Until(() => client.Find("chatToggle").transform.GetChild(0).gameObject.activeSelf, "the unread dot");
        client.Click("chatToggle");
        Assert.False(client.Find("chatToggle").transform.GetChild(0).gameObject.activeSelf);

        // A pointer down on the avatar of the message asks for the sender's details.
        Engine.PointerDown(client.Find("avatarImg"));
        client.Until(() => client.Shows("declar \"稳扎稳打\""), "the sender's info");
        Assert.Equal("鲍勃", Text(client, "userInfoAbsView/nickname"));
    }

    [Fact]
    public void UserPanelPagesStoriesUnlocksChaptersAndSendsLongFeedback()
    {
        Client client = Enter("alice");
        client.Click("userBtn");
        // The panel opens on the newest unlocked story; prev and next step one story each way.
        client.Until(() => Text(client, "storyPanel/title") == "卡牌的来历", "the newest story");
        Assert.Equal("积分：120", Text(client, "GameUserPanel/point"));
        Assert.Equal("1", client.Get<Image>("btnFace/face").sprite.name);
        client.Click("prevBtn");
        client.Until(() => Text(client, "storyPanel/title") == "启程", "the previous story");
        client.Click("nextBtn");
        client.Until(() => Text(client, "storyPanel/title") == "卡牌的来历", "the next story");

        client.Click("chaptersBtn");
        Transform list = client.Find("chapterTrans").transform;
        Assert.Equal(6, list.childCount);
        // Black means unlocked and grey means locked, with the lock mark as child 0. The third
        // chapter starts locked.
        Assert.Equal(new Color(0, 0, 0, 1), list.GetChild(0).GetComponent<Text>().color);
        Assert.Equal(new Color(0.5f, 0.5f, 0.5f, 1), list.GetChild(2).GetComponent<Text>().color);
        Assert.True(list.GetChild(2).GetChild(0).gameObject.activeSelf);
        Assert.True(Engine.Click(list.GetChild(2).gameObject));
        client.Frames(1);
        client.Click("unlockBtn");
        client.Until(() => Text(client, "storyPanel/title") == "第一位伙伴", "the unlocked story");
        client.Until(() => !list.GetChild(2).GetChild(0).gameObject.activeSelf, "the reloaded list");
        // Unlocking adds a third story index and reloads the list without the lock mark.
        Assert.Equal(3, GlobalData.MYSTORYIDX.Count);

        client.Click("storyCloseBtn");
        client.Click("responseBtn");
        client.Type("inputField", "太短了");
        client.Click("submit");
        client.Click("responseBtn");
        client.Type("inputField", "这个游戏很好玩谢谢");
        client.Click("submit");
        client.Until(() => G.Responses.Count > 0, "the feedback");
        Assert.Contains("这个游戏很好玩谢谢", Client.Get("/test/state"));
        // The first text, 3 characters, is not sent; the second, 9 characters, is.
        Assert.DoesNotContain("太短了", Client.Get("/test/state"));
    }

    [Fact]
    public void ProfileEditsReachTheServerAndTheMainPanel()
    {
        Client client = Enter("alice");
        client.Click("userBtn");
        client.Click("btnFace");
        Assert.Equal("alice", Text(client, "userId"));
        client.Type("userName", "爱丽丝二号");
        // Typing into the name field is enough to send the change; there is no separate submit.
        client.Until(() => client.Shows("昵称修改成功"), "the name tip");
        Assert.Equal("主角:爱丽丝二号", Text(client, "GameUserPanel/nickName"));
        client.Type("userInfo", "新的宣言");
        client.Until(() => GlobalData.USERVO.declar == "新的宣言", "the declaration");
        client.Click("avatarBtn");
        client.Click("avatar3");
        // Clicking the background of the avatar view closes it and sends the chosen avatar.
        client.Click("changeAvatarView/bg");
        client.Until(() => client.Shows("头像修改成功"), "the avatar tip");
        client.Click("identityBtn");
        client.Click("content/idol");
        client.Until(() => client.Shows("皮肤修改成功"), "the skin tip");
        Assert.True(client.Find("identityBtn/idol").activeSelf);
        client.Click("changeSkinView/bg");
        client.Click("userInfoView/bg");
        client.Click("backBtn");
        client.Until(() => UIManager.Instance.IsPanel("main"), "the main panel");
        Assert.Equal("主角:爱丽丝二号", Text(client, "MainPanel/nickName"));
        Assert.Equal("3", client.Get<Image>("avatarImage").sprite.name);
        Assert.True(client.Find("skinTransform/idol").activeSelf);
        Assert.False(client.Find("skinTransform").transform.Find("reimu").gameObject.activeSelf);
        string state = Client.Get("/test/state");
        // The server's stored account has every change: name, declaration, avatar 3 and skin idol.
        foreach (string s in new[] { "爱丽丝二号", "新的宣言", "\"avatar\":\"3\"", "\"skin\":\"idol\"" }) Assert.Contains(s, state);
    }

    [Fact]
    public void TutorialPlaysTheChosenClipAndMapStoryOpensAndCloses()
    {
        Client client = Enter("alice");
        client.Click("tutorialBtn");
        Assert.True(UIManager.Instance.IsPanel("tutorial"));
        TutorialPanel tutorial = client.Get<TutorialPanel>("TutorialPanel");
        client.Click("tutorial2");
        UnityEngine.Video.VideoPlayer player = client.Get<UnityEngine.Video.VideoPlayer>("videoPlayer");
        Assert.True(player.isPlaying);
        Assert.Equal("tutorial2", player.clip.name);
        // color1 marks the chosen clip's button and color2 the others.
        Assert.Equal(tutorial.color1, client.Get<Image>("tutorial2").color);
        Assert.Equal(tutorial.color2, client.Get<Image>("tutorial0").color);
        client.Click("exitBtn");
        Assert.True(UIManager.Instance.IsPanel("main"));
        client.Click("selectBtn");
        Assert.True(UIManager.Instance.IsPanel("mapStory"));
        client.Click("closeBtn");
        Assert.True(UIManager.Instance.IsPanel("main"));
    }
}
