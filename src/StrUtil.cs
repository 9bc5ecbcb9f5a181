/*
 * String helpers: blank checks that treat whitespace-only text as blank, separator joins for
 * strings, card codes, card colors and integers, and percent and ratio formatting rounded to two
 * decimals.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class StrUtil
{
    public static bool isBlank(string obj)
    {
        return obj == null || obj.Trim().Length == 0;
    }

    public static bool isNotBlank(string obj)
    {
        return !isBlank(obj);
    }

    /// <summary>
    /// The separator goes only between items, so an empty list gives "" and a single item comes
    /// back unchanged.
    /// </summary>
    internal static string join(string v, List<string> resList)
    {
        string res = "";
        for(int i=0; i<resList.Count; i++)
        {
            if (i != 0)
            {
                res += v;
            }
            res += resList[i];
        }
        return res;
    }

    internal static string joinCardCode(List<CardVO> resList)
    {
        string res = "";
        for (int i = 0; i < resList.Count; i++)
        {
            if (i != 0)
            {
                res += ",";
            }
            // A null code adds nothing, because concatenating null gives an empty string.
            res += resList[i].code;
        }
        return res;
    }

    internal static string joinCardColor(List<CardVO> resList)
    {
        string res = "";
        for (int i = 0; i < resList.Count; i++)
        {
            if (i != 0)
            {
                res += ",";
            }
            res += resList[i].color;
        }
        return res;
    }

    internal static string joinInt(List<int> resList)
    {
        return joinInt(",", resList);
    }
    /// <summary>
    /// Each int is converted to text first and then joined; for example, [1,2,3] with "-" gives
    /// "1-2-3".
    /// </summary>
    internal static string joinInt(string v, List<int> resList)
    {
        List<string> list = new List<string>();
        for (int i = 0; i < resList.Count; i++)
        {
            list.Add("" + resList[i]);
        }
        return join(v, list);
    }

    internal static string percent(int a, int b)
    {
        // Decimal division throws DivideByZeroException when b is 0.
        decimal d1 = (decimal)a / (decimal)b;
        // For example, percent(1, 3) gives 0.3333… times 100, which rounds to 33.33 and becomes
        // "33.33%". Math.Round on decimal rounds midpoints to even, and the text uses the current
        // culture's decimal separator.
        decimal d2 = Math.Round(d1 * 100, 2);
        return "" + d2 + "%";
        
    }

    internal static string divide(int a, int b)
    {
        // Same zero-divisor rule as percent; e.g. divide(2, 3) gives "0.67".
        return "" + Math.Round((decimal)a / (decimal)b, 2);
    }
}
