// Prefabs bound, the test panel, scene effects, the Properties console.
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace GameTests;

using Xunit;

/// <summary>
/// Checks scene wiring on a booted client. Every prefab listed in Prefabs must instantiate with its
/// serialized Unity object fields set, except the Type.Field names in Unused. It also checks the
/// test panel's channel and log, the camera, tilt, drag and pinch effects, the story typing, and
/// the host program's properties console. EnterAs is the shared route from a saved login to a
/// chosen panel.
/// </summary>
public class SceneTests
{
    // LAYOUTS.md §1a/§1b: every prefab the code loads; then the fields no code reads (LAYOUTS, StoryComponent.scrollRect)
    // and those the code fills itself.
    static readonly string[] Prefabs =
    {
        "panels/StartPanel", "panels/LoginPanel", "panels/RegisterPanel", "panels/LoadingPanel", "panels/MainPanel",
        "panels/ConfirmPanel", "panels/TutorialPanel", "panels/GameStoryPanel", "panels/GameSelectStatusPanel",
        "panels/GamePlayPanel", "panels/MapStoryPanel", "panels/GameUserPanel",
        "panels/GamePlaySubPanels/GamePlayYzPanel", "panels/GamePlaySubPanels/SelectCardPanel",
        "panels/GamePlaySubPanels/GamePlayYlPanel", "panels/GamePlaySubPanels/GameOverPanel",
        "items/ChatItem", "items/RoomItem", "items/UserItem", "items/IdentityItem", "items/CardItem",
        "items/CardPlayItem", "items/AttackPlayItem", "items/CardIndexItem", "items/YzCardItem", "items/JzCardItem",
        "items/effect/MyTurnEff", "items/effect/PlayPanelStartEff", "items/effect/ScreenEff",
    };
    /// <summary>
    /// Entries are matched as DeclaringType.Field, so a field declared in a base class is listed
    /// under the base class's name.
    /// </summary>
    static readonly string[] Unused =
    {
        "LoginPanel.LoginBtn", "UserInfoView.userInfoPlayer", "HandCardView.cancelSkill", "HandCardView.group2",
        "GamePlayYzPanel.images", "CardItemView.myMask", "UIGyro.mManager", "UIGyro1.mManager",
        "StoryComponent.scrollRect", "PlayerItemView.parent", "CardGroupView.group1CountText", "CardTurnItem.front",
        "CardTurnItem.parent", "HandCardView.ctrl", "HandCardController.view", "CardItemController.parent", "CardItemView.parent",
    };

    /// <summary>
    /// Each prefab is placed under Root/Canvas. Every MonoBehaviour in its hierarchy is checked,
    /// and each class up to MonoBehaviour contributes its own declared fields.
    /// </summary>
    [Fact]
    public void EveryPrefabTheCodeLoadsOpensWithItsScriptsFieldsBound()
    {
        Client.Boot();
        Transform canvas = GameObject.Find("Root/Canvas").transform;
        List<string> unbound = new List<string>();
        foreach (string path in Prefabs)
        {
            GameObject prefab = Resources.Load<GameObject>(path);
            Assert.True(prefab != null, path);
            GameObject go = Object.Instantiate(prefab);
            go.transform.SetParent(canvas, false);
            foreach (MonoBehaviour script in Scripts(go.transform))
                for (Type t = script.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        // An array field is judged by its element type.
                        Type type = f.FieldType.IsArray ? f.FieldType.GetElementType() : f.FieldType;
                        // Only fields Unity serializes count: public or marked SerializeField, and
                        // holding a UnityEngine.Object type.
                        if (!typeof(Object).IsAssignableFrom(type) || !(f.IsPublic || f.IsDefined(typeof(SerializeField)))) continue;
                        object value = f.GetValue(script);
                        // An array counts as bound only when it is non-empty and has no null
                        // element; a single field counts when its Object comparison with null is
                        // false.
                        bool bound = value is Array a ? a.Length > 0 && a.Cast<Object>().All(o => o != null) : value as Object != null;
                        if (!bound && !Unused.Contains(t.Name + "." + f.Name)) unbound.Add(path + ": " + t.Name + "." + f.Name);
                    }
            // Destroy is deferred, so a short step lets the copy go before the next prefab loads.
            Object.Destroy(go);
            Engine.Step(0.05f);
        }
        // The same script on several children of one prefab reports the same line, hence Distinct.
        Assert.True(unbound.Count == 0, string.Join("\n", unbound.Distinct()));
    }

    /// <summary>
    /// Depth first over transforms: a node's own scripts, then each child's, whether active or not.
    /// </summary>
    static IEnumerable<MonoBehaviour> Scripts(Transform t) =>
        t.gameObject.components.OfType<MonoBehaviour>().Concat(Enumerable.Range(0, t.childCount).SelectMany(i => Scripts(t.GetChild(i))));

    /// <summary>
    /// Boots with a saved user, presses enter and waits for the named panel; a new user lands on
    /// gameStory instead of main.
    /// </summary>
    static Client EnterAs(string user, string panel = "main")
    {
        Client client = Client.Boot(savedUser: user);
        client.Until(() => client.Shows("enterGame"), "the enter button");
        client.Click("enterGame");
        client.Until(() => UIManager.Instance.IsPanel(panel), panel);
        return client;
    }

