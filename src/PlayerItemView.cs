/*
 * Draws one player seat (name, identity badge, life, card counts, status sprite, timer and action
 * buttons), each part redrawn by a handler that receives the changed PlayerItemModel or
 * GamePlayModel. Awake wires the seat's buttons to PlayerBtnOnClick, infoBtnAction and
 * kickBtnAction, which must be assigned before any click, then ViewInit hides nearly everything.
 * The open-seat widgets are toggled by both IdentityOnChange and OpenOnChange, so whichever runs
 * last decides what shows.
 */
using DG.Tweening;
using System;
using UnityEngine;
using UnityEngine.UI;

public class PlayerItemView : XView
{
    public PlayerListView parent;
    public Text nickname;
    public Text waitingTips;
    public Text closeSeatTips;
    public Button closeSeatBtn;
    public Button openSeatBtn;
    public Text offlineTxt;
    public Button kickPlayer;
    public Image countCardBG;
    public GameObject fyObj;
    public GameObject myObj;
    public Image playerState;
    public GameObject identity;
    public Transform skill;
    public Image life;
    public GameObject border;
    public GameObject lifeBorder;
    public GameObject ActiveBorder;
    public GameObject skillDesc;
    public GameObject timer;
    public Image timerMask;
    public PopTalkComp popTalk;
    public Button aiOption;

    public Button infoBtn;
    public Button kickBtn;

    public Button btn233;
    public Button btn222;
    public Button btn227;
    public Button btn253;

    public Action<string> PlayerBtnOnClick;
    public Action AiOptionOnClick;
    public Action infoBtnAction;
    public Action kickBtnAction;
    public Action playerOnHoldAction;
   private Vector2 startPos;
    public Coroutine playerStatusCoroutine;
    public static Coroutine playerNoJudgeCoroutine;


    private void Awake()
    {
        parent = this.transform.parent.GetComponent<PlayerListView>();
        // Resting anchor of the status sprite; StatusOnChange slides the sprite between 50 units
        // above this point and the point itself.
        startPos = playerState.GetComponent<RectTransform>().anchoredPosition;
        onClickPlayerBtn();
        ViewInit();
    }
   
    /// <summary>
    /// Adds the hold component only when missing and clears its listeners before adding one, so
    /// calling this on every list refresh leaves a single hold handler.
    /// </summary>
    internal void addGtlButton() {
        GtlButton gtlButton=this.gameObject.GetComponent<GtlButton>();
        if (gtlButton==null) {
           gtlButton= this.gameObject.AddComponent<GtlButton>();
        }
        gtlButton.onHold.RemoveAllListeners();
        gtlButton.onHold.AddListener(()=> { playerOnHoldAction(); });
    }

    internal override void ViewInit()
    {
        nickname.gameObject.SetActive(false);
        waitingTips.gameObject.SetActive(false);
        closeSeatTips.gameObject.SetActive(false);
        closeSeatBtn.gameObject.SetActive(false);
        openSeatBtn.gameObject.SetActive(false);
        kickPlayer.gameObject.SetActive(false);
        countCardBG.gameObject.SetActive(false);
        fyObj.gameObject.SetActive(false);
        myObj.gameObject.SetActive(false);
        playerState.gameObject.SetActive(false);
        identity.gameObject.SetActive(false);
        skill.gameObject.SetActive(false);
        skillDesc.SetActive(false);
        life.gameObject.SetActive(false);
        kickPlayer.transform.parent.gameObject.SetActive(false);
        popTalk.gameObject.SetActive(false);
        kickBtn.transform.parent.gameObject.SetActive(false);
        closeBtnGroup();
    }

