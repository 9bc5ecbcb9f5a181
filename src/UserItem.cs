/*
 * A user row that shows a name and avatar. Clicking it sends an invite for that user's wsid.
 */
using UnityEngine;
using UnityEngine.UI;

public class UserItem : MonoBehaviour
{
    public Image photo;
    public Text nameText;
    public Button clickBtn;
    GamePlayService gamePlayService = new GamePlayService();
    UserVO userVO;
    public void setUserVO(UserVO userVO)
    {
        Debug.Log(userVO.name);
        this.nameText.text = userVO.name;
        Debug.Log(userVO.name);
        this.photo.sprite = UIManager.Instance.getAvatarSprite(userVO.avatar);
        Debug.Log(userVO.name);
        // Each setUserVO call adds another listener without removing earlier ones. Calling it
        // twice makes one click send two invites.
        this.clickBtn.onClick.AddListener(() =>
        {
            this.gamePlayService.inviteUser(userVO.wsid);
        });
        Debug.Log(userVO.name);
    }
}
