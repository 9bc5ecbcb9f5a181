/*
 * Sends the login request with email and hashed password. Server errors appear in a confirm dialog
 * whose button pops the top panel. A busy flag drops any call made while a request is pending, and
 * the final callback clears it.
 */
using UnityEngine;

/// <summary>
/// 游戏登录模块
/// </summary>
public class LoginService
{

    bool busy;
    public void login(string email, string password, HttpService.Success callback)
    {
        // A repeat call while busy is dropped silently, and its callback never runs.
        if (busy) return;
        busy = true;

        HttpService.post("/user/login",
                         MapUtil.create().add("email", email).add("password", password),
                         callback,
                         error =>
                         {
                             ConfirmPanel.show("提示", error, () =>
                             {
                                 UIManager.Instance.PopPanel();
                             }, null);
                         }, () => { busy = false; });
    }
}