    /// <summary>
    /// The local player's own seat never shows the AI toggle; other seats show it only at status 0
    /// or 1, with child 0 visible when Ai is true and child 1 when it is false.
    /// </summary>
    internal void AiOnChange(PlayerItemModel obj)
    {
        if (obj.Wsid.Equals(GlobalData.USERVO.wsid))
        {
            aiOption.gameObject.SetActive(false);
        }
        else if (obj.Status == 0 || obj.Status == 1){
            aiOption.gameObject.SetActive(true);
            aiOption.transform.GetChild(0).gameObject.SetActive(obj.Ai);
            aiOption.transform.GetChild(1).gameObject.SetActive(!obj.Ai);
        }
        else{
            aiOption.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Called once from Awake; each click forwards a fixed key such as "skill" or "btn233" to
    /// PlayerBtnOnClick, and holding the skill icon shows its description until the pointer is
    /// released.
    /// </summary>
    private void onClickPlayerBtn() {
        skill.GetComponent<GtlButton>().onClick.AddListener(() =>  { this.PlayerBtnOnClick("skill");});
        skill.GetComponent<GtlButton>().onHold.AddListener(() => {skillDesc.SetActive(true);});
        skill.GetComponent<GtlButton>().onPointerUp.AddListener(() => {skillDesc.SetActive(false);});
        btn233.onClick.AddListener(()=> {this.PlayerBtnOnClick("btn233"); });
        btn222.onClick.AddListener(()=> {this.PlayerBtnOnClick("btn222"); });
        btn227.onClick.AddListener(()=> {this.PlayerBtnOnClick("btn227"); });
        btn253.onClick.AddListener(()=> {this.PlayerBtnOnClick("btn253"); });
        infoBtn.onClick.AddListener(()=> {this.infoBtnAction(); });
        kickBtn.onClick.AddListener(()=> {this.kickBtnAction(); });
        life.GetComponent<Button>().onClick.AddListener(() =>  { this.PlayerBtnOnClick("life");});
    }

    internal void closeBtnGroup() { 
            btn233.gameObject.SetActive(false);
            btn222.gameObject.SetActive(false);
            btn227.gameObject.SetActive(false);
            btn253.gameObject.SetActive(false);
    }

    /// <summary>
    /// Each group button shows only for its matching PlayerStatus, with 253 and 254 both showing
    /// btn253; any other value hides all four.
    /// </summary>
    internal void PlayerStatusOnChange(GamePlayModel obj,PlayerItemModel model)
    {
        Debug.Log("玩家状态：" + model.Wsid + " , " + model.Identity + "," + obj.PlayerStatus);
        btn233.gameObject.SetActive(obj.PlayerStatus==233);
        btn222.gameObject.SetActive(obj.PlayerStatus==222);
        btn227.gameObject.SetActive(obj.PlayerStatus==227);
        btn253.gameObject.SetActive((obj.PlayerStatus==253 || obj.PlayerStatus==254));
    }

    internal void StatusOnChange(PlayerItemModel obj)
    {
        // A change stops this seat's own pending hide.
        if (playerStatusCoroutine != null)
        {
            StopCoroutine(playerStatusCoroutine);
        }
        // A status with a sprite is set 50 units up and fully transparent, then fades in and
        // slides down over 1 second. A status without one fades and slides out over 1 second, and
        // a coroutine hides the object after that second; this is skipped when the sprite is
        // already hidden.
        Sprite sp = PlayerStatusConfig.get(obj.Status);
        if (sp != null)
        {
            playerState.gameObject.SetActive(true);
            playerState.rectTransform.DOAnchorPosY(startPos.y + 50, 0);
            playerState.DOFade(0, 0);
            playerState.sprite = sp;
            playerState.DOFade(1, 1);
            playerState.rectTransform.DOAnchorPosY(startPos.y, 1);
       
        }
        else{
            if (playerState.gameObject.activeInHierarchy)
            {
                playerState.DOFade(0, 1);
                playerState.rectTransform.DOAnchorPosY(startPos.y + 50, 1);
                playerStatusCoroutine=StartCoroutine(GameObjectUtil.doWait(() => { playerState.gameObject.SetActive(false); }, 1));
            }
        }
        // Status 211 shakes the whole seat for 2 seconds; 299 and 300 play the DrawTX sound.
        if (obj.Status == 211)
        {
            this.transform.DOShakePosition(2, 5, 10, 90);
        }
        ActiveBorder.SetActive(PlayerStatusConfig.isActiveStatus(obj.Status));
        if (obj.Status == 299 || obj.Status == 300)
        {
            SoundConfig.playMusic(SoundConfig.Instance.DrawTX);
        }
        if (obj.Status == 300)
        {
            GamePlayAnim.AnimTxAction();
        }
    }

    internal void SkillOnChange(PlayerItemModel obj)
    {
        closeBtnGroup();
        // A positive skill value tints the icon white, zero or below grey; the group buttons are
        // closed first.
        Color col = obj.Skill>0? Color.white: Color.grey;
        skill.GetComponent<Image>().color=col;
    }
    internal void RoomStatusOnChange(GamePlayModel obj)
    {
        // Card count, life and skill widgets appear only while RoomStatus is 2.
        countCardBG.gameObject.SetActive(obj.RoomStatus == 2);
        life.gameObject.SetActive(obj.RoomStatus == 2);
        skill.gameObject.SetActive(obj.RoomStatus == 2);
    }

    internal void PlayerNameOnChange(PlayerItemModel obj)
    {
        // Shown for any non-null name, with a fixed prefix tag when IsOwner is true.
        nickname.gameObject.SetActive(obj.PlayerName!=null);
        if (obj.PlayerName != null) {
             nickname.text = (obj.IsOwner ?"[房主]":"") + obj.PlayerName ;
        }
        Debug.Log(">>>>>"+obj.Open + " : "+ obj.PlayerName);
        // The empty-seat border depends on both Open and the name, so it is recomputed here as
        // well as in OpenOnChange.
        border.gameObject.SetActive(obj.Open && StrUtil.isBlank(obj.PlayerName));
    }

    internal void IdentityOnChange(PlayerItemModel obj)
    {
        identity.gameObject.SetActive(obj.Identity!=null);
        kickPlayer.transform.parent.gameObject.SetActive(obj.Identity != null);
        if (obj.Identity!=null) {
            // Only the badge child whose GameObject name equals Identity stays visible; if none
            // match, all of them hide.
            for (int i = 0; i < identity.transform.childCount; i++)
            {
                Transform child = identity.transform.GetChild(i);
                bool flag = child.gameObject.name.Equals(obj.Identity);
                child.gameObject.SetActive(flag);
            }
            waitingTips.gameObject.SetActive(false);
            closeSeatBtn.gameObject.SetActive(false);
            closeSeatTips.gameObject.SetActive(false);
            openSeatBtn.gameObject.SetActive(false);

            // GlobalData.dictMap must hold a key for every Identity value; desc fills the skill
            // label and extra fills the hold-to-show description, each empty when null.
            skill.GetChild(0).GetComponent<Text>().text = GlobalData.dictMap[obj.Identity].desc ?? "";
            skillDesc.transform.GetChild(0).GetComponent<Text>().text = GlobalData.dictMap[obj.Identity].extra ?? "";
       }
    }

    internal void LifeOnChange(PlayerItemModel obj)
    {
        // At zero life the icon fades out and shakes over 2 seconds, then hides, keeping the old
        // number; any other value fades the icon in over 2 seconds and writes the number.
        if (obj.Life==0) {
            life.DOFade(1, 0);
            life.DOFade(0, 2).OnComplete(()=> { life.gameObject.SetActive(false); });
            life.transform.DOShakeScale(2, 0.4f, 10, 90);
            return;
        }
        life.DOFade(0, 0);
        life.DOFade(1, 2);
        life.transform.GetChild(0).GetComponent<Text>().text = obj.Life+"";
        Debug.Log("设置用户生命值:"+ obj.PlayerName +":"+ obj.Life + "");
    }

    internal void CardNumOnChange(PlayerItemModel obj)
    {
        // With FyCount 3 and CardNum 10 the counter reads 7; with FyCount 0 it shows CardNum
        // unchanged.
        this.fyObj.SetActive(obj.FyCount > 0) ;
        this.myObj.SetActive(obj.MyCount > 0) ;
        if (obj.FyCount > 0) {
            this.countCardBG.transform.GetChild(0).GetComponent<Text>().text = (obj.CardNum - obj.FyCount) + "";
        } else {
          this.countCardBG.transform.GetChild(0).GetComponent<Text>().text =  obj.CardNum + "";
        }
        
    }
    internal void OpenOnChange(PlayerItemModel obj)
    {
        waitingTips.gameObject.SetActive(obj.Open);
        closeSeatBtn.gameObject.SetActive(obj.Open);
        closeSeatTips.gameObject.SetActive(!obj.Open );
        openSeatBtn.gameObject.SetActive(!obj.Open);
        // The offline label needs a non-blank name, an open seat and the offline flag together, so
        // OfflineOnChange repeats the same test.
        offlineTxt.gameObject.SetActive(StrUtil.isNotBlank(obj.PlayerName) && obj.Open && obj.Offline);
        border.gameObject.SetActive(obj.Open && StrUtil.isBlank(obj.PlayerName));

    }
    internal void OfflineOnChange(PlayerItemModel obj)
    {
        offlineTxt.gameObject.SetActive(StrUtil.isNotBlank(obj.PlayerName) && obj.Open && obj.Offline);
    }

    internal void setTimerSeconds(int left)
    {
            // A negative left hides the timer and its mask; otherwise the fill is the elapsed
            // fraction, e.g. TIMER 15 and left 5 gives 10/15, about 0.67.
            timer.SetActive(left >= 0);
            timer.transform.GetChild(0).GetComponent<Text>().text = left+"";
            timerMask.gameObject.SetActive(left >= 0);
            timerMask.fillAmount = (GlobalData.TIMER - left) * 1f / GlobalData.TIMER;

    }
}
