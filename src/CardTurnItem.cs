/*
 * Reveals a drawn card. Each activation flies the back face toward the camera and flips it to the
 * front sprite. After three idle seconds, or on a click, it fades the card out, sends it back and
 * asks parent to fetch the card. OnEnable caches the start and camera positions only once, so
 * later draws reuse the first values.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CardTurnItem : MonoBehaviour {


    public Sprite back;
    public Sprite front;

    Image curImage;
    Material material;

    private Vector3 startPos;
    private Vector3 startScale;
    private Vector3 cameraPos;
    private Vector3 bigScale = new Vector3(3,3,3);
    private bool isFirstLoad = true;
    public CardGroupView parent;
    private Sequence mySequence;

    private Coroutine waitCoroutine;

    void Awake () {
		mySequence = DOTween.Sequence();
        gameObject.GetComponent<Button>().onClick.AddListener(drawCard);
        material = gameObject.GetComponent<Image>().material;

    }
	
	void OnEnable()
    {
        if (isFirstLoad) {
            // Needs an object named "Main Camera" with a Camera component; only its position is
            // used.
            GameObject go = GameObject.Find("Main Camera");
            cameraPos = go.GetComponent<Camera>().transform.position;
            startPos = transform.position;
            curImage = GetComponent<Image>();
            curImage.sprite = back;
            isFirstLoad = false; 
        }
      
        startAnim();
    }

    void startAnim() {
        // Kill discards any sequence still running from an earlier draw before a new one is built.
        mySequence.Kill();
        mySequence = DOTween.Sequence();
        GetComponent<Button>().interactable = true;
        Vector3 normal = (startPos - cameraPos).normalized;
        float angle = Mathf.Acos(Vector3.Dot(normal, Vector3.forward)) * 180 / Mathf.PI;
        angle = 2;
        curImage.sprite = back;
        this.transform.SetAsLastSibling();
        
        mySequence.Append(curImage.DOFade(1, 0));
        mySequence.Append(transform.DOMove(new Vector3(cameraPos.x,cameraPos.y,-600), 1));
        // The flip is three chained rotations: 0.5 s to 88° (edge-on, with angle 2), an instant
        // jump to -92°, the sprite swap, then 0.5 s back to 0°, about 180° in all.
        mySequence.Append(transform.DORotate(new Vector3(0, 90- angle, 0), 0.5f, RotateMode.Fast).SetEase(Ease.InQuad).OnComplete(() => {			
			transform.DORotate(new Vector3(0, -90-angle, 0), 0, RotateMode.Fast).OnComplete(() => {
				curImage.sprite = front;
				transform.DORotate(new Vector3(0, 0, 0), 0.5f, RotateMode.Fast).SetEase(Ease.OutQuad).OnComplete(() => {                    
                    // The auto-draw wait starts only if the card is still shown, because a
                    // coroutine cannot start on an inactive object.
                    if (gameObject.activeInHierarchy) {
                        waitCoroutine = StartCoroutine(doWait());
                    }
                });
			});
        }));

       

       

    }

    IEnumerator doWait()
    {
        yield return new WaitForSeconds(3f);
        drawCard();
    }

    public void drawCard() {
        mySequence.Kill();
        mySequence = DOTween.Sequence();
        // The card can't be clicked again while it fades, so DrawCard runs once for it.
        GetComponent<Button>().interactable = false;
        // The material is cleared for the fade and restored once the card is hidden, so the next
        // run starts with the original material.
        curImage.material = null;
    
        mySequence.Append(curImage.DOFade(0, 0.5F).OnComplete(() => {
            transform.DOMove(startPos, 0);
            gameObject.SetActive(false);
            curImage.material = material;
        }));      
        // DrawCard is raised at once, not after the fade. The pending auto-draw is stopped so it
        // cannot raise DrawCard a second time.
        this.parent.DrawCard();  
        if (waitCoroutine != null)
        {
            StopCoroutine(waitCoroutine);
        }
    }

}
