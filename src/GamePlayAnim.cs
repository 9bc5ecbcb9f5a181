/*
 * Turns server messages and game events into visual effects. Each card-move message spawns one
 * AnimCardPlay per card, and each attack message spawns one AnimAttackPlay. The three static
 * actions spawn the my-turn, start-game or screen effect, and the last two also play a sound.
 * Every spawned object is parented here, and the card items get their data from fields set right
 * after instantiation, before their Start reads them.
 */
using DG.Tweening;
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Starts inactive and only hosts the animation and effect prefabs that it parents under itself.
/// The handlers are subscribed in Awake and removed in OnDestroy.
/// </summary>
public class GamePlayAnim : MonoBehaviour {

    public static Action AnimTxAction;
    public static Action StartGameAction;
    public static Action MyTurnAction;
    void Awake()
    {
        this.gameObject.SetActive(false);
        DoWsMsgService.dealWithCardMoveMsg += dealWithCardMoveMsg;
        DoWsMsgService.dealWithAttackPlayMsg += dealWithAttackPlayMsg;
        GamePlayAnim.AnimTxAction += animTxAction;
        GamePlayAnim.StartGameAction += startGameAction;
        GamePlayAnim.MyTurnAction += myTurnAction;

    }

    void OnDestroy()
    {
        DoWsMsgService.dealWithCardMoveMsg -= dealWithCardMoveMsg;
        DoWsMsgService.dealWithAttackPlayMsg -= dealWithAttackPlayMsg;
        GamePlayAnim.AnimTxAction -= animTxAction;
        GamePlayAnim.StartGameAction -= startGameAction;
        GamePlayAnim.MyTurnAction -= myTurnAction;
    }

    private void myTurnAction()
    {
        GameObject game = UIManager.Instance.instantiate("items/effect/MyTurnEff");
        game.transform.SetParent(transform);
    }

    private void startGameAction()
    {
        GameObject game = UIManager.Instance.instantiate("items/effect/PlayPanelStartEff");
        game.transform.SetParent(transform);
        SoundConfig.playMusic(SoundConfig.Instance.StartGame);
        // Starting the game also starts the background music through BgmButtonItem.
        BgmButtonItem.Instance.startBgm();
    }

  

    private void animTxAction()
    {
        GameObject game = UIManager.Instance.instantiate("items/effect/ScreenEff");
        game.transform.SetParent(transform);
        SoundConfig.playMusic(SoundConfig.Instance.DrawTX);
}

    private void dealWithCardMoveMsg(CardMoveMsg obj)
    {
        // Cards are not spawned together: card i starts after 0.2 × i seconds, so three cards
        // leave at 0, 0.2 and 0.4 s.
        for (int i = 0; i < obj.cardList.Count; i++)
        {
            StartCoroutine(doMoveCard(obj, i));
        }
    }

    IEnumerator doMoveCard(CardMoveMsg obj,int i)
    {
        yield return new WaitForSeconds(0.2f* i);
        GameObject game = UIManager.Instance.instantiate("items/CardPlayItem");
        AnimCardPlay cardPlay = game.GetComponent<AnimCardPlay>();
        // All cards of one message share from, to and fromStatus; only the code differs between
        // them.
        cardPlay.code = obj.cardList[i].code;
        cardPlay.from = obj.from;
        cardPlay.to = obj.to;
        cardPlay.fromStatus = obj.fromStatus;
        game.transform.SetParent(transform);
        Debug.Log("移动卡牌：" + cardPlay.code);
    }

    private void dealWithAttackPlayMsg(AttackPlayMsg msg)
    {
        GameObject game = UIManager.Instance.instantiate("items/AttackPlayItem");
        AnimAttackPlay attackPlay = game.GetComponent<AnimAttackPlay>();
        // The attack item receives one code and one from/to pair per message, unlike the per-card
        // loop for card moves.
        attackPlay.code = msg.code;
        attackPlay.from = msg.from;
        attackPlay.to = msg.to;
        game.transform.SetParent(transform);
    }

}
