/*
 * A chat message row. ChatItem.create instantiates the prefab, fills the time, sender and text,
 * and loads the avatar sprite. Clicking the sender name reports the sender's wsid and name.
 * Pressing the avatar reports the wsid on pointer-down and again on pointer-up, so a caller can
 * show user info while the avatar is held and hide it on release. Setting Dark recolors the texts
 * for a dark background.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ChatItem : MonoBehaviour
{
    public Text messageTime;
    public Text messageFrom;
    public Text messageText;
    public string wsid;
    public Image avatarImg;
    String avatar;

    bool dark;

    /// <summary>
    /// Setting true applies the light-on-dark colors. Setting false only records the flag and
    /// leaves the current colors in place.
    /// </summary>
    public bool Dark
    {
        get { return dark; }
        set
        {
            dark = value;
            if (this.dark) setDark();
        }
    }

    /// <summary>
    /// Each assignment immediately swaps the avatar image for the sprite looked up by this key.
    /// </summary>
    public String Avatar
    {
        get { return avatar; }
        set
        {
            avatar = value;
            avatarImg.sprite = UIManager.Instance.getAvatarSprite(this.avatar);
        }
    }

    public Action<String, String> chatItemOnClick;
    public Action<String> AvatarOnHold;//显示用户信息面板
    public Action<String> AvatarOnPointerUp;//隐藏用户信息面板

    void Awake()
    {
        // All three handlers check their callback for null, so create may leave any of them unset.
        messageFrom.GetComponent<Button>().onClick.AddListener(() =>
        {
            if (chatItemOnClick != null)
            {
                chatItemOnClick(this.wsid, this.messageFrom.text);
            }
        });
        // GtlButton's pointer-down and pointer-up events give separate hold and release signals,
        // which a plain Button click cannot.
        avatarImg.GetComponent<GtlButton>().onPointerDown.AddListener(() =>
        {
            if (AvatarOnHold != null)
            {
                AvatarOnHold(this.wsid);
            }
        });
        avatarImg.GetComponent<GtlButton>().onPointerUp.AddListener(() =>
        {
            if (AvatarOnPointerUp != null)
            {
                AvatarOnPointerUp(this.wsid);
            }
        });
    }

    private void setDark()
    {
        messageTime.color = new Color32(200, 200, 200, 255);
        messageFrom.color = Color.white;
        messageText.color = Color.white;
    }



    /// <summary>
    /// Avatar is set through its property so the sprite loads. The callbacks are stored as given
    /// and may be null.
    /// </summary>
    public static ChatItem create(ChatMsg chatMsg, Action<String, String> eventClick = null, Action<String> onhold = null, Action<String> onrelease = null)
    {
        ChatItem chatItem = UIManager.Instance.instantiate("items/ChatItem").GetComponent<ChatItem>();
        chatItem.messageTime.text = chatMsg.time;
        chatItem.messageFrom.text = chatMsg.fromName;
        chatItem.messageText.text = chatMsg.message;

        chatItem.Avatar = chatMsg.fromAvatar;
        chatItem.wsid = chatMsg.fromWsid;
        chatItem.chatItemOnClick = eventClick;
        chatItem.AvatarOnHold = onhold;
        chatItem.AvatarOnPointerUp = onrelease;
        return chatItem;
    }
}
