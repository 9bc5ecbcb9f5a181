/*
 * Shows chat messages pushed over the websocket as scrolling items, and posts typed messages to
 * the server either to everyone or privately. Awake subscribes to DoWsMsgService.dealWithChatMsg
 * and OnDestroy removes that handler. Clicking an item makes its sender the private target.
 * Holding its avatar fetches that user into userInfoAbsView, and releasing the avatar closes the
 * view.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class ChatSubPanel : MonoBehaviour
{
    public Transform chatContainer;
    public InputField textInput;
    public Button sendBtn;
    public Scrollbar scrollbar;
    public GameObject talkTips;
    public UserInfoAbsView userInfoAbsView;

    private Text type;
    private Text placeHolder;
    private string wsid;
    private MainService mainService = new MainService();

    private void Awake()
    {
        DoWsMsgService.dealWithChatMsg += dealWithChatMsg;
        // Relies on the input field's child order: child 0 is the placeholder label and child 2 is
        // the label holding the chat type.
        placeHolder = textInput.transform.GetChild(0).GetComponent<Text>();
        type = textInput.transform.GetChild(2).GetComponent<Text>();
        sendBtn.onClick.AddListener(() => { sendMessage(); });
        talkTips.SetActive(false);
        // Static copy, so other code can reach the unread hint without a reference to this panel.
        TalkTips = talkTips;
    }

    private void OnDestroy()
    {
        DoWsMsgService.dealWithChatMsg -= dealWithChatMsg;
    }

    public void sendMessage()
    {
        if (StrUtil.isBlank(textInput.text))
        {
            return;
        }
        else
        {
            // The target is "world" only when the type label reads the all-chat literal; otherwise
            // it is the wsid stored by the last item click.
            string to = type.text == "全体" ? "world" : wsid;
            HttpService.post("/chat/sendMessage",
                MapUtil.create().add("from", GlobalData.USERVO.wsid)
                    .add("message", textInput.text).add("to", to), (res) =>
                {
                    // The input is cleared only after the server accepts the message, so a failed
                    // send keeps the text for a retry.
                    textInput.text = "";
                }, (error) =>
                {
                    ConfirmPanel.show("提示", "发送消息失败：" + error, null, null);
                }, null);
        }
    }
    
    private void dealWithChatMsg(ChatMsg chatMsg)
    {
        Debug.Log("来自后台的消息：" + chatMsg.fromWsid);
        Debug.Log("来自后台的消息：" + chatMsg.fromName);
        // Messages scoped to a room are not shown here.
        if (chatMsg.scope.Equals("room"))
        {
            return;
        }
        var chatItem = ChatItem.create(chatMsg, ChatItemOnClick, null, null);
        chatItem.transform.SetParent(chatContainer);
        
        // Avatar holds go through MainService.getUser, whose busy flag drops a second hold while
        // the first lookup is still pending.
        chatItem.AvatarOnHold += chatItemAvatarOnHold;
        
        chatItem.AvatarOnPointerUp += (wsid) =>
        {
            userInfoAbsView.close();
        };
        var chatItemRect = chatItem.GetComponent<RectTransform>();
        chatItemRect.DOAnchorPos3DZ(0f, 0.2f);
        chatItemRect.localRotation = Quaternion.Euler(Vector3.zero);

        // StartCoroutine needs an active object, so a hidden panel skips the scroll.
        if (gameObject.activeInHierarchy)
        {
            //因为加载显示有延迟，所以需要100毫秒后滑动至最底部
            StartCoroutine(GameObjectUtil.doWait(() =>
            {
                scrollbar.value = 0f;
            }, 0.1f));
        }

        // The unread hint is shown whenever MoveAB reports it is closed.
        if (!MoveAB.isOpen)
        {
            talkTips.SetActive(true);
        }
    }

    private void chatItemAvatarOnHold(string obj)
    {
        mainService.getUser(obj, userVo =>
        {
            userInfoAbsView.setData(userVo);
        });
    }

    private void ChatItemOnClick(string wsid, string name)
    {
        this.wsid = wsid;
        placeHolder.text = $"对{name}说：";
        type.text = "私聊";
    }

    public static GameObject TalkTips;
}
