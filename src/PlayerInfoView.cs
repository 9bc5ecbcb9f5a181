/*
 * Pops up a player's profile next to their seat. show fills the avatar, name, points, declaration
 * and skill text, then places the panel at the seat position from PositionGlobalData plus an
 * offset that depends on whether the seat is the user's own. Awake hides the panel and sets the
 * static Instance.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class PlayerInfoView : MonoBehaviour {

    public static PlayerInfoView Instance;
    public Image photo;
    public Text playerName;
    public Text playerHonor;
    public Text pointText;
    public Text declarText;
    public Text skillText;
    private Vector2 other = new Vector2(-358.3f, -81.1f);
    private Vector2 mine = new Vector2(392.0f , 81.3f);
    void Awake () {
        gameObject.SetActive(false);
        Instance = this;
    }
    public void show(PlayerItemModel model,bool isMine)
    {
        photo.sprite = UIManager.Instance.getAvatarSprite(model.Identity);
        playerName.text = model.PlayerName;
        playerHonor.text = "荣誉: 外乡人";
        pointText.text = "积分: "+model.UserVO.point;
        // A blank declaration falls back to UserInfoAbsView.defaultDeclar.
        declarText.text = StrUtil.isBlank(model.UserVO.declar) ? UserInfoAbsView.defaultDeclar : model.UserVO.declar;
        skillText.text = GlobalData.dictMap[model.Identity].value + "技能：" + GlobalData.dictMap[model.Identity].desc + "\r\n" + GlobalData.dictMap[model.Identity].extra;
        gameObject.SetActive(true);

        Vector2 pos = PositionGlobalData.getPos(model.Wsid);
        transform.GetComponent<RectTransform>().anchoredPosition = pos + (isMine ? mine : other);
        // Moving the panel to the last sibling draws it above the other children of its parent.
        transform.SetAsLastSibling();
    }

    void Update () {
		if(Input.GetMouseButtonDown(0) && EventSystem.current.GetInstanceID() != gameObject.GetInstanceID())
        {
            gameObject.SetActive(false);
        }
    }

}
