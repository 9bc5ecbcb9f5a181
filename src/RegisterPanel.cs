/*
 * The registration form. register requires the agreement check, five non-blank fields and matching
 * passwords. It then posts the hashed password with the other fields, and on success pops back to
 * the previous panel. isBusy blocks duplicate submits until the request's final callback runs.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class RegisterPanel : BasePanel
{
    public InputField usernameInput;
    public InputField emailInput;
    public InputField passwordInput;
    public InputField password2Input;
    public InputField cdkeyInput;
    public GameObject checkObj;
    bool isBusy = false;


    void Awake()
    {
        checkObj.SetActive(false);
    }

    public void toggleCheck()
    {
        // The checkbox's visible state is the only record of agreement. register reads it back
        // from activeInHierarchy.
        checkObj.SetActive(!checkObj.activeInHierarchy);
    }
    public void register()
    {
        // The agreement check comes before the busy check, so the hint still shows while a request
        // is pending.
        if (!checkObj.activeInHierarchy)
        {

            ConfirmPanel.show("请勾选并同意左侧的软件声明", null, null);
            return;
        }

        if (isBusy) return;

        // Fields are trimmed only for this blank check. The values sent to the server are
        // untrimmed.
        if (usernameInput.text.Trim() == "" ||
            emailInput.text.Trim() == "" ||
             passwordInput.text.Trim() == "" ||
             password2Input.text.Trim() == "" ||
              cdkeyInput.text.Trim() == "")
        {
            ConfirmPanel.show("提示", "表单项有空值，请不要空着", null, null);
            return;
        }

        // The untrimmed texts are compared, so "abc " and "abc" count as different passwords.
        if (!passwordInput.text.Equals(password2Input.text))
        {
            ConfirmPanel.show("提示", "两次输入的密码不一致", null, null);
            return;
        }

        String encypass = MD5.encrypt(passwordInput.text);

        // Set only after every check passes, so a rejected form never locks the button.
        isBusy = true;

        HttpService.post("/user/register",
                          MapUtil.create()
                          .add("email", emailInput.text)
                          .add("name", usernameInput.text)
                          .add("password", encypass)
                          .add("cdkey", cdkeyInput.text),
                          res =>
                          {
                              ConfirmPanel.show("提示", "恭喜注册成功，点击确定去登录吧", 
                              ()=>{
                                  // Confirming the success dialog pops this panel, returning to
                                  // whatever was pushed before it.
                                  UIManager.Instance.PopPanel();

                              }, null);
                          },
                          error =>
                          {
                              ConfirmPanel.show("注册失败", error, null, null);
                          },
                          () =>
                          {
                              // Runs after both success and error, re-enabling submission either
                              // way.
                              isBusy = false;
                          }
        );

    }
}
