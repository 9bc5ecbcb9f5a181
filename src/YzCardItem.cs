/*
 * A card that either shows its face or hides behind the back sprite. The player's card starts face
 * down, and the first click fades it out, shows the face, and fades it back in. That click also
 * records the card in static GamePlayYzPanel state, so only one card across all items can be
 * revealed.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class YzCardItem : MonoBehaviour
{
    Image image;
    Sprite back;
    Sprite front;
    Button button;

    bool isPlayer;

    CardVO cardVO;
    void Awake()
    {
        image = GetComponent<Image>();
        button = GetComponent<Button>();
        button.onClick.AddListener(() =>
        {
            BtnOnClick();
        });
        // The back sprite loads in Awake, so setData must run after Awake for the player's card to
        // get it.
        back = UIManager.Instance.loadCardSprite("BACK");

    }

    private void BtnOnClick()
    {
        // The static alreadyDone flag is shared by every YzCardItem, so the first revealed card
        // blocks all others.
        if (isPlayer && !GamePlayYzPanel.alreadyDone)
        {
            // A 0.5 s fade out, then the sprite swap, then a 0.2 s fade in, so the swap is never
            // visible at full opacity.
            image.DOFade(0, 0.5f).OnComplete(() =>
            {
                image.sprite = front;
                image.DOFade(1, 0.2f);
            });
            GamePlayYzPanel.alreadyDone = true;
            GamePlayYzPanel.cardVO = cardVO;
        }
    }

    internal void setData(CardVO item, bool isPlayer)
    {
        this.cardVO = item;
        this.isPlayer = isPlayer;


        front = UIManager.Instance.loadCardSprite(item.code);


        // Non-player cards show their face from the start, and clicks on them do nothing.
        if (isPlayer)
        {
            this.image.sprite = back;
        }
        else
        {
            this.image.sprite = front;
        }
    }
}
