/*
 * Parsed from ANIM_EDIT_CARD data and handed to dealWithCardEditMsg subscribers.
 */
using System.Collections.Generic;

public class CardEditMsg
{
    /// <summary>
    /// 玩家操作
    /// </summary>
    public string type;
    public string from;
    public List<int> indexList;
    public List<CardVO> cardList;
}
