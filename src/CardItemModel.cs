/*
 * Observable state of one hand card. Each setter stores the value, then calls its matching
 * OnChange action with the whole model, and skips the call when no handler is attached. Setters
 * fire even when the new value equals the old one.
 */
using System;
using UnityEngine;

public class CardItemModel

{
    /// <summary>
    /// Handlers receive the model itself, so one handler can read any property, not just the one
    /// that changed.
    /// </summary>
    public Action<CardItemModel> FromPosOnChange;
    public Action<CardItemModel> StayPosOnChange;
    public Action<CardItemModel> CardVOOnChange;
    public Action<CardItemModel> IndexOnChange;
    public Action<CardItemModel> FromOnChange;
    public Action<CardItemModel> SelectedOnChange;

    private Vector2 fromPos;
    private Vector2 stayPos;
    private CardVO cardVO;
    private int index;
    private string from;
    private bool selected;

    public bool Selected
    {
        get
        {
            return selected;
        }

        set
        {
            selected = value;
            // The lift is relative and goes through StayPos, so StayPosOnChange fires before
            // SelectedOnChange. A card at y 0 moves to 50 on select and back to 0 on deselect, but
            // assigning true twice leaves it at 100.
            this.StayPos = new Vector2(this.StayPos.x, this.StayPos.y + (this.selected ? 50 : -50));
            if (this.SelectedOnChange != null)
            {
                this.SelectedOnChange(this);
            }
        }
    }

    public Vector2 StayPos
    {
        get
        {
            return stayPos;
        }

        set
        {
            stayPos = value;
            if (this.StayPosOnChange != null) {
                this.StayPosOnChange(this);
            }
        }
    }

    public CardVO CardVO
    {
        get
        {
            return cardVO;
        }

        set
        {
            cardVO = value;
            if (this.CardVOOnChange != null)
            {
                this.CardVOOnChange(this);
            }
        }
    }

    public int Index
    {
        get
        {
            return index;
        }

        set
        {
            index = value;
            if (this.IndexOnChange != null)
            {
                this.IndexOnChange(this);
            }
        }
    }

    public Vector2 FromPos
    {
        get
        {
            return fromPos;
        }

        set
        {
            fromPos = value;
            if (this.FromPosOnChange != null)
            {
                this.FromPosOnChange(this);
            }
        }
    }

    public string From
    {
        get
        {
            return from;
        }

        set
        {
            from = value;
            if (this.FromOnChange != null)
            {
                this.FromOnChange(this);
            }
        }
    }
}
