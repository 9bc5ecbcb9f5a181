/*
 * Keeps the room and game state for the play screen in one shared static instance. Most properties
 * store their value and then invoke a matching change callback with the model itself, so listeners
 * subscribe once and re-read whatever they need. A callback fires on every assignment, so callers
 * that want change-only notice, as GamePlayPanel does, must compare before assigning. init puts
 * the state back to starting values through the same setters.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GamePlayModel {
    /// <summary>
    /// Starts at -1, the same value init writes back.
    /// </summary>
    private int roomStatus = -1;

    public Action<GamePlayModel> RoomStatusOnChange;
    public Action<GamePlayModel> PlayerStatusOnChange;
    public Action<GamePlayModel> RoomSeqOnChange;
    public Action<GamePlayModel> IsOwnerOnChange;
    public Action<GamePlayModel> RoomDegreeOnChange;
    public Action<GamePlayModel> RoomBottomOnChange;
    public Action<GamePlayModel> PlayerListOnChange;

    public Action<GamePlayModel> CurPlayerEmailOnChange;
    public Action ViewInit;
    public Action<GamePlayModel> LimitOnChange;
    public Action<GamePlayModel> CardList1OnChange;
    public Action<GamePlayModel> CardList2OnChange;
    public Action<GamePlayModel> CardList3OnChange;
    public Action<GamePlayModel> HandCardListOnChange;
    /// <summary>
    /// One instance shared by all users of the class; init resets it in place rather than replacing
    /// it, so subscriptions made on it survive a reset.
    /// </summary>
    public static GamePlayModel Instance = new GamePlayModel();

    private List<PlayerVO> playerList = new List<PlayerVO>();
    List<CardVO> cardList1 = new List<CardVO>();
    List<CardVO> cardList2 = new List<CardVO>();
    List<CardVO> cardList3 = new List<CardVO>();
    List<CardVO> handCardList= new List<CardVO>();
    private int cur;
    /// <summary>
    /// Resets through the public setters, so each subscribed change callback fires once during a
    /// reset, in the order of these lines. bottom is written through its field and raises no
    /// RoomBottomOnChange, and CurPlayerEmail keeps its previous value.
    /// </summary>
    internal void init() {

        No = null;
        Name = null;
        Limit = 0;
        cur = 0;
        RoomStatus = -1;
        Degree = 0;
        Seq = 0;
        bottom = -1;
        PlayerList = new List<PlayerVO>();
        CardList1 = new List<CardVO>();
        CardList2 = new List<CardVO>();
        CardList3 = new List<CardVO>();
        IsOwner = false;
        PlayerStatus = 0;
        HandCardList = new List<CardVO>();
    }

    private string no;

    /// <summary>
    /// No and Name are plain stored values with no change callback.
    /// </summary>
    public string No {
        get => no;
        set {
            no = value;
        }
    }

    private string name;

    public string Name {
        get => name;
        set {
            name = value;
        }
    }

    public int RoomStatus {
        get => roomStatus;
        set {
            roomStatus = value;
            // Raised on every assignment, even when the value is unchanged; handlers get the model
            // and read the new value from it. The properties below follow the same pattern.
            if(RoomStatusOnChange != null) {
                RoomStatusOnChange(this);
            }
        }
    }

    private bool isOwner;
    public bool IsOwner {
        get => isOwner; set {
            isOwner = value;
            if(IsOwnerOnChange != null) {
                IsOwnerOnChange(this);
            }
        }
    }

    private int playerStatus;

    public int PlayerStatus {
        get => playerStatus;
        set {
            playerStatus = value;
            if ( PlayerStatusOnChange != null ) {
                PlayerStatusOnChange( this );
            }
        }
    }

    private int seq;
    public int Seq {
        get => seq;
        set {
            seq = value;
            if(RoomSeqOnChange != null) {
                RoomSeqOnChange(this);
            }
        }
    }

    private int degree;

    public int Degree {
        get => degree;
        set {
            degree = value;
            if(RoomDegreeOnChange != null) {
                RoomDegreeOnChange(this);
            }
        }
    }

    private int bottom;

    public int Bottom {
        get => bottom;
        set {
            bottom = value;
            if ( RoomBottomOnChange != null ) {
                RoomBottomOnChange( this );
            }
        }
    }

    /// <summary>
    /// Stores the assigned reference, not a copy, so later edits to the caller's list show through
    /// the model without raising PlayerListOnChange.
    /// </summary>
    public List<PlayerVO> PlayerList {
        get => playerList;
        set {
            playerList = value;
            if ( PlayerListOnChange != null ) {
                PlayerListOnChange( this );
            }
        }
    }

    private int limit;

    public int Limit {
        get => limit; set {
            limit = value;
            if(LimitOnChange != null) {
                LimitOnChange(this);
            }
        }
    }

    /// <summary>
    /// The three card lists and HandCardList follow the same rule: the reference is stored and the
    /// callback fires on each assignment.
    /// </summary>
    public List<CardVO> CardList1 {
        get => cardList1; set {
            cardList1 = value;
            if(CardList1OnChange != null) {
                CardList1OnChange(this);
            }
        }
    }

    public List<CardVO> CardList2 {
        get => cardList2; set {
            cardList2 = value;
            if(CardList2OnChange != null) {
                CardList2OnChange(this);
            }
        }
    }

    public List<CardVO> CardList3 {
        get => cardList3; set {
            cardList3 = value;
            if(CardList3OnChange != null) {
                CardList3OnChange(this);
            }
        }
    }

    public List<CardVO> HandCardList {
        get => handCardList; set {
            handCardList = value;
            if(HandCardListOnChange != null) {
                HandCardListOnChange(this);
            }
        }
    }

    private string curPlayerEmail;

    /// <summary>
    /// Null means no current player; GamePlayPanel sets it to null when a room push has no
    /// curPlayer.
    /// </summary>
    public string CurPlayerEmail {
        get => curPlayerEmail; set {
            curPlayerEmail = value;
            if(CurPlayerEmailOnChange != null) {
                CurPlayerEmailOnChange(this);
            }
        }
    }
}
