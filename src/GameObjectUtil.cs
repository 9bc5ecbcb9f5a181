/*
 * Small scene helpers that list a transform's direct children, run a callback after a delay, and
 * pick a skin name with a default.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class GameObjectUtil
{

    public static GameObject root = null;

    public static GameObject[] getAllChildren(Transform transform)
    {
        int n = transform.childCount;
        GameObject[] arr = new GameObject[n];
        for (int i = 0; i < n; i++)
        {
            arr[i] = transform.GetChild(i).gameObject;
        }
        return arr;
    }

    /// <summary>
    /// This only runs when it is started through StartCoroutine; the callback fires after the given
    /// seconds of scaled game time.
    /// </summary>
    public static IEnumerator doWait(Action callback, float seconds)
    {
        yield return new WaitForSeconds(seconds);
        callback();
    }

    public static string getSkin(string skin)
    {
        if (StrUtil.isNotBlank(skin))
        {
            return skin;
        }
        // Null, empty or whitespace-only skins fall back to this default.
        return "reimu";
    }

}
