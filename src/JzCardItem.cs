/*
 * A card face in a selectable row. setData shows either the card's code sprite or a card back.
 * Unless onlyRead is set, each click toggles selected and the child mask overlay.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class JzCardItem : MonoBehaviour
{
    Image image;
    Image mask;

    public int index;
    public bool selected;
    public bool onlyRead;

    CardVO cardVO;
    void Awake()
    {
        image = GetComponent<Image>();
        transform.GetComponent<Button>().onClick.AddListener(() =>
        {
            // Read-only cards ignore clicks and keep their selection state.
            if (!onlyRead) toggleSelect();
        });

        mask = transform.GetChild(0).GetComponent<Image>();
        mask.gameObject.SetActive(false);
    }

    internal void setData(CardVO item, int index)
    {
        this.index = index;
        this.cardVO = item;

        // Status 0 shows the face by card code. Any other status loads the shared "BACK" sprite.
        String key = item.status == 0 ? item.code : "BACK";
        image.sprite = UIManager.Instance.loadCardSprite(key);
    }

    internal void toggleSelect()
    {
        selected = !selected;
        mask.gameObject.SetActive(selected);

    }
}
