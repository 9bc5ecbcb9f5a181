// Status dialogs and buttons, animations and messages, game over, music.
namespace GameTests;

using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// xUnit builds a new instance for each test and calls Dispose after it, so the client field set by
/// Started belongs to one test only.
/// </summary>
public class GameStatusTests : IDisposable
{
    /// <summary>
    /// Stays null in a test that never calls Started, and Dispose then skips the close.
    /// </summary>
    Client client;

    /// <summary>Closes alice's socket and lets this client take the close, so no late close reaches the next test's boot.</summary>
    public void Dispose()
    {
        if (client == null) return;
        Client.Post("/test/close?email=alice", "");
        client.Until(() => client.Shows("网络断开"), "the socket closed");
    }

    /// <summary>
    /// Holds four cards: index 0 CD and 1 FY are blue, index 2 CG and 3 TX are red. Started checks
    /// that TX is the fourth hand card, and the status 226 step below relies on these colours.
    /// </summary>
    const string Hand = "[{\"code\":\"CD\",\"color\":\"blue\"},{\"code\":\"FY\",\"color\":\"blue\"},{\"code\":\"CG\",\"color\":\"red\"},{\"code\":\"TX\",\"color\":\"red\"}]";

    /// <summary>alice starts an adventure with 4 AI players; her hand is set to Hand.</summary>
    Client Started()
    {
        client = Client.Boot();
        client.Login("alice");
        client.Until(() => GlobalData.dictList.Count > 0, "the identity dict"); // the identity panel reads it on enter
        client.Click("adventureBtn");
        client.Until(() => client.Shows("confirmBtn"), "the identity panel");
        client.Click("confirmBtn");
        client.Until(() => client.Shows("aiDropdown"), "the room");
        client.Wait(2); // a seat's life 0 fades the icon out over 2 s, then hides it even if life came meanwhile
        client.Type("aiDropdown", "4");
        // cur 5 counts alice plus the four AI seats. Waiting for it keeps the start click from
        // reaching a room that is not yet full.
        client.Until(() => client.Shows("btnStartGame") && GlobalData.ROOMOBJ.cur == 5, "the start button");
        client.Click("btnStartGame");
        client.Until(() => client.Find("handView").transform.childCount == 4, "the hand");
        // Sets the server's room to alice's turn, with two cards in cardList2 (the group2 dialog
        // later counts them) and her cards equal to Hand. The server then agrees with what the
        // push below makes the client show.
        Room("\"curPlayer\":\"alice\",\"cardList2\":[{\"code\":\"CG\"},{\"code\":\"YL\"}],\"playerList\":[{\"email\":\"alice\",\"cardList\":" + Hand + "}]");
        Client.Push("alice", "ANIM_EDIT_CARD", "{\"type\":\"4\",\"from\":\"1\",\"indexList\":[],\"cardList\":" + Hand + "}");
        // The room push and the hand push arrive on their own, so the wait checks both the
        // cardList2 count and that the fourth hand image has switched to the TX sprite.
        client.Until(() => GlobalData.ROOMOBJ.cardList2.Count == 2 && client.Find("handView").transform.GetChild(3).GetComponent<Image>().sprite.name == "TX", "the new hand");
        return client;
    }

    /// <summary>
    /// The fields must be JSON members without braces, such as "status":2; they are posted after
    /// the room's own number.
    /// </summary>
    static void Room(string fields) => Client.Post("/test/room", "{\"no\":\"" + GlobalData.ROOMOBJ.no + "\"," + fields + "}");

    /// <summary>Sets alice's status (and extraData) and waits for the client to take it and open its dialog.</summary>
    static void Status(Client client, int status, string extra = null)
    {
        // When extra is null, extraData is left out. For example, Status(c, 226) posts only
        // alice's email and status 226.
        Room("\"playerList\":[{\"email\":\"alice\",\"status\":" + status + (extra == null ? "" : ",\"extraData\":" + extra) + "}]");
        client.Until(() => GamePlayModel.Instance.PlayerStatus == status, "status " + status);
        // The model takes the status before the dialog is on screen, and the next step clicks
        // inside the dialog.
        client.Wait(0.3f);
    }

