/*
 * Plays a one-shot card flight between two named board positions. Start picks a sound from the
 * from and to keys and shows the mask only when fromStatus is PLAYER_TURN_END. It then resolves
 * both keys to anchored positions through PositionGlobalData and hands them to fromTo. The spawner
 * must set code, from, to and fromStatus before Start runs, and each instance destroys itself when
 * its flight ends.
 */
using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json;
using DG.Tweening;

public class AnimCardPlay : MonoBehaviour {
    public Image qpMask;
    public string code;
    public string from;
    public string to;
    public int fromStatus;

    void Start () {

        PlaySound(from, to);
        Debug.Log("卡牌移动动画》》》" + this.fromStatus);
        qpMask.gameObject.SetActive(fromStatus == StatusConfig.PLAYER_TURN_END);
        Vector2 fromPos = PositionGlobalData.getPos(from);
        Vector2 toPos = PositionGlobalData.getPos(to);
        fromTo(code, fromPos, toPos);



    }

    private void PlaySound(string from, string to)
    {
        // No sound plays unless the destination key is longer than three characters; in that case
        // a source of "1", "2" or "3" plays DrawCard and any other source plays RobCard.
        if (to.Length > 3)
        {
            if ("1".Equals(from) || "2".Equals(from) || "3".Equals(from))
            {
                SoundConfig.playMusic(SoundConfig.Instance.DrawCard);
            }
            else
            {
                SoundConfig.playMusic(SoundConfig.Instance.RobCard);
            }
        }
    }

    internal void fromTo(string code, Vector2 from, Vector2 to)
    {
        gameObject.SetActive(true);
        transform.GetComponent<Image>().sprite = UIManager.Instance.loadCardSprite(code);
        // These zero-duration tweens snap the card to the start position, full scale and full
        // opacity before the one-second moves begin.
        transform.GetComponent<RectTransform>().DOAnchorPos(from, 0);
        transform.GetComponent<RectTransform>().DOScale(Vector3.one, 0);
        transform.GetComponent<Image>().DOFade(1, 0);
        transform.GetComponent<RectTransform>().DOAnchorPos(to, 1);
        transform.GetComponent<Image>().DOFade(0.2f, 1);
        transform.GetComponent<RectTransform>().DOScale(Vector3.one, 1);

        // The wait of 1 matches the one-second tweens, so the card is hidden and destroyed as it
        // arrives at 0.2 alpha.
        StartCoroutine(GameObjectUtil.doWait(() =>
        {
            transform.GetComponent<Image>().DOFade(0, 0);
            transform.GetComponent<RectTransform>().DOScale(Vector3.zero, 0);
            gameObject.SetActive(false);
            destroy();
        }, 1));
    }

  

    private void destroy()
    {
        Destroy(gameObject);
    }

}
