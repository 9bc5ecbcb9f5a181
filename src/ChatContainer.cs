/*
 * Runs the room chat panel. Outgoing text from the input field or a dropdown choice is posted to
 * the room over HTTP. Incoming room-scope chat messages are appended to the list and echoed as a
 * bubble above the sender. ViewInit empties the list whenever the play panel is set up again.
 */
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;

public class ChatContainer : MonoBehaviour {
    public Transform chatContainer;
    public InputField textInput;
    public Button sendBtn;
    public Scrollbar scrollbar;

    public Dropdown dropdown;
    public PlayerListView playerListView;


    
    void Awake()
    {
        GamePlayPanel.ViewInit += ViewInit;
        DoWsMsgService.dealWithChatMsg += this.dealWithChatMsg;
        this.sendBtn.onClick.AddListener(delegate ()
        {
            this.sendMessage();
        });
    }

    void OnDestroy()
    {
        GamePlayPanel.ViewInit -= ViewInit;
        DoWsMsgService.dealWithChatMsg -= this.dealWithChatMsg;
    }

    public void ViewInit()
    {
        UIManager.Instance.ClearAllChild(chatContainer);
    }

    public void onDropdownValueChange(Text obj) {
        Debug.Log(obj.text);
        this.sendMessage(obj.text);
    }


    public void sendMessage(string text = null)
    {
        // With no argument the input field's text is sent; a dropdown choice passes its own text
        // instead.
        if (text == null) {
            text = textInput.text;
        }
        if (StrUtil.isBlank(text))
        {
            return;
        }
        HttpService.post("/chat/sendMessage2Room", MapUtil.create().add("from", GlobalData.USERVO.wsid).add("message", text).add("to", GlobalData.ROOMOBJ.no)
            , delegate (object res)
            {
                // The input is cleared only after the server accepts, so text that failed to send
                // stays for another try. A dropdown send clears it as well.
                this.textInput.text = "";
            }, delegate (string error)
            {
                TipsItem.Instance.show("发送消息失败：" + error);
            });
    }

    private void dealWithChatMsg(ChatMsg chatMsg)
    {
        // Messages with any other scope are ignored here.
        if (chatMsg.scope.Equals("room"))
        {
            ChatItem chatItem = ChatItem.create(chatMsg);
            chatItem.transform.SetParent(chatContainer);
            chatItem.Dark = true;
            // The scroll reset is skipped while the panel is inactive, because coroutines cannot
            // start on an inactive object. When it does run, it fires 0.1 s after the item is
            // added.
            if (this.gameObject.activeInHierarchy)
            {
                StartCoroutine(GameObjectUtil.doWait(() =>
                {
                    this.scrollbar.value = 0;
                }, 0.1f));
            }

            int playerIndex = GlobalData.PLAYER_INDEX_MAP[chatMsg.fromWsid];
            // A negative index means no bubble is shown for that sender.
            if (playerIndex > -1)
            {
                playerListView.getPlayerPopTalk(playerIndex).setTalk(chatMsg.message);
            }
        }
    }
}