    static void Pick(Client client, int i)
    {
        // Asserts that Engine.Click reports a hit on the i-th item of the card selection dialog.
        // The frame after it lets the selection update before the next pick or confirm.
        Assert.True(Engine.Click(client.Find("SelectCardPanel/contentContainer").transform.GetChild(i).gameObject));
        client.Frames(1);
    }

    /// <summary>
    /// Keeps only the text between the "actions" key and the "responses" key of the state JSON. A
    /// request that shows up only under responses then never counts.
    /// </summary>
    static string Actions() => Client.Get("/test/state").Split("\"actions\"")[1].Split("\"responses\"")[0];

    static void Sent(Client client, string request)
    {
        // The recorded requests sit inside JSON strings, so their quotes appear escaped. For
        // example, "newIndex":2} is searched for as \"newIndex\":2}.
        client.Until(() => Actions().Contains(request.Replace("\"", "\\\"")), request);
    }

    [Fact]
    public void EachStatusOpensItsDialogOrButtonAndSendsTheChosenCards()
    {
        Started();
        // playerList[1] is the first AI, which sits in seat0. The status 222 step expects its
        // wsid.
        string ai1 = GlobalData.ROOMOBJ.playerList[1].userVO.wsid;

        client.Click("group2");
        Assert.Equal("当前废牌区共有2张卡牌", client.Get<Text>("SelectCardPanel/title").text);
        client.Click("SelectCardPanel/confirmBtn");

        Status(client, 220, "{\"type\":\"player\",\"name\":\"电脑1号\",\"cardList\":[{\"code\":\"QY\"},{\"code\":\"CP\"}]}");
        Assert.Equal("玩家[电脑1号]的卡牌", client.Get<Text>("GamePlayYzPanel/title").text);
        client.Click("GamePlayYzPanel/confirmBtn");
        // A confirm with no card chosen must not send yzCard.
        Assert.DoesNotContain("yzCard", Actions());
        client.Click("YzCardItem");
        client.Click("GamePlayYzPanel/confirmBtn");
        // The request carries the type from extraData and the code of the chosen item, CP.
        Sent(client, "/card/yzCard {\"wsid\":\"" + GlobalData.USERVO.wsid + "\",\"roomNo\":\"" + GlobalData.ROOMOBJ.no + "\",\"type\":\"player\",\"code\":\"CP\"}");

        Status(client, 226);
        Pick(client, 2);
        client.Click("SelectCardPanel/confirmBtn");
        // A confirm with index 2 (CG, red) chosen shows this tip and sends nothing. A second
        // Pick(2) clears that choice, and Pick(1) takes FY, so indexList is "1".
        Assert.Equal("请选择蓝色卡牌", client.Get<Text>("TipsItem/text").text);
        Pick(client, 2);
        Pick(client, 1);
        client.Click("SelectCardPanel/confirmBtn");
        Sent(client, "/card/yj226 {\"wsid\":\"" + GlobalData.USERVO.wsid + "\",\"roomNo\":\"" + GlobalData.ROOMOBJ.no + "\",\"indexList\":\"1\"}");

        Status(client, 251, "{\"cardList\":[{\"code\":\"QY\"},{\"code\":\"CP\",\"status\":1},{\"code\":\"CG\"}]}");
        // CP has status 1 and is not listed, which leaves 2 of the 3 cards.
        Assert.Equal(2, client.Find("SelectCardPanel/contentContainer").transform.childCount);
        Pick(client, 0);
        Pick(client, 1);
        client.Click("SelectCardPanel/confirmBtn");
        // Shown items 0 and 1 are QY and CG. The request maps them back to their places in
        // extraData's cardList, 0 and 2, skipping the hidden CP at 1.
        Sent(client, "\"indexList\":\"0,2\"}");

        Status(client, 262, "{\"index\":1,\"size\":4,\"code\":\"TX\"}");
        // extraData gives TX at index 1 of a hand of size 4. Choosing slot 2 and confirming sends
        // newIndex 2.
        Engine.Click(client.Find("GamePlayYlPanel/container").transform.GetChild(2).gameObject);
        client.Click("yesBtn");
        Sent(client, "\"newIndex\":2}");

        Status(client, 222);
        client.Click("seat0/btn222");
        Sent(client, "\"selectPlayer\":\"" + ai1 + "\"}");
        Status(client, 281);
        client.Click("CGC_Group1");
        Sent(client, "\"draw\":\"yes\"}");
        Status(client, 299);
        Engine.Click(client.Find("seat4/life")); // a second tap before the answer sends nothing
        client.Click("seat4/life");
        Sent(client, "/card/lifeMinus");
        client.Wait(0.3f);
        // Splitting on the path gives 2 pieces only when it occurs once. This shows the first,
        // early tap sent nothing.
        Assert.Equal(2, Actions().Split("/card/lifeMinus").Length);

        Status(client, 235);
        // Status 235 opens the mask over the play panel; status 298 below closes it again.
        Assert.True(client.Find("GamePlayPanel/mask").activeSelf);
        Status(client, 298);
        client.Click("putTxPanelView/btn2");
        Sent(client, "\"group1Index\":1}");
        // Putting TX back takes it out of the hand, leaving 3 cards, and shows the tip that
        // matches group1Index 1.
        client.Until(() => client.Find("handView").transform.childCount == 3 && client.Shows("通行被随机放回至第1张与第2张之间"), "TX put back");
        // client.Find throws when nothing matches the path, so this checks that the mask has
        // closed.
        Assert.Throws<Exception>(() => client.Find("GamePlayPanel/mask"));

        Status(client, 221);
        Pick(client, 0);
        client.Click("SelectCardPanel/confirmBtn");
        client.Until(() => client.Find("handView").transform.childCount == 2, "the given card gone");
        // The given card leaves both the hand view and the hand model.
        Assert.Equal(2, HandCardModel.Instance.CardList.Count);
    }

