/*
 * Holds the shared highlight targets as static fields: both group borders, every player view and
 * the current player view. It also holds two code lists that decide which targets light when a
 * card is picked. closeAllBorder turns every target off, while showByCode only turns on the ones
 * the card and the current status allow and never turns any off. The group borders and player list
 * must be assigned before either method is called.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


public class BorderSubUtil

{

    //玩家高亮
    public static string[] single = new string[] { "DT", "JY", "GJ1_1", "GJ2_1", "GJ3_1", "GJ4_1", "GJ5_1", "GJ6_2", "GJ7_2", "GJ8_2", "JZ1", "JZ2", "JZ3", "JZ4", "FY", "MY","YZ" };
    public static string[] multi = new string[] { "QY", "CD", "NZ", "CL", "HH", "QT", "SS", "LG", "YZ", "YL" };
    /// <summary>
    /// Built from single when the class loads; a code in this list lights every player's border
    /// during status 201.
    /// </summary>
    public static List<string> CARD_PLAYER = initCards(1);
    /// <summary>
    /// Built from multi; a code in this list lights the group2 border during status 201. "YZ" is in
    /// both arrays, so during 201 it lights the players and group2 together.
    /// </summary>
    public static List<string> CARD_GROUP2 = initCards(2);

    public static GameObject group1Border;
    public static GameObject group2Border;
    public static List<PlayerItemView> playerBorderList;
    public static PlayerItemView curPlayerView;

    private static List<string> initCards(int n)
    {
        string[] arr = n == 1 ? single : multi;
        List<string> list = new List<string>();
        for (int i = 0; i < arr.Length; i++)
        {
            list.Add(arr[i]);
        }
        return list;
    }

    internal static void closeAllBorder()
    {
        group1Border.SetActive(false);
        group2Border.SetActive(false);
        foreach (PlayerItemView item in playerBorderList)
        {
            item.border.SetActive(false);
            item.lifeBorder.SetActive(false);
        }
    }

    internal static void showByCode(CardVO cardVO)
    {
        // A card whose status is not 0 leaves every border as it is.
        if (cardVO.status != 0)
        {
            return;
        }
        String code = cardVO.code;
        int status = GamePlayModel.Instance.PlayerStatus;
        if (status == 201)
        {
            if (CARD_PLAYER.Contains(code))
            {
                foreach(PlayerItemView view in playerBorderList)
                {
                    view.border.SetActive(true);
                }
            }

            if (CARD_GROUP2.Contains(code))
            {
                group2Border.SetActive(true);
            }
        }
        else if (status == 211 && code.Equals("CP"))
        {
            group2Border.SetActive(true);
        }
        else if (status == 299 && code.Equals("CG"))
        {
            group2Border.SetActive(true);
        } else if (status == StatusConfig.PLAYER_TURN_END) {
            group2Border.SetActive(true);
        }
    }
}
