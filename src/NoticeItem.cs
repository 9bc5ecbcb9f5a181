/*
 * A single yes/no prompt. Awake hides the prompt and registers it as Instance. show sets the text,
 * fades the prompt in, rebinds Yes and starts a 15-second auto-hide. No and Yes both call hide.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class NoticeItem : MonoBehaviour
{
    public static NoticeItem Instance;
    public Text content;
    public Button yesBtn;
    public Button noBtn;

    void Awake()
    {
        this.gameObject.SetActive(false);
        this.noBtn.onClick.AddListener(hide);
        Instance = this;
    }

    Coroutine waitCoroutine;

    public void show(string msg, System.Action success)
    {
        this.gameObject.SetActive(true);
        this.transform.GetComponent<Image>().DOFade(1, 1);
        this.content.text = msg;
        // Listeners are cleared first so an earlier prompt's action cannot fire for this one.
        this.yesBtn.onClick.RemoveAllListeners();
        this.yesBtn.onClick.AddListener(()=> {
            // hide runs before success, so success may call show again without the new prompt
            // being closed.
            hide();
            success();
        });
        // The last prompt's timer is stopped, so it can't hide this one early.
        if (waitCoroutine != null)
            StopCoroutine(waitCoroutine);
        waitCoroutine = StartCoroutine(doWait());
    }

    internal void hide()
    {
        if (waitCoroutine != null)
            StopCoroutine(waitCoroutine);
        // Alpha snaps to 0 so the next show fades in from transparent.
        this.transform.GetComponent<Image>().DOFade(0, 0);
        this.gameObject.SetActive(false);
    }

    IEnumerator doWait()
    {
        yield return new WaitForSeconds(15);
        // The timeout hides the object but leaves the image alpha as it is.
        this.gameObject.SetActive(false);
    }
}