    [Fact]
    public void AnimationsFlyBetweenPositionsAndMessagesShowTipsPlaySoundAndReplaceTheUser()
    {
        Started();
        string me = GlobalData.USERVO.wsid, ai1 = GlobalData.ROOMOBJ.playerList[1].userVO.wsid;

        // From "1" with fromStatus 203, the card starts face down, which is the qpMask checked
        // below. It flies to ai1's seat position.
        Client.Push("alice", "ANIM_MOVE_CARD", "{\"from\":\"1\",\"to\":\"" + ai1 + "\",\"fromStatus\":203,\"cardList\":[{\"code\":\"FY\"}]}");
        client.Until(() => client.Shows("CardPlayItem <FY>"), "the flying card");
        RectTransform card = client.Get<RectTransform>("CardPlayItem");
        Assert.True(client.Find("CardPlayItem/qpMask").activeSelf);
        client.Wait(0.95f);
        // After 0.95 s the card must be within 20 units of ai1's position from PositionGlobalData.
        Assert.True(Vector2.Distance(PositionGlobalData.getPos(ai1), card.anchoredPosition) < 20);
        Client.Push("alice", "ANIM_PLAYER_ATTACK", "{\"code\":\"CG\",\"from\":\"" + me + "\",\"to\":\"" + ai1 + "\"}");
        client.Until(() => GameObject.Find("AttackPlayItem(Clone)") != null, "the attack");
        client.Wait(1.2f);
        // By 1.2 s the attack item has arrived exactly at the target's position.
        Assert.Equal(PositionGlobalData.getPos(ai1), GameObject.Find("AttackPlayItem(Clone)").GetComponent<RectTransform>().anchoredPosition);

        // Status 300 on an AI player is enough to start the screen effect on alice's client.
        Room("\"playerList\":[{\"email\":\"ai1@ai\",\"status\":300}]");
        client.Until(() => GameObject.Find("ScreenEff(Clone)") != null, "the TX screen effect");

        Client.Push("alice", "SOUND_TALK_CONFIG", "\"skill_marisa\"");
        Transform sounds = SoundTalkConfig.Instance.transform;
        // Each clip plays on a child AudioSource of SoundTalkConfig. The check passes if any child
        // is playing skill_marisa.
        client.Until(() => Enumerable.Range(0, sounds.childCount).Select(i => sounds.GetChild(i).GetComponent<AudioSource>()).Any(a => a.isPlaying && a.clip == SoundTalkConfig.Instance.skill_marisa), "the skill clip");

        Client.Push("alice", "TXPOSITION", "3");
        // The pushed number goes into the tip as its upper bound, so 3 gives the range from 1 to
        // 3.
        client.Until(() => client.Shows("通行被随机放回至第1张与第3张之间"), "the TX tip");
        Client.Push("alice", "ROOMTEST", "\"测试消息\"");
        client.Until(() => client.Shows("测试消息"), "the test tip");

        Client.Push("alice", "USERVO", "{\"wsid\":\"" + me + "\",\"email\":\"alice\",\"name\":\"新爱丽丝\",\"point\":999}");
        // A USERVO push replaces the global user, name and points included.
        client.Until(() => GlobalData.USERVO.name == "新爱丽丝" && GlobalData.USERVO.point == 999, "the new user");
    }

