/*
 * A short toast message. Awake records the start position, finds the text child, makes a click
 * hide the toast and registers Instance. show restarts a fade-and-rise animation and a 3-second
 * timer that hides the toast again.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class TipsItem : MonoBehaviour
{
    public static TipsItem Instance;
    Vector2 startPos;
    Color color;
    public Text text;

    void Awake()
    {
        // The stored start position lets each show reset to the same place before rising 100
        // units.
        this.startPos = transform.GetComponent<RectTransform>().anchoredPosition;
        this.color = transform.GetComponent<Image>().color;
        this.text = transform.GetChild(0).GetComponent<Text>();
        this.transform.GetComponent<Button>().onClick.AddListener(() => {
            hide();
        });
        this.gameObject.SetActive(false);
        Instance = this;
        Debug.Log("单例tipsitem");
    }

    Coroutine waitCoroutine;

    internal void show(string v)
    {
        // Moving to the last sibling draws the tip above the other children of its parent.
        this.transform.SetAsLastSibling();
        this.text.text = v;
        // Stopping the old timer keeps a previous tip's 3 seconds from cutting this one short.
        if (waitCoroutine != null)
            StopCoroutine(waitCoroutine);
        this.gameObject.SetActive(true);
        // Zero-duration tweens snap alpha, position and scale back before the 1-second animation,
        // so every show starts from the same state.
        this.transform.GetComponent<Image>().DOFade(0.1f,0);
        this.transform.GetComponent<RectTransform>().DOAnchorPosY(startPos.y, 0);
        this.transform.DOScale(Vector3.one, 0);
        this.transform.GetComponent<Image>().DOFade(0.7f, 1);
        this.transform.GetComponent<RectTransform>().DOAnchorPosY(startPos.y + 100, 1f);
        waitCoroutine = StartCoroutine(doWait());
    }

    internal void hide()
    {
        if (waitCoroutine != null)
            StopCoroutine(waitCoroutine);
        this.gameObject.SetActive(false);
    }

    IEnumerator doWait()
    {
        yield return new WaitForSeconds(3);
        this.gameObject.SetActive(false);
    }
}