    [Fact]
    public void TestPanelTogglesTestsTheChannelAndCollectsLines()
    {
        Client client = Client.Boot(savedUser: "alice");
        // ISTEST is set after boot but before entering, so the main panel shows the test controls.
        GlobalData.ISTEST = true;
        client.Until(() => client.Shows("enterGame"), "the enter button");
        client.Click("enterGame");
        client.Until(() => UIManager.Instance.IsPanel("main"), "the main panel");
        client.Click("showBtn");
        client.Click("testBtn");
        client.Until(() => client.Shows("测试成功：爱丽丝"), "the ROOMTEST tip");
        client.Run("send FromJava CSharpFunc hello");
        string info = client.Get<InputField>("TestPanel/info").text;
        Assert.Contains("点击进入游戏", info);
        // Earlier lines stay in the log, and the sent message follows the channel line after a
        // CRLF.
        Assert.EndsWith("正在测试通道...\r\nhello", info);
        client.Click("showBtn");
        // A second click on showBtn takes TestPanel off the screen.
        Assert.DoesNotContain("TestPanel", client.Screen);
    }

    [Fact]
    public void SceneEffectsFollowTiltScreenAndTouch()
    {
        // Width is set before boot and restored in finally, so later tests see 1920 again.
        Screen.width = 1440;
        try
        {
            Client client = EnterAs("alice");
            Assert.Equal(75, GameObject.Find("Main Camera").GetComponent<Camera>().fieldOfView, 3);
            // Exactly one of the three maps is active.
            Assert.Single(new[] { "map0", "map1", "map2" }, m => client.Find("mapRandom").transform.Find(m).gameObject.activeSelf);
            Engine.SetGravity(new Vector3(1, 0, -1));
            client.Wait(3);
            Assert.Equal(new Vector3(0, 90, 0), client.Find("bgFar").transform.localPosition, new Near());
            Assert.Equal(new Vector3(40, 0, 0), client.Find("bgNear").transform.localPosition, new Near());
            Scrollbar bar = client.Get<Scrollbar>("chatPanel/scrollbar");
            bar.value = 1;
            client.Type("textInput", "hi");
            // Sending a chat line scrolls the bar back to 0.
            Assert.Equal(0, bar.value);

            client.Click("adventureBtn");
            client.Until(() => UIManager.Instance.IsPanel("gameSelectStatus"), "the identity choice");
            client.Click("confirmBtn");
            client.Until(() => UIManager.Instance.IsPanel("gamePlay"), "the game panel");
            client.Click("ruleBtn");
            client.Click("toggle");
            GameObject image = client.Find("rulePanel/image");
            Assert.Equal("rule2", image.GetComponent<Image>().sprite.name);
            client.Click("image");
            Engine.Drag(image, Engine.ScreenPosition(image) + new Vector2(100, 50));
            Vector2 moved = image.GetComponent<RectTransform>().anchoredPosition; // the part after the drag began
            // For a drag of (100, 50), the image moves by the part after the drag began: at least
            // 80 in x, with y exactly half of x, keeping the drag's 2:1 direction.
            Assert.True(moved.x >= 80 && moved.y == moved.x / 2, moved.ToString());
            Engine.SetTouches(new Touch { position = new Vector2(100, 100), phase = TouchPhase.Moved }, new Touch { position = new Vector2(300, 300), phase = TouchPhase.Moved });
            // Two moving touches are read as a pinch; one frame applies the scale.
            client.Frames(1);
            Assert.Equal(1.02f, image.transform.localScale.x, 3);
            client.Click("close");
            Assert.False(image.activeInHierarchy);

            WebSocketService.Instance.AntiInit(); // the next boot closes this socket: no late "网络断开"
            client = EnterAs("newbie", "gameStory");
            Text story = client.Get<Text>("storyText");
            client.Wait(20);
            Assert.InRange(story.text.Length, 40, 48); // DOTween eases OutQuad: 3/4 of the text at half time
            client.Wait(21);
            // 41 seconds in all, past the end of the typing.
            Assert.EndsWith("找到回去的路……", story.text);
        }
        finally { Screen.width = 1920; }
    }

    /// <summary>
    /// Treats vectors within 0.5 of each other as equal; the constant hash keeps such near-equal
    /// vectors from disagreeing on their hash.
    /// </summary>
    class Near : IEqualityComparer<Vector3>
    {
        public bool Equals(Vector3 a, Vector3 b) => Vector3.Distance(a, b) < 0.5f;
        public int GetHashCode(Vector3 v) => 0;
    }

    /// <summary>
    /// Runs Main twice with --properties in a new temp folder, capturing console output. Each run
    /// adds the next Time key; the folder and console are restored in finally, even on failure.
    /// </summary>
    [Fact]
    public void PropertiesConsoleAppendsATimeAndPrintsTheFile()
    {
        string old = Directory.GetCurrentDirectory(), dir = Directory.CreateTempSubdirectory().FullName;
        TextWriter console = Console.Out;
        StringWriter output = new StringWriter();
        try
        {
            Directory.SetCurrentDirectory(dir);
            Console.SetOut(output);
            HostProgram.Main(new[] { "--properties" });
            HostProgram.Main(new[] { "--properties" });
        }
        finally
        {
            Console.SetOut(console);
            Directory.SetCurrentDirectory(old);
        }
        string[] saved = File.ReadAllLines(Path.Combine(dir, @"D:\cfg.txt"));
        // Keys are sorted before comparing, since a Hashtable's order is not fixed.
        Assert.Equal(new[] { "Time0", "Time1" }, saved.Select(l => l.Split('=')[0]).OrderBy(k => k));
        // Only the leading ten characters of the current time text are compared, so seconds
        // passing between run and check do not matter.
        Assert.Contains("Time1=" + DateTime.Now.ToString()[..10], output.ToString());
    }
}
