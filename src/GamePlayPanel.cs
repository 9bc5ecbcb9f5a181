/*
 * Drives the play screen from room pushes. Awake subscribes to the websocket service's events and
 * to the shared model and builds four hidden sub-panels under this panel; OnDestroy removes the
 * same handlers. init resets the model, runs the static ViewInit hook, then passes the stored
 * GlobalData.ROOMOBJ through the same delegate live pushes use. dealWithRoomObj copies the room
 * into the model, assigning most properties only when they differ, so their callbacks fire on real
 * changes; the player list is reassigned on every push.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using UnityEngine;

public class GamePlayPanel : BasePanel
{
    public PutTxPanelView putTxPanelView;

    public static Action ViewInit;

    public OnlineUserListView onlineUserListView;

    GamePlayModel model = GamePlayModel.Instance;
    /// <summary>
    /// Handlers are attached once per panel instance and detached when it is destroyed.
    /// </summary>
    private void Awake() {
        //房间通讯推送消息方法监听
        DoWsMsgService.dealWithRoomObj += dealWithRoomObj;
        DoWsMsgService.dealWithGameOverMsg += dealWithGameOverMsg;
        DoWsMsgService.dealWithKickPlayerMsg += dealWithKickPlayerMsg;
        // If putTxPanelView is unassigned when Awake runs, reading its method here throws
        // NullReferenceException.
        model.PlayerStatusOnChange += putTxPanelView.PlayerStatusOnChange;
        model.RoomStatusOnChange += RoomStatusOnChange;
        //预加载panel 提高速度
        GamePlayYzPanel gamePlayYzPanel = UIManager.Instance.instantiate("panels/GamePlaySubPanels/GamePlayYzPanel").GetComponent<GamePlayYzPanel>();
        gamePlayYzPanel.transform.SetParent(this.transform);
        gamePlayYzPanel.gameObject.SetActive(false);

        SelectCardPanel selectCardPanel = UIManager.Instance.instantiate("panels/GamePlaySubPanels/SelectCardPanel").GetComponent<SelectCardPanel>();
        selectCardPanel.transform.SetParent(this.transform);
        selectCardPanel.gameObject.SetActive(false);

        GamePlayYlPanel gamePlayYlPanel = UIManager.Instance.instantiate("panels/GamePlaySubPanels/GamePlayYlPanel").GetComponent<GamePlayYlPanel>();

        gamePlayYlPanel.transform.SetParent(this.transform);
        gamePlayYlPanel.gameObject.SetActive(false);

        GameOverPanel gameOverPanel = UIManager.Instance.instantiate("panels/GamePlaySubPanels/GameOverPanel").GetComponent<GameOverPanel>();

        gameOverPanel.transform.SetParent(this.transform);
        gameOverPanel.gameObject.SetActive(false);
    }

    private void OnDestroy() {
        DoWsMsgService.dealWithRoomObj -= dealWithRoomObj;
        DoWsMsgService.dealWithGameOverMsg -= dealWithGameOverMsg;
        DoWsMsgService.dealWithKickPlayerMsg -= dealWithKickPlayerMsg;
        model.PlayerStatusOnChange -= putTxPanelView.PlayerStatusOnChange;
        model.RoomStatusOnChange -= RoomStatusOnChange;
    }

    private void dealWithKickPlayerMsg(string obj) {
        // Pops the top panel off UIManager before the tip is shown.
        UIManager.Instance.PopPanel();
        TipsItem.Instance.show("您被房主踢出房间");        
    }

    private void dealWithGameOverMsg(List<GameOverVO> obj) {  
        GameOverPanel.Instance.show(obj);
    }

    private void RoomStatusOnChange(GamePlayModel obj) {
        // Statuses 1 and 3 stop all player timers; other statuses leave them running.
        if(obj.RoomStatus==3||obj.RoomStatus==1) {
            PlayerListController.CloseAllTimer();
        }
    }

    public override void OnEnter() {
        base.OnEnter();
        GamePlayYzPanel.Instance.gameObject.SetActive(false);
        SelectCardPanel.Instance.gameObject.SetActive(false);
        GamePlayYlPanel.Instance.gameObject.SetActive(false);
        GameOverPanel.Instance.gameObject.SetActive(false);

        // Called directly so timers are stopped on entry even when the status has not changed and
        // no callback fired.
        RoomStatusOnChange(model);
        onlineUserListView.refreshList(null);
    }

    public override void init() {
        Debug.Log("房间初始化。。。。。");
        model.init();
        if(ViewInit != null) {
            ViewInit();
        }
        // Invokes the event delegate, so every subscriber runs, not only this panel, and it throws
        // if nothing is subscribed. Because model.init just ran, most values differ: Limit is 0,
        // so a room with limit 4 is written and LimitOnChange fires.
        DoWsMsgService.dealWithRoomObj(GlobalData.ROOMOBJ);
    }

    private void dealWithRoomObj(RoomObj obj) {
        // The online user list is hidden while the room status is 2 and shown otherwise.
        onlineUserListView.gameObject.SetActive((obj.status != 2));
        if ( obj.no != model.No ) {
            model.No = obj.no;
        }
        if ( obj.name != model.Name ) {
            model.Name = obj.name;
        }
        if ( !obj.status.Equals( model.RoomStatus ) ) {
            model.RoomStatus = obj.status;
        }

        bool isOwner = GlobalData.USERVO.wsid.Equals( obj.owner.wsid );
        if(isOwner != model.IsOwner) {
            model.IsOwner = isOwner;
        }
        // A new current player writes its email, no current player clears a non-null email, and an
        // unchanged email assigns nothing.
        if ( obj.curPlayer!=null && !obj.curPlayer.userVO.email.Equals( model.CurPlayerEmail ) ) {
            model.CurPlayerEmail = obj.curPlayer.userVO.email;
        }else if ( obj.curPlayer == null && model.CurPlayerEmail != null ) {
            model.CurPlayerEmail = null;
        }
        if ( !obj.seq.Equals( model.Seq ) ) {
            model.Seq = obj.seq;
        }
        if ( !obj.degree.Equals( model.Degree ) ) {
            model.Degree = obj.degree;
        }
        if ( !obj.limit.Equals( model.Limit ) ) {
            model.Limit = obj.limit;
        }
        if ( !obj.bottom.Equals( model.Bottom ) ) {
            model.Bottom = obj.bottom;
        }
        // A card list is swapped in only when its length changes; a push of the same length keeps
        // the model's list.
        if ( obj.cardList1.Count != model.CardList1.Count ) {
            model.CardList1 = obj.cardList1;           
        }

        if ( obj.cardList2.Count != model.CardList2.Count ) {
            model.CardList2 = obj.cardList2;          
        }

        if ( obj.cardList3.Count != model.CardList3.Count ) {
            model.CardList3 = obj.cardList3;
        }
        // List 2 is also compared by its first card: model [A,B] and push [C,B] have equal counts,
        // but the codes differ, so the new list is assigned and CardList2OnChange fires.
        if ( obj.cardList2.Count > 0 && model.CardList2.Count> 0)
        {
            if ( !obj.cardList2[0].code.Equals( model.CardList2[0].code ) ) {
                model.CardList2 = obj.cardList2;
            }
        }

        

        model.PlayerList = obj.playerList;

        

    }

    public override void OnExit() {
        base.OnExit();
        // Leaving the panel stops the background music held by SoundConfig.
        SoundConfig.Instance.bgm.Stop();
    }

}
