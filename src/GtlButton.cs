/*
 * Turns pointer events on a UI object into UnityEvents for press, release, drag, click, double
 * click and hold. A release within 0.5 s of the press fires onClick, and a pointer click within
 * 0.5 s of the previous one fires onDblClick. While the pointer is held, Update fires onHold every
 * 0.5 s.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class GtlButton : MonoBehaviour, IPointerClickHandler, IDragHandler, IBeginDragHandler, IEndDragHandler, IPointerDownHandler, IPointerUpHandler
{
    public UnityEvent onBeginDrag = new UnityEvent();
    public UnityEvent onDrag = new UnityEvent();
    public UnityEvent onEndDrag = new UnityEvent();
    public UnityEvent onPointerDown = new UnityEvent();
    public UnityEvent onPointerUp = new UnityEvent();
    public UnityEvent onDblClick = new UnityEvent();
    public UnityEvent onClick = new UnityEvent();
    public UnityEvent onHold = new UnityEvent();
    float lastDownTime = 0;
    float lastClickTime = 0;
    bool inHolding = false;

   

    // Update is called once per frame
    void Update()
    {
        // lastDownTime is reset after each tick, so onHold repeats every 0.5 s for as long as the
        // pointer stays down.
        if (inHolding && Time.time - lastDownTime > 0.5f)
        { 
            Debug.Log("mouse down ing....");
            this.onHold.Invoke();
            lastDownTime = Time.time;
        }
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        onBeginDrag.Invoke();
    }

    public void OnDrag(PointerEventData eventData)
    {
        onDrag.Invoke();
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        onEndDrag.Invoke();
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        // Uses Unity's own click event, which is separate from the press/release timing behind
        // onClick; onClick is not fired here.
        if (Time.time - lastClickTime < 0.5f)
        {
            onDblClick.Invoke();
        }
        lastClickTime = Time.time;
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        Debug.Log("mouse down");
        inHolding = true;
        lastDownTime = Time.time;
        this.onPointerDown.Invoke();
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        inHolding = false;
        // Measured from the press or from the latest hold tick, so a 0.7 s press with a tick at
        // 0.5 s still fires onClick.
        if (Time.time - lastDownTime < 0.5f)
        {
            this.onClick.Invoke();
        }
        this.onPointerUp.Invoke();
    }
}
