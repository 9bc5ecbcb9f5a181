/*
 * Plays the attack sound, puts this element at the stored position for the from key, then tweens
 * it to the to key's position over one second.
 */
using DG.Tweening;
using UnityEngine;

public class AnimAttackPlay : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        SoundConfig.playMusic(SoundConfig.Instance.Attacking);
        Vector2 posFrom = PositionGlobalData.getPos(from);
        Vector2 posTo = PositionGlobalData.getPos(to);

        transform.GetComponent<RectTransform>().anchoredPosition = posFrom;
        transform.GetComponent<RectTransform>().DOAnchorPos(posTo, 1);
    }

    public string code;
    public string from;
    public string to;
}
