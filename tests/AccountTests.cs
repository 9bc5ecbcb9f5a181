// Update, login, register, connection loss.
namespace GameTests;

using System.IO;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

public class AccountTests
{
    static void Online(Client client) => client.Until(() => Client.Get("/test/state").Contains("\"online\":true"), "the socket");

    /// <summary>
    /// Reads the credentials file the client writes under persistentDataPath. Boot deletes that
    /// folder's files, so each test starts without saved values.
    /// </summary>
    static string Saved() => File.ReadAllText(Path.Combine(Application.persistentDataPath, "system.properties"));

    [Fact]
    public void NewerVersionOffersTheUpdateWhichDownloadsAndAsksThePhoneToInstall()
    {
        // The finally below clears the variable even when an assertion fails, so tests that run
        // later do not start with this setting.
        System.Environment.SetEnvironmentVariable("GAME_SERVER_VERSION", "0.1.14");
        try
        {
            Client client = Client.Boot();
            client.Until(() => client.Shows("updateText"), "the update dialog");
            Assert.Equal("新版本是V0.1.14，需要消耗0.00M流量\r\n建议连接WIFI后下载", client.Get<UnityEngine.UI.Text>("updateText").text);
            client.Click("cancelBtn");
            Assert.True(UIManager.Instance.IsPanel("login"));

            client = Client.Boot();
            // Set after Boot on purpose: Boot's ResetStatics puts every static back to its first
            // value, so setting it earlier would be undone.
            GlobalData.ISTEST = true;
            client.Until(() => client.Shows("updateText"), "the update dialog");
            client.Click("updateBtn");
            client.Until(() => TestPanel.Instance.info.text.Contains("安装完毕"), "the phone's answer in TestPanel");
            // Exactly one package file is downloaded, and its size must match the 2048 bytes the
            // server side serves.
            string apk = Assert.Single(Directory.GetFiles(Application.persistentDataPath, "*.apk"));
            Assert.Equal(2048, new FileInfo(apk).Length);
            Assert.Contains("本地目录：" + apk, TestPanel.Instance.info.text);

            // This Boot deletes the apk left by the previous run, which is what lets the last
            // assertion prove that the failed download wrote nothing.
            client = Client.Boot();
            client.Until(() => client.Shows("updateText"), "the update dialog");
            string package = Path.Combine(G.DataDir, G.Version.packageFile);
            File.Move(package, package + ".away"); // the server fails the download
            try
            {
                client.Click("updateBtn");
                client.Until(() => client.Shows("下载失败：HTTP/1.1 500"), "the failed download");
            }
            finally { File.Move(package + ".away", package); }
            // After the 500 response the dialog stays open with its update button, and no partial
            // package remains.
            Assert.True(client.Shows("updateBtn"));
            Assert.Empty(Directory.GetFiles(Application.persistentDataPath, "*.apk"));
        }
        finally { System.Environment.SetEnvironmentVariable("GAME_SERVER_VERSION", null); }
    }

    [Fact]
    public void LoginChecksLocallyShowsTheServersRefusalAndSavesTheCredentials()
    {
        Client client = Client.Boot();
        client.Until(() => UIManager.Instance.IsPanel("login"), "the login panel");
        // A short username, and then a full one with an empty password sent by Return, are both
        // stopped before any request: a simulated second later the panel is still login and
        // nothing of alice is saved.
        client.Type("usernameInput", "al");
        client.Type("passwordInput", "123456");
        client.Click("LoginBtn");
        client.Type("usernameInput", "alice");
        client.Type("passwordInput", "");
        client.Run("key Return");
        client.Wait(1);
        Assert.True(UIManager.Instance.IsPanel("login"));
        Assert.DoesNotContain("alice", Saved());

        client.Type("passwordInput", "wrong");
        client.Click("LoginBtn");
        client.Until(() => client.Shows("用户名或密码错误"), "the server's message");
        // The credentials are written even though the server refuses them.
        Assert.Contains("password=wrong", Saved());
        client.Click("yes");
        Assert.True(UIManager.Instance.IsPanel("login"));

        // Tab moves the selection from the username field to the password field, and the extra
        // frame lets that change take effect.
        client.Run("key Tab");
        client.Frames(1);
        Assert.Equal("passwordInput", EventSystem.current.currentSelectedGameObject.name);
        client.Click("rememberMeBtn");
        client.Type("passwordInput", "123456");
        client.Run("key Return");
        client.Until(() => UIManager.Instance.IsPanel("main"), "the main panel");
        // With the remember-me button clicked, only the username keeps a value: the password line
        // is empty, whether the file uses \n or \r\n.
        Assert.Contains("username=alice", Saved());
        Assert.Matches("password=\r?\n", Saved());
    }

