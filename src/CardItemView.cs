/*
 * Drives one hand card on screen. It redraws the card when its model changes, shows a big preview
 * on press and toggles selection in multi mode. A drag can reorder the hand, return the card, or
 * play it onto the second-row slot or a player seat. OnDrag records the drop target in gotoIndex
 * and playerIndex, and OnEndDrag acts on it, so the two must stay in step. While a play request is
 * pending, the static isRequesting flag makes every card ignore input until one of the request's
 * callbacks clears it.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class CardItemView : MonoBehaviour, IDragHandler, IBeginDragHandler, IEndDragHandler, IPointerDownHandler, IPointerUpHandler
{
    private Canvas canvas;
    public HandCardView parent;

    public Image fyMask;
    public Image myMask;

    void Awake()
    {
        canvas = GameObject.Find("Root").transform.Find("Canvas").GetComponent<Canvas>();
    } 

    internal void CardVOOnChange(CardItemModel obj)
    {
        GetComponent<Image>().sprite = UIManager.Instance.loadCardSprite(obj.CardVO.code);

        // Child 0 is shown only for status 1 and child 1 only for status 2; any other status hides
        // both.
        transform.GetChild(0).gameObject.SetActive(obj.CardVO.status == 1);
        transform.GetChild(1).gameObject.SetActive(obj.CardVO.status == 2);

        if (obj.CardVO.status == 1)
        {
            SoundConfig.playMusic(SoundConfig.Instance.FY);
        }
    }

    internal void FromPosOnChange(CardItemModel obj)
    {
        // Set instantly, unlike StayPosOnChange which tweens over 0.3 s, so it serves as the
        // starting point of any later StayPos animation.
        gameObject.GetComponent<RectTransform>().anchoredPosition = obj.FromPos;
    }

    internal void StayPosOnChange(CardItemModel obj)
    {
        gameObject.GetComponent<RectTransform>().DOAnchorPos(obj.StayPos, 0.3f);
    }

    private Vector2 startMousePos;
    private Vector2 startCardPos;
    private int beginDragIndex;

    public Image qpMask;

    public GameObject border;
    /// <summary>
    /// Static, so one pending play request blocks press and drag input on every card, not just the
    /// one being played.
    /// </summary>
    public static bool isRequesting = false;

    float group2Distance = 150;

    /// <summary>
    /// Time of the previous accepted press on this card; two presses less than 0.5 s apart count as
    /// a double click.
    /// </summary>
    private float lastClickTime;
    
    /// <summary>
    /// Set in OnBeginDrag and cleared in OnEndDrag; while true, a press neither enters multi mode
    /// nor resets the drag start points.
    /// </summary>
    private bool IN_DRAGGING = false;
    
    public void OnPointerDown(PointerEventData eventData)
    {

        //当卡牌求情正在执行时，不能改变所选牌
        if (isRequesting)
        {
            return;
        }

        Debug.Log("on pointer down");

        CardItemModel model = transform.GetComponent<CardItemController>().model;
        

        // Status 2 cards get no big preview; OnPointerUp hides the preview again.
        if (model.CardVO.status != 2) {
            parent.showBigPicture(transform.GetComponent<Image>().sprite);
        }

        if (parent.IN_MULTI_MODE)
        {
            if (model.CardVO.status != 1) {
                model.Selected = !model.Selected;
            }
        }else {
            // Example: a press at 10.0 s and another at 10.3 s give 0.3 < 0.5, so the hand enters
            // multi mode and the second press toggles selection; status 1 cards never toggle.
            if (!IN_DRAGGING && Time.time - this.lastClickTime < 0.5f) {
                //进入连牌模式
                parent.IN_MULTI_MODE = true;
                if (model.CardVO.status != 1) {
                    model.Selected = !model.Selected;
                }
            }
        }

        lastClickTime = Time.time;
        if (!IN_DRAGGING) {
            // OnDrag offsets the card from these two points, so they must be captured before the
            // first OnDrag call.
            startMousePos = eventData.position;
            startCardPos = transform.GetComponent<RectTransform>().anchoredPosition;
        }
    }

    public void OnPointerUp(PointerEventData eventData) {
        //当卡牌求情正在执行时，不能改变所选牌
        if (isRequesting)
        {
            return;
        }

        Debug.Log("on ponter up");

       parent.hideBigPicture();

    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        //当卡牌求情正在执行时，不能改变所选牌
        if (isRequesting)
        {
            return;
        }

        // Dragging is refused in multi mode, so the drag state below is never set; OnDrag and
        // OnEndDrag also return early in that mode.
        if (parent.IN_MULTI_MODE) {
            TipsItem.Instance.show("请点击【退出连牌】按钮，之后再拖动卡牌");
            return;
        }
        IN_DRAGGING = true;

        BorderSubUtil.showByCode(GetComponent<CardItemController>().model.CardVO);

        transform.DOShakeRotation(4f,new Vector3(1f, 1f, 1f),10,90f,true);
        // -2 means no drop target, so ending a drag that never reached a target returns the card.
        this.gotoIndex = -2;
        // Saved so a returned or failed card can go back to the sibling slot it came from.
        beginDragIndex = GetComponent<CardItemController>().model.Index;

        this.ToggleQpMask("start");
    }

    private void ToggleQpMask(String type) {
        // The mask appears only at drag start while the player status is PLAYER_TURN_END; every
        // other case, including "end", hides it.
        if (GamePlayModel.Instance.PlayerStatus == StatusConfig.PLAYER_TURN_END && "start".Equals(type))
            {
                this.qpMask.gameObject.SetActive(true);
            }else {
                this.qpMask.gameObject.SetActive(false);
            }
    }

    /// <summary>
    /// Drop target set by OnDrag: -1 second-row slot, -3 a player seat, -2 nothing, and 0 or more a
    /// sibling index in the hand.
    /// </summary>
    private int gotoIndex = -2;

    private int playerIndex = -1;

    /// <summary>
    /// Returns the first seat within group2Distance of newPos, or -1. Only seats below
    /// ROOMOBJ.limit - 1 are tested, capped at 4; with limit 3, only seats 0 and 1 are checked.
    /// </summary>
    int toPlayer(Vector2 newPos)
    {
        for (int i = 0; i < 4; i++)
        {
            if (GlobalData.ROOMOBJ.limit-1 > i)
            {
                if (Vector2.Distance(newPos,PositionHandData.playerPos[i]) < group2Distance)
                {
                    return i;
                }
            }
        }
        return -1;

    }


    public void OnDrag(PointerEventData eventData)
    {

        //当卡牌求情正在执行时，不能改变所选牌
        if (isRequesting)
        {
            return;
        }

        if (parent.IN_MULTI_MODE) {
            return;
        }

        Debug.Log($"eventData.postion: {eventData.position}");
        // Screen pixels to canvas units: the canvas is 1080 units high, so 1080 pixels give 1 and
        // 2160 give 0.5.
        Vector2 newPos = (eventData.position - startMousePos) * (1080f / Screen.height) + startCardPos;
        transform.GetComponent<RectTransform>().anchoredPosition = newPos;

        // Drawn over the other cards while dragged; this also makes it the last child, which the
        // reorder scan below visits last.
        transform.SetAsLastSibling();

        // The second-row slot is tested before the seats, so a point near both snaps to the second
        // row, while playerIndex still keeps the seat found here.
        playerIndex = toPlayer(newPos);
        // 卡牌拖到第二行
        if (Vector2.Distance(newPos,PositionHandData.group2Pos) < group2Distance)
        {
            transform.GetComponent<RectTransform>().anchoredPosition = PositionHandData.group2Pos;

            gotoIndex = -1; return;
        }else if (playerIndex > -1)
        {
            transform.GetComponent<RectTransform>().anchoredPosition = PositionHandData.playerPos[playerIndex];
            this.gotoIndex = -3;return;
        }

        this.gotoIndex = -2;
        Vector2 pos = transform.GetComponent<RectTransform>().anchoredPosition;
        Vector2 size = transform.GetComponent<RectTransform>().sizeDelta;
        // Reordering is considered only while the card lies within one card height above or below
        // the row's y origin; outside that band gotoIndex stays -2.
        if (pos.y > -size.y && pos.y < size.y)
        {
            int i = 0;
            transform.name = "当前元素";
            // Scans children in sibling order by their StayPos x. Example: stay x of 0, 100, 200
            // and pos.x 150 match 100 < 150 < 200 at i = 1, so gotoIndex is 2; pos.x -50 stops at
            // i = 0 with gotoIndex 0.
            while (i < parent.transform.childCount)
            {
                CardItemController curItemCtrl = parent.transform.GetChild(i).GetComponent<CardItemController>();
                Vector2 curItemCtrlStayPos = curItemCtrl.model.StayPos;
                // 如果是最后一个元素
                if (i == parent.transform.childCount - 1)
                {
                    // Reaching the last child means pos.x passed every earlier gap; the target is
                    // i when that child's model index equals i, otherwise i + 1.
                    this.gotoIndex = curItemCtrl.model.Index == i ? i : i + 1;
                    return;
                }
                CardItemController nextItemCtrl = parent.transform.GetChild(i + 1).GetComponent<CardItemController>();
                Vector2 nextItemCtrlStayPos = nextItemCtrl.model.StayPos;
                // 如果鼠标位置在两张牌中间
                if (curItemCtrlStayPos.x < pos.x && pos.x < nextItemCtrlStayPos.x)
                {
                    this.gotoIndex = (i + 1);
                    return;
                }
                // 如果鼠标位置超过第一张牌 并且小于最后一张
                else if (curItemCtrlStayPos.x > pos.x)
                {
                    this.gotoIndex = (i);
                    return;
                }
                i++;
            }
        }
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        // Mask and borders are cleared before the isRequesting check, so they close even when the
        // rest of the drop is ignored.
        this.ToggleQpMask("end");

        BorderSubUtil.closeAllBorder();

        //当卡牌求情正在执行时，不能改变所选牌
        if (isRequesting)
        {
            return;
        }

        if (parent.IN_MULTI_MODE) {
            return;
        }

        IN_DRAGGING = false;


        Debug.Log($"beginDragIndex={beginDragIndex} gotoIndex={gotoIndex} model.Index={GetComponent<CardItemController>().model.Index}");
        //只是复位卡牌位置到最后
        if (GetComponent<CardItemController>().model.CardVO.status == 1)
        {
            // Status 1 cards go back whatever target was reached.
            cardToBack();
        }else if (gotoIndex == -2) 
        {
            cardToBack();
        }else if (gotoIndex == -3) { // 打到别人
            cardToPlay(playerIndex);
        }else if (gotoIndex == -1) //打牌
        {
            // Both play targets go through cardToPlay with the playerIndex last found by toPlayer.
            cardToPlay(playerIndex);
        }else  { 
            transform.SetSiblingIndex(gotoIndex);

            // The new order is reported only when the slot changed; the string lists model indices
            // in the new sibling order, e.g. "0,2,1".
            if (beginDragIndex != gotoIndex)
            {
                string ls_to = getPositionList();
                Debug.Log($"置换后位置： {ls_to}");
                if (OrderOnChange != null)
                {
                    OrderOnChange(ls_to);
                }
            }

            
            parent.refreshChildren();
        }
    }

    private void cardToPlay(int toPlayerIndex) {


        if (PlayCard != null)
        {
            SoundConfig.playMusic(SoundConfig.Instance.PlayCard);
            // Set before the request and cleared in both callbacks: success destroys this card,
            // failure puts it back at beginDragIndex, and both then refresh the hand.
            CardItemView.isRequesting = true;
            PlayCard(this,toPlayerIndex, () => {
                CardItemView.isRequesting = false;
                GameObject.Destroy(gameObject);
                parent.refreshChildren();
            }, () => {
                CardItemView.isRequesting = false;
                transform.SetSiblingIndex(beginDragIndex);
                
                parent.refreshChildren();
            });
        }
        else
        {
            cardToBack();
        }
    }

    private void cardToBack() {
        transform.SetSiblingIndex(beginDragIndex);
        parent.refreshChildren();
    }

    /// <summary>
    /// Arguments: this view, target seat index, success callback, failure callback; isRequesting
    /// stays true until one of the two callbacks runs.
    /// </summary>
    public Action<CardItemView,int, Action, Action> PlayCard;

     public Action<string> OrderOnChange;

    /// <summary>
    /// Joins each hand child's model index in sibling order, with commas only between entries.
    /// </summary>
    private string getPositionList() {
        string ls = "";

        for (int i = 0;i < parent.transform.childCount;i++) {
            if (i > 0) {
                ls += ",";
            }
            ls += parent.transform.GetChild(i).GetComponent<CardItemController>().model.Index;
        }

        return ls;
    }
}
