/*
 * Builds one shared list of card records when the class is first used, one record per entry in
 * cardCodes, each with only its code set.
 */
using System.Collections.Generic;
using UnityEngine;

public class CardTypeConfig
{
    static string[] cardCodes = {"CG", "CP", "YL", "YZ", "LG", "GJ1_1", "NZ", "CD", "QY", "JZ1", "JY", "CL", "FY", "MY", "DT", "CC"};
    /// <summary>
    /// Must stay below cardCodes, because static initializers run in textual order and initCardList
    /// reads cardCodes.
    /// </summary>
    public static List<CardVO> cardList = initCardList();


   static List<CardVO> initCardList()
    {
        List<CardVO> list = new List<CardVO>();
        foreach (string item in cardCodes)
        {
            CardVO cardVO = new CardVO();
            cardVO.code = item;
            list.Add(cardVO);
        }
            return list;
    }

    public static List<CardVO> getCardList()
    {
        // Returns the same list instance every time, so a change made through one caller is seen
        // by all callers.
        return cardList;
    }
}
