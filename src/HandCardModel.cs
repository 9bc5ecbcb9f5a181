/*
 * Holds the local player's hand as one shared list. Each mutator changes the list first, then
 * fires its matching event with the same arguments, which the controller forwards to the view.
 */
using System;
using System.Collections.Generic;
using DefaultNamespace;
using LitJson;

public class HandCardModel
{
    public static HandCardModel Instance = new HandCardModel();

    //加入卡牌的参数：卡牌来源，卡牌对象
    public Action<String, CardVO> AddCardVO;

    public Action<int> RemoveHandCard;

    public Action<int, CardVO> ModCardVO;

    public void addCardVO(String from, CardVO cardVO)
    {
        list.Add(cardVO);
        if (AddCardVO != null)
        {
            AddCardVO(from, cardVO);
        }
    }

    public void removeCardVO(int i)
    {
        list.RemoveAt(i);
        if (RemoveHandCard != null)
        {
            RemoveHandCard(i);
        }
    }

    public void modCardVO(int i, CardVO vo)
    {
        list[i] = vo;
        if (ModCardVO != null)
        {
            ModCardVO(i, vo);
        }
    }

    // 手牌列表
    private List<CardVO> list = new List<CardVO>();

    /// <summary>
    /// The setter swaps the whole list without firing any event.
    /// </summary>
    public List<CardVO> CardList
    {
        get => list;
        set => list = value;
    }


    /// <summary>
    /// Linear scan by exact code match; an empty hand gives false.
    /// </summary>
    public bool hasCard(string code)
    {
        foreach (CardVO card in list)
        {
            if (card.code.Equals(code))
            {
                return true;
            }
        }

        return false;
    }
}
