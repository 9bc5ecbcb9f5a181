/*
 * Keeps the seat views in step with GamePlayModel's player list. On each list change it finds the
 * local player by email and puts it in the last seat. It then fills the other seats with players
 * listed after the local one, followed by those before, and marks leftover seats empty and open or
 * closed by the room limit. It also rebuilds GlobalData.PLAYER_INDEX_MAP and BorderSubUtil's seat
 * references, and through the static CloseAllTimer resets every seat's timer.
 */
using Assets.Scripts.Model.Request;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class PlayerListController : MonoBehaviour
{
    private PlayerListView view;
    private GamePlayModel model = GamePlayModel.Instance;
    public static Action CloseAllTimer;
    private void Awake()
    {
        view = this.transform.GetComponent<PlayerListView>();
        model.PlayerListOnChange += PlayerListOnChange;
        model.LimitOnChange += view.LimitOnChange;
        
        model.ViewInit += view.ViewInit;

        // CloseAllTimer is static, so the matching removal in OnDestroy is what keeps a destroyed
        // controller from staying subscribed.
        CloseAllTimer += closeAllTimer;
    }

    private void OnDestroy()
    {
        model.PlayerListOnChange -= PlayerListOnChange;
        model.LimitOnChange -= view.LimitOnChange;
        model.ViewInit -= view.ViewInit;
        CloseAllTimer -= closeAllTimer;
    }

    private void closeAllTimer()
    {
        GameObject[] playerViewArr = view.getPlayerList();
        for (int i = 0; i < playerViewArr.Length; i++)
        {
            var playerController = playerViewArr[i].GetComponent<PlayerItemController>();
            if (playerController.timerCor!=null) {
                  StopCoroutine(playerController.timerCor);
            }
            // -1 hides each seat's timer and mask.
            playerViewArr[i].GetComponent<PlayerItemView>().setTimerSeconds(-1);
        }
    }

    internal void PlayerListOnChange(GamePlayModel obj)
    {
        GameObject[] playerViewArr = view.getPlayerList();
        // The last child seat is always reserved for the local player.
        PlayerItemModel myModel = playerViewArr[playerViewArr.Length - 1].GetComponent<PlayerItemModel>();
        int myIdx = -1;
        List<int> arrIndxList = new List<int>();
        List<int> closeIndxList = new List<int>();
        GlobalData.PLAYER_INDEX_MAP = new Dictionary<string, int>();

        for (int i = 0; i < obj.PlayerList.Count; i++)
        {
            PlayerVO play = obj.PlayerList[i];
            if (GlobalData.USERVO.email.Equals(play.userVO.email))
            {
                myModel.setPlayer(play);
                BorderSubUtil.curPlayerView = myModel.GetComponent<PlayerItemView>();
                BorderSubUtil.curPlayerView.addGtlButton();
                GlobalData.PLAYER_INDEX_MAP[play.userVO.wsid] = playerViewArr.Length - 1;
                myIdx = i;
                if (myModel.Status != model.PlayerStatus)
                {
                    model.PlayerStatus = myModel.Status;
                }
                // Hand cards are replaced when the count or the cards differ.
                if (myModel.CardNum != model.HandCardList.Count || !play.cardList.Select(c => c.code).SequenceEqual(model.HandCardList.Select(c => c.code)))
                {
                    model.HandCardList = play.cardList;
                }
            }
            else if (myIdx > -1)
            {
                arrIndxList.Add(i);
            }
            else
            {
                closeIndxList.Add(i);
            }
        }
        // Example with players [A, B, Me, C, D]: arrIndxList gets 3, 4 and closeIndxList gets 0,
        // 1, so seats 0 to 3 show C, D, A, B and Me sits in the last seat.
        arrIndxList.AddRange(closeIndxList);


        BorderSubUtil.playerBorderList = new List<PlayerItemView>();
        for (int i = 0; i < arrIndxList.Count; i++)
        {
            PlayerVO play = obj.PlayerList[arrIndxList[i]];
            PlayerItemView playerView= playerViewArr[i].GetComponent<PlayerItemView>();
            playerView.addGtlButton();
            // This local model is the seat's PlayerItemModel, hiding the GamePlayModel field of
            // the same name.
            PlayerItemModel model = playerViewArr[i].GetComponent<PlayerItemModel>();
            Debug.Log(JsonUtility.ToJson(play));
            Debug.Log("otherPlayer" + model);
            model.setPlayer(play);
            // Seats whose status is 300 are left out of BorderSubUtil.playerBorderList.
            if (model.Status != 300) {
                BorderSubUtil.playerBorderList.Add(playerView);
            }
            GlobalData.PLAYER_INDEX_MAP[play.userVO.wsid]=i;
        }

        // Leftover seats other than the last are emptied; seat i is open when i + 1 is below
        // Limit, e.g. Limit 4 opens seats 0 to 2 and closes seat 3 onward.
        for (int i = arrIndxList.Count; i < playerViewArr.Length - 1; i++)
        {
            playerViewArr[i].GetComponent<PlayerItemModel>().setOpen(i + 1 < obj.Limit);
        }

    }
}
