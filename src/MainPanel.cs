/*
 * Main lobby screen. It shows the player's name, remaining time, avatar and skin, the room list, a
 * notice and the idle-user count, and it starts an adventure. Awake subscribes to avatar, skin and
 * idle-user events, and OnDestroy removes them. OnEnter refreshes all of this through MainService,
 * GamePlayService and RoomListView each time the panel is entered.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;

public class MainPanel : BasePanel
{
    public Text nickName;
    public Text leftTime;
    public Transform TopObj;
    public Text text;

    public Text userCount;
    private GamePlayService gamePlayService = new GamePlayService();

    public Image avatarImage;

    public Transform skinTransform;

    public RoomListView roomListView;

    private MainService mainService = new MainService();

    public Button tutorialBtn;

    void Awake()
    {
        UserInfoView.ChangeAvatarAction += ChangeAvatarAction;
        UserInfoView.ChangeSkinAction += ChangeSkinAction;
        tutorialBtn.onClick.AddListener(() => { UIManager.Instance.PushPanel("tutorial"); });
        DoWsMsgService.dealWithIdleUserChange += dealWithIdleUserChange;
    }

    /// <summary>
    /// The count is written both by this websocket push and by onlineUserRefresh on entry;
    /// whichever reply arrives last is shown.
    /// </summary>
    private void dealWithIdleUserChange(List<UserVO> res) { userCount.text = "" + res.Count; }

    void OnDestroy()
    {
        UserInfoView.ChangeAvatarAction -= ChangeAvatarAction;
        UserInfoView.ChangeSkinAction -= ChangeSkinAction;
        DoWsMsgService.dealWithIdleUserChange -= dealWithIdleUserChange;
    }

    public override void OnEnter()
    {
        // 漫游按钮弹出
        TopObj.DOScale(Vector3.one, 0.2f);
        base.OnEnter();
        setUserInfo();
        roomListView.getRoomList();
        // A chapter of 0 pushes the story panel on top of this one.
        setUserChapter();
        renderNotice();
        onlineUserRefresh();
    }

    void onlineUserRefresh()
    {
        gamePlayService.getIdleUser(res =>
        {
            userCount.text = "" + res.Count;
        });
    }

    private void renderNotice()
    {
        Debug.Log("获取公告》》》》》》》");
        mainService.getNotice(res =>
        {
            Debug.Log("公告：" + res);
            List<DictObj> dictObjs = JsonConvert.DeserializeObject<List<DictObj>>(res.ToString());
            // Only the first notice's desc is shown; an empty list leaves the previous text in
            // place.
            if (dictObjs.Count > 0)
            {
                text.text = dictObjs[0].desc;
            }
        });
    }

    private void setUserInfo()
    {
        nickName.text = "主角:" + GlobalData.USERVO.name;
        leftTime.text = "" + GlobalData.USERVO.leftTime;
        // Reuses the event handlers, so entry and later changes set avatar and skin the same way.
        ChangeAvatarAction(UIManager.Instance.getAvatarSprite(GlobalData.USERVO.avatar));
        ChangeSkinAction(GlobalData.USERVO.skin);
    }

    private void setUserChapter()
    {
        Debug.Log("用户进度：" + GlobalData.USERVO.chapter);
        if (GlobalData.USERVO.chapter == 0)
        {
            UIManager.Instance.PushPanel("gameStory");
        }
    }

    public void startAdventure()
    {
        // Repeated taps while a request is pending do nothing, because MainService's busy flag
        // drops them.
        mainService.startAdventure(res =>
        {
            // A non-null reply is stored as the room, then the game panel is opened and
            // initialised. A null reply sends the player to identity selection instead.
            if (res != null)
            {
                GlobalData.ROOMOBJ = JsonConvert.DeserializeObject<RoomObj>(res.ToString());
                UIManager.Instance.PushPanel("gamePlay");
                UIManager.Instance.getTopPanel().init();
            }
            else
            {
                showPanel("gameSelectStatus");
            }
        });
    }

    private void ChangeAvatarAction(Sprite obj)
    {
        avatarImage.sprite = obj;
    }

    private void ChangeSkinAction(string obj)
    {
        // 当前页面的皮肤装扮
        for (var i = 0; i < skinTransform.childCount; i++)
        {
            var name = skinTransform.GetChild(i).name;
            skinTransform.GetChild(i).gameObject.SetActive(name.Equals(obj));
        }
    }
}
