/*
 * Shows a speech bubble that grows from zero width to 280 by 100 in 0.2 seconds above its
 * siblings, and hides itself after delay seconds or when its background is clicked.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class PopTalkComp : MonoBehaviour
{
    public Image bg;
    public Text text;
    public float delay = 5;
    private Vector2 minSize=new Vector2(0,100);
    private Vector2 startSize=new Vector2(280,100);

    private Coroutine hideCoroutine;

    private void Awake()
    {
        bg.GetComponent<Button>().onClick.AddListener(()=> { this.gameObject.SetActive(false); });
    }
    internal void setTalk(string talk)
    {
        Debug.Log("说话了：" + talk);
        this.gameObject.SetActive(true);
        text.text = talk;
        transform.GetComponent<RectTransform>().DOSizeDelta(minSize, 0);
        this.transform.SetAsLastSibling();
        transform.GetComponent<RectTransform>().DOSizeDelta(startSize, 0.2f);
        // A new message cancels the earlier hide, so the bubble stays delay seconds after the
        // latest message.
        if (hideCoroutine!=null) {
            StopCoroutine(hideCoroutine);
            hideCoroutine = null;
        }
        if (this.gameObject.activeInHierarchy)
        {
            hideCoroutine = StartCoroutine(GameObjectUtil.doWait(() => { transform.GetComponent<RectTransform>().DOSizeDelta(minSize, 0); this.gameObject.SetActive(false); }, delay));
        }
    }
}
