/*
 * A turn banner that snaps to x 2000, slides to x 0 over 0.6 s, and snaps back 0.2 s before the
 * base class destroys the object.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class MyTurnEff : DelayDestroyItem
{
    public Image image;
    public override void mounted()
    {
        image.transform.DOMoveX(2000, 0);
        image.transform.DOMoveX(0, 0.6f);

        StartCoroutine(GameObjectUtil.doWait(() =>
        {
            image.transform.DOMoveX(2000, 0);
        }, delaySeconds - 0.2f));
    }
}