    [Fact]
    public void RegisterChecksTheFormAndTheServerRefusesTheKey()
    {
        Client client = Client.Boot();
        client.Until(() => UIManager.Instance.IsPanel("login"), "the login panel");
        client.Click("registerBtn");
        // The RegisterPanel prefix picks the register panel's own button rather than the login
        // panel's button of the same name. Each refusal below opens a message that "yes" closes.
        client.Click("RegisterPanel/registerBtn");
        Assert.True(client.Shows("请勾选并同意左侧的软件声明"));
        client.Click("yes");
        client.Click("agreeBtn");
        client.Type("RegisterPanel/usernameInput", "zoe");
        client.Click("RegisterPanel/registerBtn");
        Assert.True(client.Shows("表单项有空值，请不要空着"));
        client.Click("yes");
        client.Type("emailInput", "zoe@x.cn");
        client.Type("RegisterPanel/passwordInput", "abc123");
        client.Type("password2Input", "abc124");
        client.Type("cdkeyInput", "AAAA-BBBB");
        client.Click("RegisterPanel/registerBtn");
        Assert.True(client.Shows("两次输入的密码不一致"));
        client.Click("yes");
        client.Type("password2Input", "abc123");
        client.Click("RegisterPanel/registerBtn");
        client.Until(() => client.Shows("注册失败"), "the refusal");
        Assert.True(client.Shows("激活码无效"));
        Assert.DoesNotContain("zoe", Client.Get("/test/state"));
    }

    [Fact]
    public void LosingTheSocketLeadsBackToStartWithTheUserReset()
    {
        Client client = Client.Boot();
        client.Login("alice");
        // A closed socket (OnClosed), then, logged in again by the saved account's enter button, a
        // dropped one (OnError).
        foreach ((string close, string notice) in new[] { ("", "网络断开，请重新连接！"), ("&abort=1", "网络连接失败，请重新连接！") })
        {
            if (close != "")
            {
                client.Until(() => client.Shows("enterGame"), "the enter button");
                client.Click("enterGame");
            }
            Online(client);
            Client.Post("/test/close?email=alice" + close, "");
            client.Until(() => client.Shows(notice), notice);
            client.Click("yes");
            Assert.True(UIManager.Instance.IsPanel("start"));
            Assert.Null(GlobalData.USERVO);
        }

        // The heartbeat goes out once a minute on the open socket alone, not from the closed ones.
        client.Until(() => client.Shows("enterGame"), "the enter button");
        client.Click("enterGame");
        Online(client);
        // The first heartbeat comes within 75 seconds. Counting again 63 seconds after opening
        // still gives 1, so the earlier, closed sockets added none and the open one sent no second
        // beat.
        DateTime opened = DateTime.Now;
        client.Until(() => Heartbeats() > 0, "a heartbeat", 75);
        while (DateTime.Now < opened.AddSeconds(63)) Thread.Sleep(100);
        Assert.Equal(1, Heartbeats());
    }

    /// <summary>
    /// The server thread changes the accounts, so they are read under the same lock.
    /// </summary>
    static int Heartbeats() { lock (G.Lock) return G.Accounts.First(a => a.vo.email == "alice").heartbeats; }
}
