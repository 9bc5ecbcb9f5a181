/*
 * Connects the hand's data, view and game requests. Awake routes HandCardModel add, remove and
 * modify events to HandCardView and forwards view button and selection callbacks to
 * GamePlayService calls. It also listens for DoWsMsgService card-edit messages and room status
 * changes. These incoming changes update the model first, the model's events update the view, and
 * the view is then refreshed. Selected cards are read from the view's children in sibling order,
 * not from the model list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class HandCardController : MonoBehaviour
{
    public HandCardView view;

    void Awake()
    {
        gamePlayService = new GamePlayService();

        view = transform.GetComponent<HandCardView>();

        // model and gameModel come from field initializers, which run before Awake, so both are
        // set here.
        model.AddCardVO += view.AddCardVO;
        model.RemoveHandCard += view.RemoveHandCard;
        model.ModCardVO += view.ModHandCard;

        gameModel.RoomStatusOnChange += RoomStatusOnChange;
        gameModel.PlayerStatusOnChange += view.PlayerStatusOnChange;

        
        view.CancelOnClick = CancelOnClick;
        view.NoJudgeOnClick = NoJudgeOnClick;
        view.PlayerQt1BtnOnClick = PlayerQt1BtnOnClick;
        view.PlayerNoQt1BtnOnClick = PlayerNoQt1BtnOnClick;

        view.EventCardOnSelect += EventCardOnSelect;
        view.CardOnSelect += CardOnSelect;



        DoWsMsgService.dealWithCardEditMsg += dealWithCardEditMsg;
    }

    /// <summary>
    /// The model, game model and message service outlive this object, so their subscriptions are
    /// removed here; the view's own delegate fields are left as they are.
    /// </summary>
    void OnDestroy()
    {
        model.AddCardVO -= view.AddCardVO;
        model.RemoveHandCard -= view.RemoveHandCard;
        model.ModCardVO -= view.ModHandCard;
        gameModel.RoomStatusOnChange -= RoomStatusOnChange;
        gameModel.PlayerStatusOnChange -= view.PlayerStatusOnChange;
        DoWsMsgService.dealWithCardEditMsg -= dealWithCardEditMsg;
    }

    private void CardOnSelect(string type) {
        List<int> indexList = getSelectedCard();
        List<CardVO> voList = getSelectedCardVO();

        Debug.Log($"已选择卡牌有：{StrUtil.joinInt(indexList)}");
        foreach(var vo in voList) {
            Debug.Log($">{vo.code}, {vo.color}");
        }

        // Each multi-card action checks the selection (2 blue, 4 blue, or 5 different kinds) and
        // passes the check, the request and a tip to Assert.stageTips; a completed request leaves
        // multi mode.
        if ("robBtn".Equals(type)) {
            Assert.stageTips(ModelUtil.isBlueCard(voList,2),() => {
                gamePlayService.multiCard(type,indexList,() => {
                    view.IN_MULTI_MODE = false;
                });
            },"抢劫需要2张蓝卡");
        }else if ("transAttackBtn".Equals(type)) {
            Assert.stageTips(ModelUtil.isBlueCard(voList,4),() => {
                gamePlayService.multiCard(type,indexList,() => {
                    view.IN_MULTI_MODE = false;
                });
            },"转守为攻需要4张蓝卡");
        }else if ("recycleBtn".Equals(type)) {
            Assert.stageTips(ModelUtil.isDiffCard(voList,5),() => {
                gamePlayService.multiCard(type,indexList,() => {
                    view.IN_MULTI_MODE = false;
                });
            },"废卡回收需要5张不同类名卡牌");
    }else if ("qyBtn".Equals(type)) {
        gamePlayService.qy281(null);          
    }else if ("fqBtn".Equals(type)) {
        gamePlayService.fqDt();
    }
}

private void EventCardOnSelect(string type, List<int> indexList) {
        // JZ, QJ, HS, XY and YL read only the first index, so indexList must not be empty for
        // them; FY sends all indices joined.
        if ("JZ".Equals(type)) {
            gamePlayService.jzCard(indexList[0],() => {
                // Only JZ removes the card from the model itself, inside the jzCard success
                // callback.
                model.removeCardVO(indexList[0]);
            });
        }else if ("QJ".Equals(type)) {
            gamePlayService.qt234(indexList[0],() => {
                
            });
        }else if ("HS".Equals(type)) {
            gamePlayService.recycle(indexList[0],() => {
                
            });
        }else if ("XY".Equals(type)) {
            // The index picks a card type from the configured list, and only the first two
            // characters of its code are sent.
            gamePlayService.xy224(CardTypeConfig.getCardList()[indexList[0]].code.Substring(0,2));
        }else if ("FY".Equals(type)) {
            gamePlayService.fy251(StrUtil.joinInt(indexList));
        }else if ("YL".Equals(type)) {
            gamePlayService.yl261(indexList[0]);
        }else if ("JY".Equals(type)) {
            gamePlayService.jy271(indexList);
        }else if ("YJ".Equals(type)) {
            gamePlayService.yj226(indexList);
        }else if ("ZB".Equals(type)) {
            gamePlayService.zb228(indexList);
        }else if ("HH".Equals(type)) {
            gamePlayService.hh273(indexList);
        }
    }

    public void yl262(int newIndex) {
        gamePlayService.yl262(newIndex);
    }

    private void NoJudgeOnClick() {
        gamePlayService.noJudge();
    }

    public GamePlayModel gameModel = GamePlayModel.Instance;
    public HandCardModel model = HandCardModel.Instance;
    private GamePlayService gamePlayService;

    internal void CancelOnClick()
    {
        view.IN_MULTI_MODE = false;
        // Clears selection on every child; each child must carry a CardItemController.
        for (int i = 0; i < transform.childCount; i++)
        {
            if (transform.GetChild(i).GetComponent<CardItemController>().model.Selected)
            {
                transform.GetChild(i).GetComponent<CardItemController>().model.Selected = false;
            }
        }
    }

    private void dealWithCardEditMsg(CardEditMsg obj)
    {
        if ("1".Equals(obj.type))
        {
            //在自己的手牌添加卡牌
            foreach (CardVO card in obj.cardList)
            {
                model.addCardVO(obj.from,card);
            }
        }else if ("2".Equals(obj.type))
        {
            // Removals run in list order against the shrinking list, so each index counts
            // positions after earlier removals; e.g. [1, 1] removes the original cards 1 and 2.
            foreach (int index in obj.indexList)
            {
                model.removeCardVO(index);
            }
        }else if ("3".Equals(obj.type))
        {
            // indexList and cardList are paired by position, so cardList needs at least as many
            // entries as indexList.
            for (int i = 0; i < obj.indexList.Count; i++)
            {
                model.modCardVO(obj.indexList[i], obj.cardList[i]);
            }
        }
        else if ("4".Equals(obj.type))
        {
            // Overwrites positions 0 to n - 1 in order, so cardList must not be longer than the
            // hand.
            for (int i = 0; i < obj.cardList.Count; i++)
            {
                model.modCardVO(i, obj.cardList[i]);
            }
        }
        else
        {
            Debug.LogError("发生错误");
        }
        // Runs for unknown types as well.
        view.refreshChildren();
    }

    private void RoomStatusOnChange(GamePlayModel obj)
    {
        // Status 2 adds the current player's cards with source "1"; any other status replaces the
        // list through CardList, which fires no model events, so the view's children are cleared
        // directly.
        if (obj.RoomStatus == 2)
        {
            //如果开局了
            PlayerVO curPlayer = GlobalData.getCurPlayer();

            for (int i = 0;i < curPlayer.cardList.Count;i++) {
                model.addCardVO("1",curPlayer.cardList[i]);
            }
            
        }else {

            //否则都清空所有卡牌
            model.CardList = new List<CardVO>();
            UIManager.Instance.ClearAllChild(view.transform);
        }
        view.refreshChildren();
    }

    /// <summary>
    /// Returns model indices of selected cards in sibling order; getSelectedCardVO walks the same
    /// children and returns their CardVOs.
    /// </summary>
    internal List<int> getSelectedCard() {
        List<int> ls = new List<int>();

        for (int i = 0; i < transform.childCount; i++)
        {
            if (transform.GetChild(i).GetComponent<CardItemController>().model.Selected)
            {
                ls.Add(transform.GetChild(i).GetComponent<CardItemController>().model.Index);
            }
        }

        return ls;
    }

    internal List<CardVO> getSelectedCardVO() {
        List<CardVO> ls = new List<CardVO>();

        for (int i = 0; i < transform.childCount; i++)
        {
            if (transform.GetChild(i).GetComponent<CardItemController>().model.Selected)
            {
                ls.Add(transform.GetChild(i).GetComponent<CardItemController>().model.CardVO);
            }
        }

        return ls;
    }

    private void PlayerQt1BtnOnClick()
    {
        List<int> ls = getSelectedCard();
        String str = StrUtil.joinInt(",",ls);
        // An empty selection shows a tip instead of sending; PlayerNoQt1BtnOnClick sends "-1" in
        // place of indices.
        if (StrUtil.isNotBlank(str))
        {
            gamePlayService.qt231(str,() => { 
                Debug.Log("施舍成功");
                CancelOnClick();
            });
        }
        else { 
            TipsItem.Instance.show("请单击卡牌进行选择施舍");
        }
    }

    private void PlayerNoQt1BtnOnClick()
    {
        gamePlayService.qt231("-1", () => { 
            Debug.Log("不施舍成功");
            CancelOnClick();
        });
    }
}
