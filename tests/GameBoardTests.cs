// The started game's board, drawing, playing and reordering, combos.
namespace GameTests;

using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class GameBoardTests
{
    /// <summary>
    /// Set by Start. xUnit makes a new instance for each test, so no client carries over between
    /// facts.
    /// </summary>
    Client c;
    Transform Hand => c.Find("handView").transform;
    GameObject Card(int i) => Hand.GetChild(i).gameObject;
    string Tip => TipsItem.Instance.text.text;
    /// <summary>
    /// Copied under the lock, because the server thread appends to the action log while the test
    /// reads it.
    /// </summary>
    static List<string> Actions() { lock (G.Lock) return G.Actions.ToList(); }
    /// <summary>
    /// Card codes of the first player in the server's first room, copied under the lock so they can
    /// be compared with ClientHand.
    /// </summary>
    static List<string> ServerHand() { lock (G.Lock) return G.Rooms[0].playerList[0].cardList.Select(x => x.code).ToList(); }
    /// <summary>
    /// Each hand child's card code is read from its image's sprite name, in child order.
    /// </summary>
    List<string> ClientHand() => Enumerable.Range(0, Hand.childCount).Select(i => Card(i).GetComponent<Image>().sprite.name).ToList();

    /// <summary>Logs alice in, starts an adventure room with four AI seats and starts the game.</summary>
    void Start()
    {
        c = Client.Boot();
        c.Login("alice");
        c.Click("adventureBtn");
        c.Until(() => c.Shows("confirmBtn"), "the identity choice");
        c.Click("confirmBtn");
        c.Until(() => UIManager.Instance.IsPanel("gamePlay"), "the room");
        // Choosing 4 in the AI dropdown fills the room to 5 seats (alice plus four AI), which is
        // what cur == 5 waits for.
        c.Type("aiDropdown", "4");
        c.Until(() => c.Shows("btnStartGame") && GlobalData.ROOMOBJ.cur == 5, "the start button");
        c.Click("btnStartGame");
        c.Until(() => Hand.childCount == 4, "the dealt hand");
    }

    void Status(int status)
    {
        // Patches alice's status in the room, then waits until the client's model has it, so the
        // next drag is handled in that phase.
        Client.Post("/test/room", "{\"no\":\"" + GlobalData.ROOMOBJ.no + "\",\"playerList\":[{\"email\":\"alice\",\"status\":" + status + "}]}");
        c.Until(() => GamePlayModel.Instance.PlayerStatus == status, "status " + status);
    }

    void Drag(GameObject card, float x, float y)
    {
        c.Wait(0.5f); // a press within 0.5 s of the last one on the card is a double tap
        // Targets are given from the screen centre: at the default 1920×1080, an offset of (45,
        // -40) becomes the pixel (1005, 500).
        Assert.True(Engine.Drag(card, new Vector2(x + Screen.width / 2, y + Screen.height / 2)));
        c.Frames(1);
    }

    void Push(string type, string data) => Client.Push("alice", type, data);

    static void Room(string players) => Client.Post("/test/room", "{\"no\":\"" + GlobalData.ROOMOBJ.no + "\",\"playerList\":[" + players + "]}");

    [Fact]
    public void StartedGameShowsBoardTurnAndTimer()
    {
        Start();
        Assert.NotNull(c.Find("PlayPanelStartEff"));
        Assert.True(SoundConfig.Instance.bgm.isPlaying);
        Assert.NotNull(c.Find("MyTurnEff"));
        Assert.Equal(ServerHand(), ClientHand());
        Assert.Equal("42", c.Get<Text>("CGC_Group1_Count").text);
        Assert.Equal("4", c.Get<Text>("seat4/countCardBG/countText").text);
        Assert.Equal("3", c.Get<Text>("seat4/life/lifeText").text);
        Assert.Equal("1", c.Get<Image>("digit1").sprite.name);
        // Find throws, rather than returning null, when nothing matches, so this proves the mode
        // text is not shown yet.
        Assert.Throws<Exception>(() => c.Find("modeText"));

        Client.Post("/test/room", "{\"no\":\"" + GlobalData.ROOMOBJ.no + "\",\"degree\":5,\"bottom\":1}");
        c.Until(() => c.Shows("抽底模式"), "the bottom mode text");
        Assert.Equal("5", c.Get<Image>("digit1").sprite.name);
        Assert.Equal(Color.red, c.Get<Image>("digit1").color);

        Push("ROOM_START_TIMER", "{\"wsid\":\"" + GlobalData.USERVO.wsid + "\",\"size\":30}");
        // A 30-second countdown shows 30 at once. After 2.1 simulated seconds, two whole seconds
        // have passed, leaving 28.
        c.Until(() => c.Shows("timerText \"30\""), "the countdown");
        c.Wait(2.1f);
        Assert.Equal("28", c.Get<Text>("seat4/timer/timerText").text);

        // two seats lose their status icons at once; the first one's new icon stays, the other's goes
        Room("{\"email\":\"ai1@ai\",\"status\":201},{\"email\":\"ai2@ai\",\"status\":201}");
        c.Until(() => c.Get<Image>("seat0/playerState").sprite.name == "201" && c.Get<Image>("seat1/playerState").sprite.name == "201", "the icons");
        Room("{\"email\":\"ai1@ai\",\"status\":5},{\"email\":\"ai2@ai\",\"status\":5}");
        // Waits until both the server and the client hold status 5, so the icons have been cleared
        // before one comes back.
        c.Until(() => G.Rooms[0].playerList[1].status == 5 && GlobalData.ROOMOBJ.playerList[1].status == 5, "no icons");
        c.Wait(0.3f);
        Room("{\"email\":\"ai1@ai\",\"status\":201}");
        c.Until(() => GlobalData.ROOMOBJ.playerList[1].status == 201, "the first icon again");
        c.Wait(1.5f);
        Assert.Equal("201", c.Get<Image>("seat0/playerState").sprite.name);
        Assert.Throws<Exception>(() => c.Find("seat1/playerState"));

        // a card pressed right after another keeps its preview up
        Engine.Click(Card(0));
        c.Wait(0.3f);
        // This press comes 0.3 s after the click on card 0. After a second of holding, the preview
        // must be fully opaque.
        Engine.PointerDown(Card(1));
        c.Wait(1);
        Assert.True(c.Shows("hoverImage") && c.Get<Image>("hoverImage").color.a == 1);
        Engine.PointerUp(Card(1));
    }

    [Fact]
    public void DrawFlipsTheCardAndAddsItAfterThreeSeconds()
    {
        Start();
        // The top card of pile 1 is the one the click draws, so its code is what the flipped card
        // must show.
        string top = G.Rooms[0].cardList1[0].code;
        c.Click("CGC_Group1");
        c.Until(() => c.Shows("cardTurnItem <BACK>"), "the drawn card");
        c.Wait(0.7f);
        Assert.True(c.Shows("cardTurnItem <BACK>")); // it flips once it has moved
        c.Until(() => c.Shows("cardTurnItem <" + top + ">"), "the flipped card");
        c.Wait(3.5f);
        c.Until(() => Hand.childCount == 5, "the drawn card in the hand");
        Assert.Equal(top, ClientHand()[4]);
        Assert.Equal(ServerHand(), ClientHand());
        c.Until(() => !c.Shows("cardTurnItem"), "the flipped card gone");

        // a click closes it at once; another click while it fades draws nothing more
        string next = G.Rooms[0].cardList1[0].code;
        c.Click("CGC_Group1");
        c.Until(() => c.Shows("cardTurnItem <" + next + ">"), "the second card flipped");
        Engine.Click(c.Find("cardTurnItem"));
        Thread.Sleep(500);
        c.Frames(1);
        Engine.Click(c.Find("cardTurnItem"));
        c.Until(() => Hand.childCount == 6, "the second card in the hand");
        c.Wait(1);
        Assert.Equal(6, ServerHand().Count);

        // A push from a sender not seated in the room still adds its two cards, taking the hand
        // from 6 to 8.
        Push("ANIM_EDIT_CARD", "{\"type\":\"1\",\"from\":\"left-the-room\",\"cardList\":[{\"code\":\"CG\"},{\"code\":\"FY\"}]}");
        c.Until(() => Hand.childCount == 8, "the cards of a player no longer seated");
    }

    [Fact]
    public void ReorderThenPlayByStatusWithRefusalsAndErrors()
    {
        Start();
        List<string> before = ServerHand();
        // Dropping the last card just right of the first slot moves it to index 1, so the server
        // order becomes 0, 3, 1, 2.
        Drag(Card(3), -466 + 90, -382);
        c.Until(() => ServerHand().SequenceEqual(new[] { before[0], before[3], before[1], before[2] }), "the new order on the server");
        Assert.Equal(ServerHand(), ClientHand());

        int k = ClientHand().FindIndex(x => x != "CP"); // CP is refused in 201 (below)
        string first = ClientHand()[k];
        try
        {
            // The finally puts back 1920×1080, so later drags use the default half-screen offset
            // again.
            Screen.width = 3840; // a pixel is half a canvas unit
            Screen.height = 2160;
            Vector2 at = Card(k).transform.position;
            Drag(Card(k), 90 - at.x, -80 - at.y);
        }
        finally { Screen.width = 1920; Screen.height = 1080; }
        c.Until(() => Hand.childCount == 3 && c.Get<Image>("group2").sprite.name == first, "the card on pile 2");

        Status(241);
        // In status 241, dropping near the top-left seat plays the card to seat 0, whose action
        // carries the wsid of playerList[1] in the server's room.
        Drag(Card(0), -281, 335);
        c.Until(() => Hand.childCount == 2, "the card played to seat 0");
        Assert.Contains(Actions(), a => a.Contains("/card/playCard") && a.Contains(G.Rooms[0].playerList[1].userVO.wsid));
        // Each status sends its own action for the same drop point: 203 removes a card and 211
        // judges, which empties the hand.
        Status(203);
        Drag(Card(0), 45, -40);
        c.Until(() => Actions().Any(a => a.Contains("/card/removeCard")), "removeCard");
        Status(211);
        Drag(Card(0), 45, -40);
        c.Until(() => Actions().Any(a => a.Contains("/card/judge")), "judge");
        c.Until(() => Hand.childCount == 0, "an empty hand");

        // These two cards exist only on the client, so the server has no hand entry for them.
        Push("ANIM_EDIT_CARD", "{\"type\":\"1\",\"from\":\"1\",\"cardList\":[{\"code\":\"CP\",\"color\":\"red\",\"status\":0},{\"code\":\"CG\",\"color\":\"red\",\"status\":0}]}");
        c.Until(() => Hand.childCount == 2, "two cards only the client has");
        Status(0);
        Drag(Card(1), 45, -40);
        Assert.Equal("还没到出牌阶段", Tip);
        Status(201);
        Drag(Card(0), 45, -40);
        // CP is refused on the client in status 201 without a request, while CG is sent and
        // refused by the server. Both stay in the hand.
        Assert.Equal("裁判不能在出牌阶段使用", Tip);
        Drag(Card(1), 45, -40);
        c.Until(() => Tip == "没有这张手牌", "the server's refusal");
        c.Wait(0.5f);
        Assert.Equal(new[] { "CP", "CG" }, ClientHand());
    }

    [Fact]
    public void CombosAndGiving()
    {
        Start();
        Push("ANIM_EDIT_CARD", "{\"type\":\"1\",\"from\":\"1\",\"cardList\":[{\"code\":\"SS\",\"color\":\"blue\"}]}");
        c.Until(() => Hand.childCount == 5, "the fifth card");
        Push("ANIM_EDIT_CARD", "{\"type\":\"4\",\"from\":\"1\",\"cardList\":[{\"code\":\"CD\",\"color\":\"blue\"},{\"code\":\"FY\",\"color\":\"blue\"},{\"code\":\"QT\",\"color\":\"blue\"},{\"code\":\"CL\",\"color\":\"blue\"},{\"code\":\"GJ1_1\",\"color\":\"red\"}]}");
        c.Until(() => ClientHand()[4] == "GJ1_1", "the combo hand");
        // Two quick clicks on card 0 are a double tap (see Drag), after which clicking card 2 adds
        // it to a selection that shows the multi-select buttons.
        Engine.Click(Card(0));
        Engine.Click(Card(0));
        Engine.Click(Card(2));
        Assert.True(c.Shows("cancelMultiBtn") && c.Shows("robBtn"));
        // Replaces the selected card 2 with a red card, so the selection no longer holds two blue
        // cards and the rob is refused.
        Push("ANIM_EDIT_CARD", "{\"type\":\"3\",\"from\":\"1\",\"indexList\":[2],\"cardList\":[{\"code\":\"CG\",\"color\":\"red\"}]}");
        c.Until(() => ClientHand()[2] == "CG", "a red card in the selection");
        c.Click("robBtn");
        Assert.Equal("抢劫需要2张蓝卡", Tip);
        c.Click("cancelMultiBtn");
        Assert.False(c.Shows("robBtn") || c.Shows("cancelMultiBtn"));

        Status(231);
        c.Click("playerQt1Btn");
        Assert.Equal("请单击卡牌进行选择施舍", Tip);
        // Card 3 is chosen, and the second click on the give button sends the index "3" in a qt231
        // action.
        Engine.Click(Card(3));
        c.Click("playerQt1Btn");
        c.Until(() => !c.Shows("playerQt1Btn"), "giving done");
        Assert.Contains(Actions(), a => a.Contains("/card/qt231") && a.Contains("\"3\""));
        // Leaving 231 and entering it again brings the give buttons back for the no-give case,
        // which sends "-1".
        Status(201);
        Status(231);
        c.Click("playerNoQt1Btn");
        c.Until(() => !c.Shows("playerNoQt1Btn"), "giving none done");
        Assert.Contains(Actions(), a => a.Contains("/card/qt231") && a.Contains("\"-1\""));

        Status(201);
        // A double tap on card 0 plus a click on card 1 selects the two blue cards, and robBtn
        // sends their indices as "0,1".
        Engine.Click(Card(0));
        Engine.Click(Card(0));
        Engine.Click(Card(1));
        c.Click("robBtn");
        c.Until(() => Actions().Any(a => a.Contains("\"0,1\"") && a.Contains("robBtn")), "rob");
    }
}
