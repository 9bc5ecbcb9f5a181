/*
 * Shows a confirm dialog. A static show overload pushes the "confirm" panel through UIManager,
 * sets the cancel button's visibility and stores the title, text and callbacks via init. A click
 * calls closePanel, then runs the matching callback.
 */
using UnityEngine;
using UnityEngine.UI;

public class ConfirmPanel : BasePanel {
    [Header("标题")]
    public Text title;
    [Header("内容")]
    public Text content;
    [Header("确认按钮")]
    public Button yes;
    [Header("取消按钮")]
    public Button no;

    /// <summary>
    /// 回调
    /// </summary>
    public delegate void Callback();
    /// <summary>
    /// Held until a button is clicked; null means the click only closes the panel.
    /// </summary>
    Callback yesCallback;
    Callback noCallback;

    public void init(string title, string content, Callback yes = null, Callback no = null) {
        this.title.text = title;
        this.content.text = content;
        yesCallback = yes;
        noCallback = no;
    }

    public void yesOnClick() {
        // closePanel runs first, so the callback runs after the close has been requested.
        closePanel();
        if (yesCallback != null) {
            yesCallback();
        }
    }

    public void noOnClick() {
        closePanel();
        if (noCallback != null) {
            noCallback();
        }
    }

    /// <summary>
    /// Fixed default title, cancel button visible.
    /// </summary>
    public static void show(string content, Callback success = null, Callback error = null) {
        ConfirmPanel.show("提示", content, true, success, error);
    }

    public static void show(string title, string content, Callback success = null, Callback error = null) {
        ConfirmPanel.show(title, content, true, success, error);
    }

    public static void show(string title, string content, bool showNoBtn, Callback success = null, Callback error = null) {
        ConfirmPanel panel = (ConfirmPanel)UIManager.Instance.PushPanel("confirm");
        // Set on every show. With false the no callback is still stored but its button is
        // inactive.
        panel.no.gameObject.SetActive(showNoBtn);
        panel.init(title, content, success, error);
    }

    /// <summary>
    /// Same default title as the first overload, but the cancel button is hidden.
    /// </summary>
    public static void onlyYes(string content, Callback success = null, Callback error = null) {
        ConfirmPanel.show("提示", content, false, success, error);
    }
}
