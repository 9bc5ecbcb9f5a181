/*
 * Draws the three card piles from model changes and turns their input into actions. Pressing pile
 * 2 or 3 shows its top card large until release, clicking either opens that pile in
 * SelectCardPanel, and clicking pile 1 raises DrawCardRequest. getDrawCard then plays the reveal
 * through CardTurnItem, whose end raises DrawCard. Both actions are plain fields read at click
 * time, so clicking pile 1 throws if nothing has subscribed to DrawCardRequest.
 */
using DG.Tweening;
using DG.Tweening.Plugins.Core.PathCore;
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class CardGroupView : MonoBehaviour {
    public Text group1CountText;
    public CardTurnItem cardTurnItem;
    public GameObject group1;
    public GameObject group2;
    public GameObject group3;
    public GameObject group2Bg;
    public HandCardView handView;
    void Awake()
    {
        group2.GetComponent<GtlButton>().onPointerDown.AddListener(delegate () {
            handView.showBigPicture(group2.GetComponent<Image>().sprite);
        });
        group2.GetComponent<GtlButton>().onPointerUp.AddListener(delegate () {
            handView.hideBigPicture();
        });
        group2.GetComponent<GtlButton>().onDblClick.AddListener(delegate () {
            Debug.Log("double click");
        });
        group2.GetComponent<GtlButton>().onClick.AddListener(delegate () {
            SelectCardPanel.Instance.openCardGroup("2");
        });
        group3.GetComponent<GtlButton>().onPointerDown.AddListener(delegate () {
            handView.showBigPicture(group3.GetComponent<Image>().sprite);
        });
        group3.GetComponent<GtlButton>().onPointerUp.AddListener(delegate () {
            handView.hideBigPicture();
        });
        group3.GetComponent<GtlButton>().onDblClick.AddListener(delegate () {
            Debug.Log("double click");
        });
        group3.GetComponent<GtlButton>().onClick.AddListener(delegate () {
            SelectCardPanel.Instance.openCardGroup("3");
        });
            // The count label is found by its path under this object, replacing whatever was
            // assigned in the inspector.
            group1CountText = this.transform.Find("CGC_Group1/Group1Count/CGC_Group1_Count").GetComponent<Text>();

        // Every pile starts hidden; the model change handlers decide what shows.
        group1.SetActive(false);
        group2.SetActive(false);
        group3.SetActive(false);
        group2Bg.SetActive(false);
        group1.GetComponent<Button>().onClick.AddListener(delegate () {
            DrawCardRequest();
        });

    }
    internal void CardList1OnChange(GamePlayModel obj)
    {
        // Pile 1 and its count show only while RoomStatus is 2.
        group1.SetActive(obj.RoomStatus == 2);
        // The background stands in for an empty pile 2. For example, RoomStatus 2 with 0 cards in
        // CardList2 hides pile 2 and shows the background.
        group2Bg.SetActive(obj.RoomStatus == 2 && obj.CardList2.Count == 0);
        if (obj.RoomStatus == 2)
        {
            group1CountText.text = "" + obj.CardList1.Count;
        }
    }

    internal void CardList2OnChange(GamePlayModel obj)
    {
        group2.SetActive(obj.CardList2.Count > 0);
        group2Bg.SetActive(obj.RoomStatus == 2 && obj.CardList2.Count == 0);
        if (obj.CardList2.Count > 0)
        {
            // Pile 2 shows the sprite of CardList2[0], the first entry of the list.
            group2.GetComponent<Image>().sprite = UIManager.Instance.loadCardSprite(obj.CardList2[0].code);
        }
    }

    internal void CardList3OnChange(GamePlayModel obj)
    {
        
        Debug.Log("卡组3 局外 卡牌数量： " + obj.CardList3.Count);
        // Unlike pile 2, pile 3 has no placeholder; it simply disappears when CardList3 is empty.
        group3.SetActive(obj.CardList3.Count > 0);
        if (obj.CardList3.Count > 0)
        {   
            group3.GetComponent<Image>().sprite = UIManager.Instance.loadCardSprite(obj.CardList3[0].code);
        }
    }

    public System.Action DrawCardRequest;
    public System.Action DrawCard;

    internal void getDrawCard(CardVO cardVO)
    {
        // Activating the card starts the reveal in its OnEnable. The front sprite must be set
        // first because the flip shows it halfway through, while parent is only needed later, when
        // the card is taken.
        this.cardTurnItem.front = UIManager.Instance.loadCardSprite(cardVO.code);
        this.cardTurnItem.gameObject.SetActive(true);
        this.cardTurnItem.parent = this;
    }
}
