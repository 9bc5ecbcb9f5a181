/*
 * Turns each text frame from the server into game state changes. parse skips heartbeats, reads the
 * outer MsgInfo envelope, then branches on its type string. Each branch turns data back into text
 * with ToString and deserializes it into the matching model. Most branches hand the result to a
 * static Action that other code subscribes to; a few also write GlobalData or show a tip or notice
 * directly.
 */
using DG.Tweening;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// WS接收消息处理类
/// </summary>
public class DoWsMsgService
{
    /// <summary>
    /// Each hook is invoked with ?., so a message with no subscriber is dropped, and assigning with
    /// = replaces any earlier subscriber.
    /// </summary>
    public static Action<ChatMsg> dealWithChatMsg;

    public static Action<RoomObj> dealWithRoomObj;

    public static Action<CardMoveMsg> dealWithCardMoveMsg;

    public static Action<CardEditMsg> dealWithCardEditMsg;

    public static Action<List<GameOverVO>> dealWithGameOverMsg;

    public static Action<AttackPlayMsg> dealWithAttackPlayMsg;

    public static Action<PlayerExtraData> dealWithRoomTimerMsg;

    public static Action<String> dealWithRoomAttrChange;

    public static Action<List<UserVO>> dealWithIdleUserChange;

    public static Action<RoomInviteMsg> dealWithInviteInfoChange;

    public static Action<String> dealWithKickPlayerMsg;

    // 处理服务端发过来的消息
    internal void parse(string msg)
    {
        // Heartbeat frames are plain text rather than JSON, so they return before any parsing.
        if ("HEART_BEAT".Equals(msg))
        {
            Debug.Log("from server heart beating...");
            return;
        }
        Debug.Log("from server ：" + msg);

        MsgInfo msgInfo = null;

        // A malformed envelope is logged and leaves msgInfo null, so the frame is ignored;
        // exceptions inside a branch are not caught here.
        try
        {
            msgInfo = JsonConvert.DeserializeObject<MsgInfo>(msg);
        }
        catch (Exception e)
        {
            Debug.LogError("error: " + e.Message);
        }
        // Type strings not matched below are ignored without any log.
        if (msgInfo != null)
        {

            //房间信息
            if ("ROOM_OBJ".Equals(msgInfo.type))
            {
                // data is held as a parsed JSON token; ToString gives its JSON text back for the
                // second, typed deserialization.
                RoomObj roomObj = JsonConvert.DeserializeObject<RoomObj>(msgInfo.data.ToString());
                // GlobalData.ROOMOBJ is replaced before subscribers run, so handlers can read the
                // new room from either place.
                GlobalData.ROOMOBJ = roomObj;
                dealWithRoomObj?.Invoke(roomObj);
            }
            //打出卡牌
            else if ("ANIM_MOVE_CARD".Equals(msgInfo.type))
            {
                CardMoveMsg cardmoveMsg = JsonConvert.DeserializeObject<CardMoveMsg>(msgInfo.data.ToString());
                dealWithCardMoveMsg?.Invoke(cardmoveMsg);
            }
            else if ("ANIM_EDIT_CARD".Equals(msgInfo.type))
            {
                CardEditMsg cardeditMsg = JsonConvert.DeserializeObject<CardEditMsg>(msgInfo.data.ToString());
                dealWithCardEditMsg?.Invoke(cardeditMsg);
            }
            else if ("START_GAME".Equals(msgInfo.type))
            {
                //所有玩家准备完毕，正式开始游戏
                GamePlayAnim.StartGameAction();
            }
            else if ("GAME_OVER".Equals(msgInfo.type))
            {
                List<GameOverVO> gameover = JsonConvert.DeserializeObject<List<GameOverVO>>(msgInfo.data.ToString());
                dealWithGameOverMsg?.Invoke(gameover);

            }
            else if ("CHAT_MESSAGE".Equals(msgInfo.type))
            {
                ChatMsg chatMsg = JsonConvert.DeserializeObject<ChatMsg>(msgInfo.data.ToString());
                dealWithChatMsg?.Invoke(chatMsg);
            }
            else if ("ANIM_PLAYER_ATTACK".Equals(msgInfo.type))
            {
                AttackPlayMsg attackMsg = JsonConvert.DeserializeObject<AttackPlayMsg>(msgInfo.data.ToString());
                dealWithAttackPlayMsg?.Invoke(attackMsg);
            }
            else if ("ROOM_START_TIMER".Equals(msgInfo.type))
            {
                PlayerExtraData timerMsg = JsonConvert.DeserializeObject<PlayerExtraData>(msgInfo.data.ToString());
                dealWithRoomTimerMsg?.Invoke(timerMsg);
            }
            else if ("ROOM_ATTR_CHANGE".Equals(msgInfo.type))
            {
                // ROOM_ATTR_CHANGE, SOUND_TALK_CONFIG and KICK_PLAYER pass data on as plain text
                // with no typed model.
                dealWithRoomAttrChange?.Invoke(msgInfo.data.ToString());
            }
            else if ("ROOMTEST".Equals(msgInfo.type))
            {
                TipsItem.Instance.show(msgInfo.data.ToString());
            }
            else if ("USERVO".Equals(msgInfo.type))
            {
                GlobalData.USERVO = JsonConvert.DeserializeObject<UserVO>(msgInfo.data.ToString());
            }
            else if ("TXPOSITION".Equals(msgInfo.type))
            {
                TipsItem.Instance.show("通行被随机放回至第1张与第" + msgInfo.data.ToString() + "张之间");
            }
            else if ("SOUND_TALK_CONFIG".Equals(msgInfo.type))
            {
                SoundTalkConfig.play(msgInfo.data.ToString());
            }
            else if ("IDLE_USER".Equals(msgInfo.type))
            {
                // The idle-user list is stored globally first, and the same list object is then
                // passed to subscribers.
                GlobalData.IDLE_USER = JsonConvert.DeserializeObject<List<UserVO>>(msgInfo.data.ToString());
                dealWithIdleUserChange?.Invoke(GlobalData.IDLE_USER); 

            }
            else if ("INVITE_INFO".Equals(msgInfo.type))
            {
                RoomInviteMsg invite = JsonConvert.DeserializeObject<RoomInviteMsg>(msgInfo.data.ToString());
                // invite.from must be present. Accepting calls roomItemOnClickAction with the room
                // number; declining only hides the notice.
                NoticeItem.Instance.show(invite.from.name + "邀请你一起游戏，去吗？", ()=> {
                    RoomListView.roomItemOnClickAction(invite.roomNo);
                });

            }
            else if ("KICK_PLAYER".Equals(msgInfo.type))
            {
                dealWithKickPlayerMsg?.Invoke(msgInfo.data.ToString());

            }
        }

    }



}
