// The rules the jobs rest on, through project code that needs no server of its own.
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;

namespace GameTests;

using Xunit;

/// <summary>
/// Checks the project's basic rules on a freshly booted client: password hashing and blank-text
/// tests, the saved-login store and the properties parser, card checks, and the order of model
/// change events. It also covers the UI panel stack, the version check on the start panel, and when
/// Unity calls Awake, Start, Update and coroutines. Each test begins with Client.Boot. Tests that
/// use the UI first wait with Until for a panel, then act and assert. The event tests collect every
/// handler call in one list and compare the whole sequence at the end, so the order in which the
/// model changes and notifies is part of what is checked.
/// </summary>
public class RulesTests
{
    [Fact]
    public void PasswordHashBlankTextsAndSavedProperties()
    {
        Client.Boot();
        // the server keeps this hash of 123456; bytes below 16 (0a, 0f) keep their leading zero
        Assert.Equal("e10adc3949ba59abbe56e057f20f883e", MD5.encrypt("123456"));
        // isBlank is true for null and for text that is only whitespace; isNotBlank is true for "
        // a" because one non-space character is enough.
        Assert.True(StrUtil.isBlank(null) && StrUtil.isBlank(" \t") && StrUtil.isNotBlank(" a"));

        // a fresh data folder: no saved login, the file is made; remember-me off saves a blank password
        Assert.Null(DataLoader.getProp("username"));
        DataLoader.setProp("username", "alice");
        // A null password is stored as an empty string, so getProp tells "saved blank" ("") apart
        // from "never saved" (null).
        DataLoader.setProp("password", null);
        Assert.Equal("alice", DataLoader.getProp("username"));
        Assert.Equal("", DataLoader.getProp("password"));

        string file = Path.Combine(Application.persistentDataPath, "other.properties");
        // Load returns null, not an empty table, when the file does not exist yet.
        Assert.Null(Properties.Load(file));
        // The text mixes CRLF and LF endings and has a spaced pair, a key with no '=', a value
        // holding a second '=', a blank line and a repeated key.
        File.WriteAllText(file, "a = 1\r\nflag\r\nb=x=y\r\n\r\na=2\n");
        Hashtable table = Properties.Load(file);
        // The later line a=2 replaces the earlier a = 1.
        Assert.Equal("2", table["a"]);
        // A line with no '=' still becomes a key, with an empty value.
        Assert.Equal("", table["flag"]);
        // A line with more than one '=' is dropped entirely rather than split at the first one.
        Assert.False(table.ContainsKey("b"));
        // Saving an empty table returns false and leaves the file alone, so the next Load still
        // finds the two keys a and flag.
        Assert.False(Properties.Save(file, new Hashtable()));
        Assert.Equal(2, Properties.Load(file).Count);
    }

    /// <summary>
    /// Checks the card helpers on three placeholder cards, then the order of list change and event
    /// in the hand and room models.
    /// </summary>
    [Fact]
    public void CardChecksAndModelChangeEvents()
    {
        Client.Boot();
        // getBack(n) makes n placeholder cards coded "BACK"; with n = 0 the list is empty.
        var cards = ModelUtil.getBack(3);
        Assert.All(cards, c => Assert.Equal("BACK", c.code));
        Assert.Empty(ModelUtil.getBack(0));
        foreach (var c in cards) c.color = "blue";
        Assert.True(ModelUtil.isBlueCard(cards, 3));
        // The check fails for n = 2 even though all three cards are blue, so n has to match the
        // cards passed.
        Assert.False(ModelUtil.isBlueCard(cards, 2));
        cards[2].color = "Blue";
        // The colour match is case-sensitive: "Blue" fails it.
        Assert.False(ModelUtil.isBlueCard(cards, 3));
        cards[0].code = "0512"; cards[1].code = "0612"; cards[2].code = "0701";
        Assert.True(ModelUtil.isDiffCard(cards, 3));
        cards[2].code = "0534";
        // With codes 0512, 0612 and 0534, the first and third share the leading 05, and the check
        // turns false.
        Assert.False(ModelUtil.isDiffCard(cards, 3));

        // hand: the list changes first, then the event tells the view
        HandCardModel hand = HandCardModel.Instance;
        List<string> events = new List<string>();
        // Each handler records the list's count or content at the moment it fires, which shows the
        // list has already changed.
        hand.AddCardVO += (from, card) => events.Add("add " + from + " " + card.code + " " + hand.CardList.Count);
        hand.RemoveHandCard += i => events.Add("remove " + i + " " + hand.CardList.Count);
        hand.ModCardVO += (i, card) => events.Add("mod " + i + " " + hand.CardList[i].code);
        hand.addCardVO("draw", cards[0]);
        hand.addCardVO("take", cards[1]);
        // Index 1 now holds 0534, so 0612 is no longer in the hand.
        hand.modCardVO(1, cards[2]);
        Assert.True(hand.hasCard("0534") && !hand.hasCard("0612"));
        hand.removeCardVO(0);
        // Removing index 5 from a one-card hand throws and records no event: the list ends at
        // "remove 0 1".
        Assert.Throws<ArgumentOutOfRangeException>(() => hand.removeCardVO(5));
        Assert.Equal(new[] { "add draw 0512 1", "add take 0612 2", "mod 1 0534", "remove 0 1" }, events);

        // room: every setter fires, unchanged values too; editing a list in place fires nothing
        GamePlayModel room = GamePlayModel.Instance;
        events.Clear();
        room.RoomStatusOnChange += m => events.Add("status " + m.RoomStatus);
        room.CardList1OnChange += m => events.Add("list1 " + m.CardList1.Count);
        room.RoomStatus = 1;
        // Assigning the same value again fires a second time.
        room.RoomStatus = 1;
        // Adding to the list in place fires nothing.
        room.CardList1.Add(cards[0]);
        // No has no handler subscribed here, so nothing is recorded.
        room.No = "1001";
        room.CardList1 = cards;
        Assert.Equal(new[] { "status 1", "status 1", "list1 3" }, events);
    }

