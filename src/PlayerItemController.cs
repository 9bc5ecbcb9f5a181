/*
 * Controls one player seat. Awake connects the seat's PlayerItemModel events to PlayerItemView
 * handlers and subscribes to the shared GamePlayModel and the room-timer message; OnDestroy
 * removes those outside subscriptions. Clicks on the seat become GamePlayService calls, gated by
 * ownership, identity and status, and a hold opens player info or, for the room owner, a kick
 * menu. Timer messages addressed to this seat's wsid drive a one-second countdown coroutine that
 * subtracts any time the app spent paused.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;

public class PlayerItemController : MonoBehaviour
{

    PlayerItemModel model;
    PlayerItemView view;

    GamePlayModel gamePlayModel = GamePlayModel.Instance;
    GamePlayService gamePlayService = new GamePlayService();

    /// <summary>
    /// 计时协程
    /// </summary>
    public Coroutine timerCor;
    /// <summary>
    /// 计时时间 单位秒
    /// </summary>
    private int timer = -1;
    /// <summary>
    /// 后台暂停时间 
    /// </summary>
    public DateTime pauseStartTime;

    public int pauseTime;


    void Awake()
    {
        model = this.transform.GetComponent<PlayerItemModel>();
        view = this.transform.GetComponent<PlayerItemView>();

        view.closeSeatBtn.onClick.AddListener(() =>
        {
            gamePlayService.addRoomLimit(-1);
        });

        view.openSeatBtn.onClick.AddListener(() =>
        {
            gamePlayService.addRoomLimit(1);
        });

        model.PlayerNameOnChange += view.PlayerNameOnChange;
        model.IsOwnerOnChange += view.PlayerNameOnChange;
        model.IdentityOnChange += view.IdentityOnChange;
        model.StatusOnChange += CurPlayerStatusOnChange;
        // Changes to the card number, FyCount and MyCount all redraw through the same
        // view.CardNumOnChange, and IsOwner reuses PlayerNameOnChange.
        model.CardNumOnChange += view.CardNumOnChange;
        model.OpenOnChange += view.OpenOnChange;
        model.LifeOnChange += view.LifeOnChange;
        model.SkillOnChange += view.SkillOnChange;
        model.FyCountOnChange += view.CardNumOnChange;
        model.MyCountOnChange += view.CardNumOnChange;
        model.OfflineOnChange += view.OfflineOnChange;
        model.AiOnChange += view.AiOnChange;

        gamePlayModel.RoomStatusOnChange += view.RoomStatusOnChange;
        gamePlayModel.PlayerStatusOnChange += PlayerStatusOnChange;

        gamePlayModel.CurPlayerEmailOnChange += CurPlayerEmailOnChange;

        view.PlayerBtnOnClick += PlayerBtnOnClick;

        view.playerOnHoldAction += playerOnHoldClick;
        DoWsMsgService.dealWithRoomTimerMsg += dealWithRoomTimerMsg;
    }

    void OnDestroy()
    {
        gamePlayModel.RoomStatusOnChange -= view.RoomStatusOnChange;
        gamePlayModel.PlayerStatusOnChange -= PlayerStatusOnChange;
        gamePlayModel.CurPlayerEmailOnChange -= CurPlayerEmailOnChange;
        DoWsMsgService.dealWithRoomTimerMsg -= dealWithRoomTimerMsg;
    }


    void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            if (EventSystem.current.GetInstanceID() != gameObject.GetInstanceID())
            {
                // On every left-button press, the kick/info popup is hidden after 0.2 s. Button
                // clicks fire on release, so the delay gives a press on the popup's own buttons a
                // short window to complete.
                StartCoroutine(GameObjectUtil.doWait(() =>
                {
                    view.kickBtn.transform.parent.gameObject.SetActive(false);
                }, 0.2f));
            }
        }
    }


    void playerOnHoldClick()
    {
        // Info opens directly for a non-owner, for the owner's own seat, or when the room status
        // is 2. Only the owner holding another seat outside status 2 gets the popup, so its kick
        // button is always shown there.
        if (!GlobalData.isOwner() || (GlobalData.isOwner() && GlobalData.USERVO.wsid.Equals(model.Wsid) || GlobalData.ROOMOBJ.status == 2))
        {
            infoBtnAction();
        }
        else
        {
            view.kickBtn.transform.parent.gameObject.SetActive(true);
            view.kickBtn.gameObject.SetActive(GlobalData.isOwner());
            view.infoBtn.gameObject.SetActive(true);
            view.infoBtnAction = infoBtnAction;
            view.kickBtnAction = kickBtnAction;
        }

    }
    private void kickBtnAction()
    {
        Debug.Log("踢人:" + model.PlayerName);
        gamePlayService.kickPlayer(model.Wsid);
        view.kickBtn.transform.parent.gameObject.SetActive(false);
    }
    private void infoBtnAction()
    {
        Debug.Log("资料:" + model.PlayerName);
        PlayerInfoView.Instance.show(model, GlobalData.USERVO.wsid.Equals(model.Wsid));
        view.kickBtn.transform.parent.gameObject.SetActive(false);
    }

    private void CurPlayerEmailOnChange(GamePlayModel obj)
    {
        //判断当前 email和wsid同时符合才算是自己回合
        if (GlobalData.USERVO.email.Equals(obj.CurPlayerEmail) && GlobalData.USERVO.wsid.Equals(model.Wsid))
        {
            GamePlayAnim.MyTurnAction();
        }

    }

    void PlayerBtnOnClick(string name)
    {
        if ("btn222".Equals(name))
        {
            gamePlayService.xy222(model.Wsid);
        }
        else if ("btn233".Equals(name))
        {
            gamePlayService.qt233(model.Wsid);
        }
        else if ("btn227".Equals(name))
        {
            gamePlayService.yj227(model.Wsid);
        }
        else if ("skill".Equals(name) && model.Wsid.Equals(GlobalData.USERVO.wsid))
        {
            // Skill fires only from the user's own seat, for the three listed identities, and
            // while Skill is above 0. Life fires only from the user's own seat in status 299.
            if (("marisa".Equals(model.Identity) || "scientist".Equals(model.Identity) || "businessman".Equals(model.Identity)) && model.Skill > 0)
            {
                SoundConfig.playMusic(SoundConfig.Instance.UseSkill);
                gamePlayService.skill();
            }
        }
        else if ("life".Equals(name) && model.Wsid.Equals(GlobalData.USERVO.wsid) && gamePlayModel.PlayerStatus == 299)
        {
            gamePlayService.lifeMinus();
        }
        else if ("btn253".Equals(name))
        {
            gamePlayService.my253(model.Wsid);
        }

    }

    /// <summary>
    /// 玩家状态改变时 其他玩家可能需要响应
    /// </summary>
    /// <param name="obj"></param>
    void PlayerStatusOnChange(GamePlayModel obj)
    {
        Debug.Log("当前玩家状态改变，且符合打开其他玩家的按钮:" + obj.Name + obj.PlayerStatus + " , " + model.PlayerName + "." + model.Status);
        // Seats that are empty or belong to the local user are skipped, so only other occupied
        // seats are forwarded to the view.
        if (
            StrUtil.isNotBlank(model.Wsid) &&
            !model.Wsid.Equals(GlobalData.USERVO.wsid)
            )//有用户信息，并且不是本人
        {
            view.PlayerStatusOnChange(obj, model);
        }

    }

    /// <summary>
    /// 这是状态变更回调 尽量少让PlayerItemController中使用
    /// </summary>
    /// <param name="obj"></param>
    void CurPlayerStatusOnChange(PlayerItemModel obj)
    {
        view.StatusOnChange(obj);
    }



    void dealWithRoomTimerMsg(PlayerExtraData obj)
    {
        // Timer messages arrive for every seat, and the wsid filter keeps one countdown per seat.
        // Any running countdown is stopped first so two never decrement together. A size of −1
        // clears the display without starting a new countdown.
        if (obj.wsid.Equals(model.Wsid))
        {
            if (timerCor != null)
            {
                StopCoroutine(timerCor);
            }

            if (obj.size == -1)
            {
                view.setTimerSeconds(-1);
                return;
            }
            //设置计时器
            timer = obj.size;
            // The server's size is fresh, so time spent in the background before it is not subtracted.
            pauseTime = -1;

            timerCor = StartCoroutine("doWait");
        }
    }

    private void OnApplicationPause(bool isPause)
    {
        if (isPause)
        {
            pauseStartTime = System.DateTime.Now;
            Debug.Log("游戏暂停 一切停止" + pauseStartTime);
        }
        else
        {
            // GetSubSeconds returns the absolute gap in whole seconds, truncated, so a 12.7 s
            // pause gives 12. doWait takes this off the timer on its next tick.
            pauseTime = GetSubSeconds(pauseStartTime, System.DateTime.Now);
            Debug.Log("游戏开始  万物生机" + pauseTime);
        }
    }

    public int GetSubSeconds(DateTime startTimer, DateTime endTimer)
    {
        TimeSpan startTimeSpan = new TimeSpan(startTimer.Ticks);
        TimeSpan endTimeSpan = new TimeSpan(endTimer.Ticks);
        TimeSpan sub = endTimeSpan.Subtract(startTimeSpan).Duration();
        return (int)sub.TotalSeconds;
    }

    /// <summary>
    /// 计时服务
    /// </summary>
    /// <returns></returns>
    public IEnumerator doWait()
    {
        //设置计时器
        while (timer > 0)
        {
            // Example: at 20 remaining, a 12 s pause makes the next display 8. pauseTime is reset
            // to −1 so the same pause is not subtracted twice.
            if (pauseTime > 0)
            {
                timer = timer - pauseTime;
                pauseTime = -1;
            }


            // The value is shown before it is decremented, and each tick waits a second. A start
            // of 30 therefore shows 30 down to 1 before −1 clears the display.
            view.setTimerSeconds(timer);
            timer--;
            yield return new WaitForSeconds(1);
        }
        view.setTimerSeconds(-1);
        if (timerCor != null)
        {
            StopCoroutine(timerCor);
        }
    }





}
