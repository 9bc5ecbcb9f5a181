/*
 * The login screen. Awake prefills saved credentials and the version label. Login validates the
 * fields, saves the username and (if remembered) the password, pushes the loading panel, hashes
 * the password and calls LoginService. On success it stores the user, loads the dictionary and
 * story, and opens the WebSocket. Only a successful connection pushes the main panel. Tab jumps
 * focus to tabObj and Return submits.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class LoginPanel : BasePanel
{
    public GameObject LoginBtn;
    public InputField usernameInput;
    public InputField passwordInput;
    LoginService loginService = new LoginService();
    CommonService commonService = new CommonService();

    public Button rememberMeBtn;

    /// <summary>
    /// Starts true, so the password is saved unless the checkbox is toggled off. The checkbox's
    /// first child shows this state.
    /// </summary>
    bool rememberme = true;
    EventSystem eventSystem;

    public GameObject tabObj;


    public Text verText;
    void Awake()
    {
        rememberMeBtn.onClick.AddListener(() =>
        {
            rememberme = !rememberme;
            this.rememberMeBtn.transform.GetChild(0).gameObject.SetActive(rememberme);
        });
        // Only non-blank saved values replace the inputs' current text.
        String username = DataLoader.getProp("username");
        String password = DataLoader.getProp("password");
        if (StrUtil.isNotBlank(username)) usernameInput.text = username;
        if (StrUtil.isNotBlank(password)) passwordInput.text = password;
        verText.text = "V " + GlobalData.VERSIONVO.getVersion();

    }
    public void Login()
    {
        SoundConfig.playMusic(SoundConfig.Instance.Button);

        string username = usernameInput.text;
        string password = passwordInput.text;
        Debug.Log(username);
        // A length of 2 or less is rejected, so a username needs at least 3 characters.
        if (username.Length <= 2)
        {
            Debug.LogError("用户名不能小于2个字符");
            return;
        }

        if (password.Equals(""))
        {
            Debug.LogError("密码不能为空");
            return;
        }


        DataLoader.setProp("username", username);
        // When remember-me is off, null is written, clearing any previously saved password.
        DataLoader.setProp("password", rememberme ? password : null);

        password = MD5.encrypt(password);
        // The loading panel is pushed before the request. The error paths pop the top panel to
        // dismiss it.
        UIManager.Instance.PushPanel("loading");

        loginService.login(username, password, res =>
        {
            // The raw response is deserialized into UserVO by field name and becomes the global
            // current user.
            GlobalData.USERVO = Newtonsoft.Json.JsonConvert.DeserializeObject<UserVO>(res.ToString());

            commonService.loadDict();
            commonService.loadStory(null);
            // The main panel opens only after the socket connects. A failed connection shows the
            // error instead.
            WebSocketService.Instance.Connect(success =>
            {
                Debug.Log("连接成功，开始跳转");
                UIManager.Instance.PushPanel("main");
            }, error =>
            {
                Debug.LogError("连接失败，不跳转");
                ConfirmPanel.show("提示", "连接失败：" + error, () =>
                {
                    UIManager.Instance.PopPanel();
                }, null);
            });
        });


    }










    void Start()
    {
        // The EventSystem is cached once here for the Tab handling in Update.
        this.eventSystem = EventSystem.current;
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Tab))
        {
            this.eventSystem.SetSelectedGameObject(tabObj);
        }
        // Every Return press calls Login. LoginService's busy flag drops calls while a request is
        // still pending.
        if (Input.GetKeyDown(KeyCode.Return)) Login();
    }

    public void selectNextField()
    {
        Debug.Log("nextttt");
    }

    public void gotoRegisterPanel()
    {
        UIManager.Instance.PushPanel("register");
    }
}