    /// <summary>
    /// A push hides the covered panel by deactivating it and setting its CanvasGroup alpha to 0. A
    /// pop shows it again with alpha 1. Panels are cached, so pushing the same name again returns
    /// the same instance.
    /// </summary>
    [Fact]
    public void PanelStackHidesTheCoveredPanelAndShowsItAgain()
    {
        Client client = Client.Boot();
        client.Until(() => UIManager.Instance.IsPanel("login"), "the login panel");
        BasePanel start = UIManager.Instance.GetPanel("start"), login = UIManager.Instance.getTopPanel();
        // Once login is on top, start is already inactive.
        Assert.False(start.gameObject.activeSelf);

        BasePanel register = UIManager.Instance.PushPanel("register");
        Assert.False(login.gameObject.activeSelf);
        Assert.True(register.gameObject.activeSelf && UIManager.Instance.IsPanel("register"));
        Assert.Equal(0f, login.GetComponent<CanvasGroup>().alpha);

        UIManager.Instance.PopPanel();
        Assert.True(login.gameObject.activeSelf && UIManager.Instance.IsPanel("login"));
        Assert.False(register.gameObject.activeSelf);
        Assert.Equal(1f, login.GetComponent<CanvasGroup>().alpha);
        Assert.Same(register, UIManager.Instance.PushPanel("register"));

        UIManager.Instance.PopAllPanel();
        Assert.False(start.gameObject.activeSelf || login.gameObject.activeSelf || register.gameObject.activeSelf);
        // A pop on an emptied stack throws nothing and leaves start not on top.
        UIManager.Instance.PopPanel();
        Assert.False(UIManager.Instance.IsPanel("start"));
    }

    /// <summary>
    /// /test/version sets the version the server reports; the client shows V 0.1.13.
    /// </summary>
    [Fact]
    public void UpdateIsOfferedOnlyForANewerServerVersion()
    {
        Client client = Client.Boot();
        client.Until(() => UIManager.Instance.IsPanel("login"), "the login panel");
        StartPanel start = (StartPanel)UIManager.Instance.GetPanel("start");

        // 0.1.9 must count as older than 0.1.13, so the parts are compared as numbers: 9 < 13,
        // where text order would rank "0.1.9" higher.
        Client.Post("/test/version?v=0.1.9", "");
        UIManager.Instance.PushPanel("start");
        client.Until(() => UIManager.Instance.IsPanel("login"), "the login panel after an older version");
        Assert.False(start.updateConfirm.activeSelf);

        Client.Post("/test/version?v=0.2.0", "");
        UIManager.Instance.PushPanel("start");
        client.Until(() => start.updateConfirm.activeSelf, "the update dialog");
        // The dialog text starts with the new version and a cost of 0.
        Assert.StartsWith("新版本是V0.2.0，需要消耗0", start.updateText.text);
        Assert.True(UIManager.Instance.IsPanel("start"));
    }

    [Fact]
    public void ScriptsGetAwakeStartUpdateAndCoroutinesInUnitysOrder()
    {
        // With a saved user, the start flow ends at the enter button.
        Client client = Client.Boot(savedUser: "alice");
        client.Until(() => client.Shows("enterGame"), "the enter button");
        // Awake runs when the panel is made, before any frame: the saved login fills the inputs
        LoginPanel login = (LoginPanel)UIManager.Instance.PushPanel("login");
        Assert.Equal("alice", login.usernameInput.text);
        Assert.Equal("123456", login.passwordInput.text);
        // its first frame: Start (takes the EventSystem) before Update (Tab selects tabObj with it)
        client.Run("key Tab");
        // One frame runs Start and then Update, so the queued Tab already has the EventSystem to
        // select with.
        client.Frames(1);
        Assert.Same(login.passwordInput.gameObject, EventSystem.current.currentSelectedGameObject);

        // TipsItem hid itself in Awake; shown, its coroutine hides it after three seconds
        Assert.False(TipsItem.Instance.gameObject.activeSelf);
        string url = GlobalData.URL;
        // Nothing listens on port 9 on the loopback address, so the request fails with no
        // response. The URL is restored right after the call, once the request has been built with
        // the unreachable address.
        GlobalData.URL = "http://127.0.0.1:9/gtl";
        new CommonService().getVersion("", v => { });
        GlobalData.URL = url;
        client.Until(() => TipsItem.Instance.gameObject.activeSelf, "the tip");
        Assert.Equal("获取版本信息出错: 服务器无响应", TipsItem.Instance.text.text);
        client.Wait(2.8f);
        Assert.True(TipsItem.Instance.gameObject.activeSelf);
        // Still shown at 2.8 seconds and hidden by 3.1, which brackets the three-second delay.
        client.Wait(0.3f);
        Assert.False(TipsItem.Instance.gameObject.activeSelf);
    }
}
