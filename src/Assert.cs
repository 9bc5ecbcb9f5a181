/*
 * Runs one of two callbacks depending on a condition; stageTips uses it to show the given error
 * message through the shared TipsItem instance when the condition is false.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Assert
{
    public static void state(bool flag, Action accept, Action reject)
    {
        if (flag)
        {
            accept();
        }
        else
        {
            reject();
        }
    }

    public static void stageTips(bool flag, Action accept, string error)
    {
        Assert.state(flag, accept, () =>
        {
			TipsItem.Instance.show(error);
		});
    }
}