    [Fact]
    public void GameOverShowsTheAnimationThenTheRankingAndBackClosesItTheTimersAndTheMusic()
    {
        Started();
        string ai1 = GlobalData.ROOMOBJ.playerList[1].userVO.wsid;
        Client.Push("alice", "ROOM_START_TIMER", "{\"wsid\":\"" + ai1 + "\",\"size\":20}");
        // The seat timer counts down from size 20, so 19 is the first whole second checked.
        client.Until(() => client.Shows("timerText \"19\""), "the seat timer");

        Client.Push("alice", "GAME_OVER", "[{\"email\":\"ai1@ai\",\"name\":\"电脑1号\",\"identity\":\"marisa\",\"add\":10,\"point\":110},{\"email\":\"alice\",\"name\":\"爱丽丝\",\"identity\":\"reimu\",\"add\":-5,\"point\":115}]");
        client.Until(() => GameOverPanel.Instance.gameObject.activeInHierarchy, "the game over panel");
        Assert.True(client.Find("losAnim").activeSelf);
        Assert.False(SoundConfig.Instance.bgm.isPlaying);
        // Game over stops the music and hides its button.
        Assert.False(client.Shows("bgmBtn"));
        client.Wait(3.1f);
        Assert.Contains("loseTitle \"失败\"", client.Screen);
        Transform rows = client.Find("sortPanel").transform;
        // The sort panel has three children. Children 1 and 2 are the two results in the order
        // pushed, so child 2 is alice.
        Assert.Equal(3, rows.childCount);
        string[] cells = { "爱丽丝", "巫女", "-5", "115" };
        // The cells are name, identity shown by its display name rather than "reimu", points
        // added, and total.
        for (int i = 0; i < 4; i++) Assert.Equal(cells[i], rows.GetChild(2).GetChild(i).GetComponent<Text>().text);
        // A positive add gets a leading plus sign, while -5 is shown as it came.
        Assert.Equal("+10", rows.GetChild(1).GetChild(2).GetComponent<Text>().text);
        // Only alice's own row gets a tint, alpha 0.1; the other rows stay fully transparent.
        Assert.Equal(0.1f, rows.GetChild(2).GetComponent<Image>().color.a);
        Assert.Equal(0f, rows.GetChild(1).GetComponent<Image>().color.a);

        client.Click("backToRoom");
        Assert.False(GameOverPanel.Instance.gameObject.activeSelf);
        client.Wait(1.1f);
        // Leaving the game-over panel also stops the seat timer started above. Its text is gone
        // after 1.1 s.
        Assert.False(client.Shows("timerText"));
    }

    [Fact]
    public void TheBgmButtonPausesAndPlaysTheMusicAndChangesColour()
    {
        Started();
        Image button = client.Get<Image>("bgmBtn");
        // Gives the music a second to start after the room opens.
        client.Wait(1);
        Assert.True(SoundConfig.Instance.bgm.isPlaying);
        // color2 marks the playing state and color1 the paused one. Each click flips both the
        // music and the colour.
        Assert.Equal(BgmButtonItem.Instance.color2, button.color);
        client.Click("bgmBtn");
        Assert.False(SoundConfig.Instance.bgm.isPlaying);
        Assert.Equal(BgmButtonItem.Instance.color1, button.color);
        client.Click("bgmBtn");
        Assert.True(SoundConfig.Instance.bgm.isPlaying);
        Assert.Equal(BgmButtonItem.Instance.color2, button.color);
    }
}
