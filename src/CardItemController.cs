/*
 * Backs one hand card. Awake creates its CardItemModel, feeds the model's changes to CardItemView,
 * and turns the view's reorder and play requests into GamePlayService calls. Setting the model's
 * From runs FromOnChange, which maps the key to FromPos and so moves the view.
 */
using System;
using UnityEngine;

public class CardItemController : MonoBehaviour {

    public HandCardController parent;
    public CardItemModel model;
    public CardItemView view;
    private GamePlayModel gameModel = GamePlayModel.Instance;
    private GamePlayService gamePlayService = new GamePlayService();
    void Awake () {
        this.model = new CardItemModel();
        this.view = this.GetComponent<CardItemView>();
        this.model.CardVOOnChange += view.CardVOOnChange;
        this.model.FromPosOnChange += view.FromPosOnChange;
        this.model.StayPosOnChange += view.StayPosOnChange;
        this.model.FromOnChange += this.FromOnChange;
        view.OrderOnChange += this.OrderOnChange;    
        view.PlayCard += this.PlayCard;

    }

    void OrderOnChange(String obj)
    {
        Debug.Log("排序：" + obj);
        gamePlayService.changeOrder(obj);
    }

    void PlayCard(CardItemView obj,int toPlayerIndex, Action success, Action error)
    {
        // The player status picks the server call: turn end discards, 211 judges, 241 plays at the
        // chosen player, and 201, 299 or 281 also play but refuse an unused CP card. Any other
        // status shows a tip and calls error directly; every other branch hands success and error
        // on to the service.
        if (gameModel.PlayerStatus == StatusConfig.PLAYER_TURN_END)
        {
            gamePlayService.removeCard(this.model.Index,success,error);
            return;
        }else if (gameModel.PlayerStatus == 211 )
        {
            gamePlayService.judge(this.model.Index, success, error);
            return;
        }
        else if (gameModel.PlayerStatus == 241)
        {
            // toPlayerIndex is turned into that player's wsid, which the service takes as the
            // target.
            string wsid = GlobalData.getPlayerWsid(toPlayerIndex);
            gamePlayService.playCard(this.model.Index, wsid, success, error);
            return;
        } else if (gameModel.PlayerStatus == 201 || gameModel.PlayerStatus == 299 || gameModel.PlayerStatus == 281)
        {
            // The refusal applies only to a CP card with status 0; such a card gets a tip and
            // error without reaching the server.
            if (this.model.CardVO.code.Equals("CP") && this.model.CardVO.status == 0)
            {
                TipsItem.Instance.show("裁判不能在出牌阶段使用");
                error();
                return;
            }
            string wsid = GlobalData.getPlayerWsid(toPlayerIndex);
            gamePlayService.playCard(this.model.Index, wsid, delegate () {
                success();
            }, error);
            return;
        }
        else
        {
            TipsItem.Instance.show("还没到出牌阶段");
            error();
        }
    }

    void FromOnChange(CardItemModel obj)
    {
        this.model.FromPos = PositionHandData.getPos(obj.From);
    }



}
