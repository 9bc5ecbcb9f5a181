/*
 * Parsed from ANIM_MOVE_CARD data and handed to dealWithCardMoveMsg subscribers.
 */
using System.Collections.Generic;

public class CardMoveMsg
{
    public string from;
    public string to;
    public int fromStatus;
    public List<CardVO> cardList;

}
