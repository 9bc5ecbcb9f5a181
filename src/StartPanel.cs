/*
 * Start screen that checks for a newer package, then either offers one-tap entry with stored
 * credentials or sends the player to the login panel. OnEnter runs updateCheck, which asks
 * CommonService for the latest version. If the installed one is older, the update dialog appears:
 * update downloads and installs the package through installPkg and installApp, and cancel goes on
 * to startGame. Entering the game logs in, loads dictionaries and story, and connects the
 * websocket before the main panel is pushed.
 */
using System;
using System.Collections;
using DG.Tweening;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class StartPanel : BasePanel
{
    public Text verText;
    public Text loadText;
    public Button enterGame;
    public Button otherBtn;

    public GameObject updateConfirm;
    public Text updateText;
    public Button updateBtn;
    public Button cancelBtn;

    private LoginService loginService = new LoginService();
    private CommonService commonService = new CommonService();

    /// <summary>
    /// Newer version waiting to be installed, kept for the update button; null until updateCheck
    /// finds one.
    /// </summary>
    private VersionVO currVer;

    void Awake()
    {
        enterGame.onClick.AddListener(() =>
        {
            TestPanel.Instance.append("点击进入游戏");
            SoundConfig.playMusic(SoundConfig.Instance.PlayCard);
            var username = DataLoader.getProp("username");
            var password = DataLoader.getProp("password");
            // The stored password is MD5-hashed before it goes to the login service.
            password = MD5.encrypt(password);
            // The loading panel stays on top until the websocket either connects and main is
            // pushed, or fails and the loading panel is popped.
            UIManager.Instance.PushPanel("loading");
            loginService.login(username, password, (res) =>
            {
                GlobalData.USERVO = JsonConvert.DeserializeObject<UserVO>(res.ToString());
                commonService.loadDict();
                commonService.loadStory(null);
                // The websocket is opened only after the player data is stored, and only a
                // successful connection moves on to main.
                WebSocketService.Instance.Connect(success =>
                {
                    TestPanel.Instance.append("连接成功，开始跳转");
                    UIManager.Instance.PushPanel("main");
                }, error =>
                {
                    UIManager.Instance.PopPanel();
                    TipsItem.Instance.show("连接失败");
                    TestPanel.Instance.append("连接失败");
                });
            });
        });
        otherBtn.onClick.AddListener(() =>
        {
            UIManager.Instance.PushPanel("login");
        });
        updateBtn.onClick.AddListener(() =>
        {
            updateConfirm.SetActive(false);
            // Without a stored newer version, the click only closes the dialog.
            if (currVer != null)
            {
                StartCoroutine(installPkg(currVer));
            }
        });
        cancelBtn.onClick.AddListener(() =>
        {
            updateConfirm.SetActive(false);
            // Declining the update continues with the installed version.
            startGame();
        });
    }

    public override void OnEnter()
    {
        base.OnEnter();
        updateCheck();
    }

    private void updateCheck()
    {
        if ("android".Equals(GlobalData.SYSTEM))
        {
            // On Android, calls the current activity's test method and logs its reply.
            AndroidJavaObject jo = new AndroidJavaClass("com.unity3d.player.UnityPlayer").GetStatic<AndroidJavaObject>("currentActivity");
            var result = jo.Call<string>("test");
            TestPanel.Instance.append("来自Android的返回：" + result);
        }

        updateConfirm.SetActive(false);

        verText.text = "V " + GlobalData.VERSIONVO.getVersion();
        TestPanel.Instance.append("当前系统：" + GlobalData.SYSTEM);

        // The enter button stays hidden until startGame finds stored credentials.
        enterGame.gameObject.SetActive(false);

        commonService.getVersion("", currVer =>
        {
            TestPanel.Instance.append("获取最新版本：" + currVer.getVersion());
            // isUpdate is true when the installed version is at least the latest, so no download
            // is offered.
            if (isUpdate(currVer))
            {
                TestPanel.Instance.append("当前已经是最新版本");
                startGame();
            }
            else
            {
                this.currVer = currVer;
                // packageLength is divided by 1024*1024 to express the size in megabytes.
                updateText.text = "新版本是V" + currVer.getVersion() + "，需要消耗" + StrUtil.divide(currVer.packageLength, 1024 * 1024) +
                                  "M流量\r\n建议连接WIFI后下载";
                updateConfirm.SetActive(true);
            }
        });
    }

    private void startGame()
    {
        var username = DataLoader.getProp("username");
        var password = DataLoader.getProp("password");
        Debug.Log("username=" + username);
        loadText.text = "读取配置";
        // Both the stored username and password must be non-blank; otherwise the login panel is
        // pushed.
        if (StrUtil.isNotBlank(username) && StrUtil.isNotBlank(password))
        {
            loadText.text = "";
            enterGame.gameObject.SetActive(true);
        }
        else
        {
            UIManager.Instance.PushPanel("login");
        }
    }

    private bool isUpdate(VersionVO currVer)
    {
        // Compares the integer forms of both versions; equal values return true, so the game
        // starts without an update.
        return GlobalData.VERSIONVO.getVersionInt() >= currVer.getVersionInt();
    }

    public IEnumerator installPkg(VersionVO curr)
    {
        UnityWebRequest www = UnityWebRequest.Get(curr.packagePath);
        www.downloadHandler = new DownloadHandlerBuffer();
        www.SendWebRequest();
        while (!www.isDone)
        {
            // Progress is updated once per frame, in megabytes, while the request runs.
            loadText.text = "已经下载：" + StrUtil.divide((int)www.downloadedBytes, 1048576) + "M";
            yield return null;
        }
        // A failed download is not written or installed; the update dialog comes back.
        if (!string.IsNullOrEmpty(www.error))
        {
            loadText.text = "下载失败：" + www.error;
            www.Dispose();
            updateConfirm.SetActive(true);
            yield break;
        }

        // Copies the in-memory download to disk in 3150-byte chunks until Read returns 0.
        byte[] buffer = new byte[3150];
        // The tick count gives each download a new file name in the app's persistent folder.
        string dataPath = Application.persistentDataPath + "/" + DateTime.Now.Ticks + ".apk";
        using (System.IO.Stream inStream = new System.IO.MemoryStream(www.downloadHandler.data))
        {
            using (System.IO.Stream s = System.IO.File.Create(dataPath))
            {
                while (true)
                {
                    int count = inStream.Read(buffer, 0, buffer.Length);
                    if (count > 0)
                        s.Write(buffer, 0, count);
                    else if (count <= 0)
                        break;
                }
            }
        }

        loadText.text = "开始安装";
        TestPanel.Instance.append("www.downloadHandler:");
        TestPanel.Instance.append(www.downloadHandler.text);
        // The request is disposed only after its text has been logged, since the handler's data
        // belong to it.
        www.Dispose();
        TestPanel.Instance.append("sqlite:");
        TestPanel.Instance.append("数据库？" + Application.persistentDataPath);
        TestPanel.Instance.append("本地目录：" + dataPath);
        TestPanel.Instance.append("开始安装下载成功的新包");
        installApp(dataPath);
    }

    /// <summary>
    /// Android系统下安装APK
    /// </summary>
    /// <param name="apkPath"></param>
    public void installApp(string apkPath)
    {
        try
        {
            AndroidJavaObject jo = new AndroidJavaClass("com.unity3d.player.UnityPlayer").GetStatic<AndroidJavaObject>("currentActivity");
            // The Java InstallApk method returns an error string: blank means success, and
            // anything else is rethrown so the catch shows it.
            var error = jo.Call<string>("InstallApk", apkPath);
            if (StrUtil.isBlank(error))
            {
                TestPanel.Instance.append("安装完毕");
            }
            else
            {
                throw new Exception(error);
            }
        }
        catch (Exception e)
        {
            // Also catches failures from the Java bridge itself, such as when no Android activity
            // exists.
            loadText.text = "安装失败：" + e.Message;
            TestPanel.Instance.append("安装失败：" + e.Message + "\r\n stack: " + e.StackTrace + "\r\n source: " + e.Source);
        }
    }
}
