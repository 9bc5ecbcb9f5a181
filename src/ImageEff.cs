/*
 * A UI image that can be dragged with one finger and pinch-zoomed with two. Update counts touches
 * every frame and sets isSinglePressing, which gates the drag handlers. Pinching compares finger
 * distance between frames and steps the scale up or down within 1 to 3. A one-finger release that
 * did not drag fires onPointerUp. reset restores the starting position.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;


//单指拖拽，双指缩放
public class ImageEff : MonoBehaviour, IBeginDragHandler, IEventSystemHandler, IDragHandler, IEndDragHandler, IPointerUpHandler
{
    /// <summary>
    /// The anchored position captured in Start, restored by reset.
    /// </summary>
    Vector2 resetPos;

    /// <summary>
    /// The distance from the image position to the grab point, so the image keeps that grip while
    /// dragging.
    /// </summary>
    Vector2 offset = Vector2.zero;
    Vector2 curPos;

    //单指拖拽和双指缩放是否在触发

    bool isPressing = false;
    /// <summary>
    /// This is set only in Update: true with exactly one touch and false with several. With no
    /// touches it keeps its last value.
    /// </summary>
    bool isSinglePressing = false;

    public UnityEvent onPointerUp = new UnityEvent();



    /// <summary>
    /// Finger positions from the previous pinch frame, used to decide between zooming in and
    /// zooming out.
    /// </summary>
    Vector2 oldPos1;
    Vector2 oldPos2;
    // Start is called before the first frame update
    void Start()
    {
        var p = transform.GetComponent<RectTransform>().anchoredPosition;

        resetPos = new Vector2(p.x, p.y);
        curPos = new Vector2(p.x, p.y);
    }
    public void reset()
    {
        transform.GetComponent<RectTransform>().anchoredPosition = resetPos;
        curPos = resetPos;
        isPressing = false;
    }
    #region 拖拽实现

    public void OnBeginDrag(PointerEventData eventData)
    {
        if (!isSinglePressing) return;
        // Example: a pointer at (500,300) with curPos (100,50) gives an offset of (400,250).
        // Moving the pointer to (520,310) then sets curPos to (120,60).
        offset = eventData.position - curPos;
        isPressing = true;
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (!isSinglePressing) return;
        curPos = eventData.position - offset;
        transform.GetComponent<RectTransform>().anchoredPosition = curPos;
        isPressing = true;
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        isPressing = false;

    }

    //单指点击松开，reset
    public void OnPointerUp(PointerEventData eventData)
    {
        // Pointer-up is delivered before end-drag, so after a drag isPressing is still true and
        // onPointerUp is suppressed. Only a tap without a drag fires it.
        if (!isSinglePressing) return;
        if (isPressing) return;
        onPointerUp.Invoke();
    }
    #endregion

    #region 双指缩放实现
    void Update()
    {
        // A single touch enables dragging and skips the pinch logic for this frame.
        if (Input.touchCount == 1)
        {
            isSinglePressing = true;
            return;
        }

        if (Input.touchCount > 1)
        {
            this.isSinglePressing = false;
            // A new pinch starts from where the two fingers are now.
            if (Input.GetTouch(1).phase == TouchPhase.Began)
            {
                // Both fingers are recorded the frame the second finger lands, so the first
                // comparison does not use stale positions.
                oldPos1 = Input.GetTouch(0).position;
                oldPos2 = Input.GetTouch(1).position;
                return;
            }
            //判断两根手指是否有移动

            if (Input.GetTouch(0).phase == TouchPhase.Moved || Input.GetTouch(1).phase == TouchPhase.Moved)
            {
                Vector2 newPos1 = Input.GetTouch(0).position;
                Vector2 newPos2 = Input.GetTouch(1).position;
                //判断两次距离
                if (isEnlarge(oldPos1, oldPos2, newPos1, newPos2))
                {
                    //放大
                    float s = this.transform.GetComponent<RectTransform>().localScale.z + 0.02f;
                    // Zooming in adds 0.02 per moved frame and caps at 3: 2.99 becomes 3.01 and is
                    // clamped to 3.
                    s = s > 3 ? 3 : s;

                    this.transform.GetComponent<RectTransform>().localScale = new Vector3(s, s, s);
                }
                else
                {
                    //缩小
                    float s = this.transform.GetComponent<RectTransform>().localScale.z - 0.1025f;
                    // Zooming out steps down faster, by 0.1025 per frame, and floors at 1: 1.05
                    // becomes 0.9475 and is clamped to 1.
                    s = s < 1 ? 1 : s;

                    this.transform.GetComponent<RectTransform>().localScale = new Vector3(s, s, s);
                }
                // The new positions become the baseline, so each frame compares only against the
                // previous one.
                oldPos1 = newPos1;
                oldPos2 = newPos2;

            }


        }

    }


    /// <summary>
    /// Returns true only when the fingers moved apart. An unchanged distance counts as shrinking.
    /// </summary>
    bool isEnlarge(Vector2 op1, Vector2 op2, Vector2 np1, Vector2 np2)
    {
        //上一次两个触摸点的距离
        float oldDistance = Mathf.Sqrt((op1.x - op2.x) * (op1.x - op2.x) + (op1.y - op2.y) * (op1.y - op2.y));
        //本次两个触摸点的距离
        float newDistance = Mathf.Sqrt((np1.x - np2.x) * (np1.x - np2.x) + (np1.y - np2.y) * (np1.y - np2.y));

        if (oldDistance < newDistance)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    #endregion
}
