/*
 * Maps a button number to a position in the room's cardList1 and asks the server to remove that
 * card. On reply it removes the returned index from HandCardModel. The panel is shown only while
 * the player status is 298.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class PutTxPanelView : MonoBehaviour {

    public Button btn1;
    public Button btn2;
    public Button btn3;
    public Button btn4;
    public Button btn5;
    public Button btn6;
    public Button btn7;

    public Action<int> putTxTo;
    GamePlayService gamePlayService = new GamePlayService();
    public void BtnOnClick(int num) {
        Debug.Log(num);
        int size = GlobalData.ROOMOBJ.cardList1.Count;
        int idx = -1;
        // 999 picks at random, positive numbers count from the front (1 is index 0) and negative
        // ones from the back: with 5 cards, -1 gives index 4. 0 or any position out of range shows
        // a tip instead.
        if (num == 999) {
            idx = UnityEngine.Random.Range(0, size);
        }else if (num > 0) {
            idx = num - 1;
        }else if (num < 0) {
            idx = size +num;
        }
        if(idx < 0 || idx > size - 1) {
            TipsItem.Instance.show("请根据当前底牌个数选择正确的序号");
            return;
        }
        
        gamePlayService.removeTX(idx,(res) => {
            int index = Int32.Parse(res.ToString());
            //从id列表中移除
            HandCardModel.Instance.removeCardVO(index);
        });
    }

    internal void PlayerStatusOnChange(GamePlayModel obj)
    {
        gameObject.SetActive(298 == obj.PlayerStatus);
    }
}
