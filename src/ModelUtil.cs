/*
 * Helpers over the card and player models: decoding a player's extra data from JSON, building
 * face-down placeholder cards, checking a hand against a required size and rule, and counting
 * cards by status.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

public class ModelUtil
{
    public static PlayerExtraData getFromPlayerVO(PlayerVO playerVO)
    {
        // extraData is turned into text with ToString and then parsed as JSON into
        // PlayerExtraData.
        return JsonConvert.DeserializeObject<PlayerExtraData>(playerVO.extraData.ToString());
    }

    /// <summary>
    /// Each placeholder carries only the code "BACK"; a size of zero or less gives an empty list.
    /// </summary>
    public static List<CardVO> getBack(int size)
    {
        List<CardVO> resList = new List<CardVO>();
        for(int i=0; i<size;i++)
        {
            var card = new CardVO();
            card.code = "BACK";
            resList.Add(card);
        }
        return resList;
    }

    /// <summary>
    /// Returns true only when the list holds exactly n cards and every color equals "blue" exactly;
    /// the comparison is case-sensitive and a null color fails.
    /// </summary>
    public static bool isBlueCard(List<CardVO> list, int n)
    {
        if (list.Count != n)
        {
            return false;
        }

        foreach (var l in list)
        {
            if (!"blue".Equals(l.color))
            {
                return false;
            }
        }
        return true;
    }

    public static bool isDiffCard(List<CardVO> list, int n)
    {
        if (list.Count != n)
        {
            return false;
        }


        List<string> temp = new List<string>();
        foreach (var l in list)
        {
            // The first two characters of a code decide sameness, so "r1x" and "r1y" clash and
            // return false; codes shorter than two characters throw ArgumentOutOfRangeException.
            string num = l.code.Substring(0, 2);
            if (temp.Contains(num))
            {
                return false;
            }
            temp.Add(num);
        }

        return true;
    }

    /// <summary>
    /// Counts the cards whose status equals the given value exactly.
    /// </summary>
    internal static int getCardCount(PlayerVO item, int status)
    {
        int count = 0;
        foreach (var card in item.cardList)
        {
            if (card.status == status)
            {
                count++;
            }
        }
        return count;
    }
}
