/*
 * Holds one seat's player state and raises a per-field callback after each property assignment, so
 * a view can redraw just that part. setPlayer copies a PlayerVO into the properties, assigning
 * only values that differ, so a full refresh fires callbacks only for changed fields. setOpen
 * clears the seat and marks whether it may be taken. Two setters act beyond their callback: Life
 * plays a sound on a decrease, and Status runs GamePlayAnim.AnimTxAction when set to 300.
 */
using System;
using Assets.Scripts.Model.Request;
using UnityEngine;

public class PlayerItemModel : MonoBehaviour
{
    public Action<PlayerItemModel> PlayerNameOnChange;
    public Action<PlayerItemModel> IsOwnerOnChange;
    public Action<PlayerItemModel> IdentityOnChange;
    public Action<PlayerItemModel> StatusOnChange;
    public Action<PlayerItemModel> CardNumOnChange;
    public Action<PlayerItemModel> OpenOnChange;
    public Action<PlayerItemModel> LifeOnChange;
    public Action<PlayerItemModel> SkillOnChange;
    public Action<PlayerItemModel> FyCountOnChange;
    public Action<PlayerItemModel> MyCountOnChange;
    public Action<PlayerItemModel> OfflineOnChange;
    public Action<PlayerItemModel> AiOnChange;

    private string wsid;
    private string playerName;
    private bool isOwner;
    private string identity;
    private int status;
    /// <summary>
    /// cardNum and life start at -1 so that the first setPlayer, even with zero cards or zero life,
    /// differs from the stored value and fires its callback.
    /// </summary>
    private int cardNum = -1;
    private bool open;
    private int life = -1;
    private int skill;
    private int fyCount;
    private int myCount;
    private bool offline = true;
    private UserVO userVO;
    private bool ai;
    public string Wsid { get => wsid; set => wsid = value; }
    public string PlayerName {
        get => playerName;
        set { playerName = value;
            if (PlayerNameOnChange != null) { PlayerNameOnChange(this); }
        }
    }

    public bool IsOwner {
        get => isOwner;
        set { isOwner = value;
            if (IsOwnerOnChange != null) { IsOwnerOnChange(this); }
        }
    }

    public string Identity {
        get => identity;
        set { identity = value;
            if (IdentityOnChange != null) { IdentityOnChange(this); }
        }
    }

    public int Status {
        get => status;
        set {   status = value;
            if (StatusOnChange != null) { StatusOnChange(this); }
            // This runs on every assignment of 300, not only on a change; in setPlayer it is the
            // comparison beforehand that stops repeats.
            if (GamePlayAnim.AnimTxAction!=null && value == 300) { GamePlayAnim.AnimTxAction(); }
        }
    }

    public int CardNum {
        get => cardNum;
        set { cardNum = value;
            if ( CardNumOnChange != null) { CardNumOnChange(this); }
        }
    }

    public bool Open {
        get => open;
        set { open = value;
            if ( OpenOnChange != null) { OpenOnChange(this); }
        }
    }

    public int Life {
        get => life;
        set {
            // Compared before assigning: going from 3 to 2 plays lifeMinus, while the first set
            // from the initial -1 never does for a non-negative life.
            if (life > value) {
                SoundConfig.playMusic(SoundConfig.Instance.lifeMinus);
            }
            life = value;
            if (LifeOnChange != null) { LifeOnChange(this); }
        }
    }

    public int Skill { get => skill;
        set { skill = value;
            if (SkillOnChange != null) { SkillOnChange(this); }
        } }

    public int FyCount { get => fyCount;
        set { fyCount = value;
            if (FyCountOnChange != null) { FyCountOnChange(this); }
        }
    }

    public int MyCount { get => myCount;
        set { myCount = value;
            if (MyCountOnChange != null) { MyCountOnChange(this); }
        }
    }

    public bool Offline { get => offline;
        set { offline = value;
            if (OfflineOnChange != null) { OfflineOnChange(this); }
        }
    }
    public UserVO UserVO { get => userVO; set => userVO = value; }
    public bool Ai { get => ai;
        set { ai = value;
            if (AiOnChange != null) { AiOnChange(this); }
        }
    }

    internal void setPlayer(PlayerVO item)
    {
            // Equals is called on the incoming strings, so item.userVO.wsid, name and identity
            // must be non-null; a null current value just compares unequal and gets assigned.
            if (!item.userVO.wsid.Equals(Wsid)) {
                  Wsid = item.userVO.wsid;
            }
            if (!item.userVO.name.Equals(PlayerName)) {
                PlayerName = item.userVO.name;
            }
            if (!item.identity.Equals(Identity)) {
                Identity = item.identity;
            }
            if (item.status != Status) {
                Status = item.status;
            }
            if (!item.owner.Equals(IsOwner)) {
                IsOwner = item.owner;
            }
            if (item.cardList.Count != CardNum) {
                CardNum = item.cardList.Count;
            }
            if (item.life != Life) {
                Life = item.life;
            }
            if (item.skill != Skill) {
              Skill = item.skill;
            }
            // CardNum is assigned before FyCount and MyCount, so a CardNumOnChange handler that
            // reads those two sees the previous refresh's values.
            int fyNum = ModelUtil.getCardCount(item, 1);
            int myNum = ModelUtil.getCardCount(item, 2);
            if (fyNum!=FyCount) {
                FyCount = fyNum;
            }
            if (myNum != MyCount) {
                MyCount = myNum;
            }
            if (item.offline != Offline) {
                Offline = item.offline;
            }
            if (item.ai!=ai) {
                Ai = item.ai;
            }
            // UserVO is replaced on every call without a change check and raises no callback.
            this.UserVO=item.userVO;
    }

    internal void setOpen(bool flag)
    {
        // Each field is cleared through its setter so the bound callbacks hide that seat's data;
        // Open is set last so its handler already sees the null name.
        Wsid = null;
        PlayerName =null;
        Identity = null;
        Status = -1;
        CardNum = -1;
        Open = flag;
    }
}
