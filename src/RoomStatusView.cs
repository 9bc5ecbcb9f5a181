/*
 * Updates the room's status bar from GamePlayModel changes. RoomStatusOnChange sets the start,
 * ready and cancel buttons by ownership and status, and RoomSeqOnChange turns the sequence marker.
 * RoomDegreeOnChange draws the degree as up to two coloured digit sprites, and RoomBottomOnChange
 * toggles the mode text. setAiNum forwards the dropdown value to SetAiNum.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class RoomStatusView : XView
{
    public Transform sequence;
    public Transform degree;
    public Button btnReady;
    public Button btnReadyCancel;
    public Button btnStartGame;
    public Button btnExitGame;

    public Text modeText;
    public Dropdown aiDropdown;

    public Action<int> SetAiNum;
    private void Awake() {
    }

    internal override void ViewInit()
    {

    }

    public void setAiNum() {
        Debug.Log(aiDropdown.value);
        SetAiNum(aiDropdown.value);
    }

    internal void RoomStatusOnChange(GamePlayModel model)
    {
        // Only the owner sees the start button, and only in room status 1. Other players see ready
        // at player status 0 and cancel at status 1.
        btnStartGame.gameObject.SetActive(model.IsOwner && model.RoomStatus == 1); 
        btnReady.gameObject.SetActive(!model.IsOwner && model.PlayerStatus == 0); 
        btnReadyCancel.gameObject.SetActive(!model.IsOwner && 1 == model.PlayerStatus); 
        degree.gameObject.SetActive(model.RoomStatus == 2);
        sequence.gameObject.SetActive(model.RoomStatus == 2);
        // In room status 2 the exit button's tween is stopped; in any other status it plays.
        if (model.RoomStatus == 2) {
            btnExitGame.GetComponent<DOTweenAnimation>().DOKill();
        }else {
            btnExitGame.GetComponent<DOTweenAnimation>().DOPlay();
        }
    }

    internal void RoomSeqOnChange(GamePlayModel model)
    {
        Debug.Log("游戏顺序："+ model.Seq);
        // Seq 0 turns the marker 180 degrees around Y in 0.2 seconds; any other value turns it
        // back to 0.
        if (model.Seq == 0) {           
            sequence.DORotateQuaternion(Quaternion.Euler(0,180,0), 0.2f);           
        }else {
            sequence.DORotateQuaternion(Quaternion.Euler(0, 0, 0), 0.2f);
        }
    }

    internal void RoomDegreeOnChange(GamePlayModel model)
    {
        Color col = Color.green;
        // Degree 1 is white, values up to 3 are yellow and values above 3 are red.
        if(model.Degree == 1) {
            col = Color.white;
        }else if (model.Degree <= 3) {
            col = Color.yellow;
        }else if (model.Degree > 3) {
            col = Color.red;
        }
        string k = model.Degree + "";
        
        if (k.Length < 1)
            return;
        // Only the first two characters are drawn: 12 gives the digits 1 and 2, 7 gives 7 with the
        // second image hidden, and 123 is drawn as 12.
        k = k.Length == 1 ? k : k.Substring(0, 2);
        string first = k;
        string second = null;
        if (k.Length == 2) {
            first = k.Substring(0, 1);
            second = k.Substring(1, 1);
        }
        Transform firstGo = degree.GetChild(0).GetChild(0);
        Transform secondGo = degree.GetChild(0).GetChild(1);
        firstGo.gameObject.SetActive(first != null);
        secondGo.gameObject.SetActive(second != null);
        firstGo.GetComponent<Image>().sprite = UIManager.Instance.loadNumSprite(first);
        secondGo.GetComponent<Image>().sprite = UIManager.Instance.loadNumSprite(second);
        firstGo.GetComponent<Image>().color = col;
        secondGo.GetComponent<Image>().color = col;
        Debug.Log("degree count :"+ first+","+ second);
    }

    internal void RoomBottomOnChange(GamePlayModel model)
    {
        Debug.Log("房间抽底："+model.Bottom);
        modeText.gameObject.SetActive(model.Bottom == 1);
    }
}
