/*
 * Slide-in card with another user's avatar, name, points, progress and declaration. setData fills
 * it and slides it to x -195; close fades it out and hides it.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class UserInfoAbsView : MonoBehaviour
{
    public Image avatar;
    public Text nickname;
    public Text point;
    public Text chapter;
    public Text declar;

    public static string defaultDeclar =  "这个人很懒，什么都没写...";
    private void Awake()
    {
    }

    public void close()
    {
        GetComponent<CanvasGroup>().DOFade(0, 0.1f);
        // An inactive card cannot run the coroutine, so it only gets the fade. Otherwise, after
        // 0.1s the card snaps to x -230 and is deactivated.
        if (gameObject.activeInHierarchy)
        {
            StartCoroutine(GameObjectUtil.doWait(() =>
            {
                transform.DOMoveX(-230, 0);
                gameObject.SetActive(false);
            }, 0.1f));
        }
    }

    public void setData(UserVO userVO)
    {
        avatar.sprite = UIManager.Instance.getAvatarSprite(userVO.avatar);
        nickname.text = userVO.name;
        point.text = "" + userVO.point;
        // Progress reads chapter-section; for example, chapter 2, section 3 gives "2-3".
        chapter.text = userVO.chapter + "-" + userVO.section;
        // A blank declaration shows the shared default text.
        declar.text = StrUtil.isBlank(userVO.declar) ? defaultDeclar : userVO.declar;
        gameObject.SetActive(true);
        GetComponent<CanvasGroup>().DOFade(1, 0.1f);
        
        transform.DOMoveX(-195, 0.2f);
    }
}
