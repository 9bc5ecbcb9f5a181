/*
 * A user profile popup. initData fills it from a UserVO and sets whether editing is allowed. When
 * editing is allowed, name and declaration edits, avatar picks and skin picks are sent through
 * MainService.changeUserInfo, and GlobalData.USERVO is updated on success. Failed text edits
 * restore the stored value. The static actions tell other views about avatar and skin changes.
 * Clicking the background hides the popup.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class UserInfoView : MonoBehaviour
{

    public InputField userName;
    public Text userId;
    public Text userPoint;
    public Text userChap;
    public InputField userInfo;

    public Button avatarBtn;
    public Button bg;

    /// <summary>
    /// Static and called without a null check, so a listener must be attached before any avatar or
    /// skin change.
    /// </summary>
    public static Action<Sprite> ChangeAvatarAction;
    public static Action<String> ChangeSkinAction;
    public ChangeAvatarView changeAvatarView;
    public ChangeSkinView changeSkinView;

    public Button identityBtn;
    public Button userInfoPlayer;
    /// <summary>
    /// Set by each initData call. While false, the edit handlers and pickers do nothing, so another
    /// player's profile stays read-only.
    /// </summary>
    bool editEnable = false;
    MainService mainService = new MainService();
    void Awake()
    {
        userName.onEndEdit.AddListener(val =>
        {
            if (!editEnable) return;
            // An unchanged name sends no request.
            if (!GlobalData.USERVO.name.Equals(val))
            {
                mainService.changeUserInfo("name", val, res =>
                {
                    GlobalData.USERVO.name = val;
                    GameUserPanel.InitUserInfo();
                    TipsItem.Instance.show("昵称修改成功");

                }, err =>
                {
                    // On failure the input goes back to the stored name, keeping the UI and
                    // GlobalData consistent.
                    userName.text = GlobalData.USERVO.name;
                });

            }
        });
        userInfo.onEndEdit.AddListener(val =>
        {
            if (!editEnable) return;
            // Unlike the name, the declaration is sent on every end-edit, even when unchanged.
            mainService.changeUserInfo("declar", val, res =>
            {
                GlobalData.USERVO.declar = val;
                TipsItem.Instance.show("宣言修改成功");
            }, err =>
            {
                userInfo.text = GlobalData.USERVO.declar;
            });
        });
        bg.onClick.AddListener(() =>
        {
            gameObject.SetActive(false);

        });
        changeAvatarView.SpriteOnSelect += SpriteOnSelect;
        avatarBtn.onClick.AddListener(() =>
        {
            if (!editEnable) return;
            changeAvatarView.show(avatarBtn.GetComponent<Image>().sprite);

        });
        changeSkinView.SkinOnSelect += SkinOnSelect;
        identityBtn.onClick.AddListener(() =>
        {
            if (!editEnable) return;
            changeSkinView.show(GameObjectUtil.getSkin(GlobalData.USERVO.skin));
        });
    }

    private void SkinOnSelect(String obj)
    {
        if (!editEnable) return;
        Debug.Log("选择了皮肤：" + obj);
        // The skin is shown and broadcast right away. GlobalData is updated only if the server
        // accepts, and no error handler is given.
        setSkin(obj);

        mainService.changeUserInfo("skin", obj, res =>
        {
            GlobalData.USERVO.skin = obj;
            TipsItem.Instance.show("皮肤修改成功");
        });
        ChangeSkinAction(obj);
    }
    void setSkin(String obj)
    {
        Debug.Log("user ifno view 修改皮肤>>>>>>>" + obj);

        // Each child of identityBtn is named after a skin. Only the child whose name equals obj
        // stays active.
        for (var i = 0; i < identityBtn.transform.childCount; i++)
        {
            var skinName = identityBtn.transform.GetChild(i).name;
            Debug.Log("user ifno view 修改皮肤" + skinName + " " + obj);
            identityBtn.transform.GetChild(i).gameObject.SetActive(skinName.Equals(obj));
        }
    }

    void SpriteOnSelect(Sprite obj)
    {
        // The avatar image changes immediately. GlobalData and ChangeAvatarAction update only
        // after the server accepts, and the sprite's name is the stored key.
        avatarBtn.GetComponent<Image>().sprite = obj;

        mainService.changeUserInfo("avatar", obj.name, res =>
        {
            GlobalData.USERVO.avatar = obj.name;
            ChangeAvatarAction(obj);
            TipsItem.Instance.show("头像修改成功");
        });
    }

    internal void initData(UserVO userVO, bool editEnable = false)
    {
        Debug.Log("展示人员信息：");
        Debug.Log(userVO.avatar);

        this.editEnable = editEnable;
        // The object is activated before the fields are filled, so the popup opens with this
        // user's data in the same frame.
        gameObject.SetActive(true);

        userName.text = userVO.name;
        userId.text = "" + userVO.email;
        userPoint.text = "" + userVO.point;
        userChap.text = "" + userVO.chapter + "-" + userVO.section;
        userInfo.text = userVO.declar;
        avatarBtn.GetComponent<Image>().sprite = UIManager.Instance.getAvatarSprite(userVO.avatar);
        setSkin(GameObjectUtil.getSkin(userVO.skin));
    }
}
