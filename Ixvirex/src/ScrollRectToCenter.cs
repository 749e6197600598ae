/*
 * Adds horizontal snapping to ScrollRect. After a drag ends and the horizontal speed drops below
 * 1000, content that has scrolled past its first or last active child is eased back so that child
 * sits centered. MoveToCenter eases to any given child the same way. Update moves the content with
 * SmoothDamp until it reaches the target.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ScrollRectToCenter : ScrollRect
{
    /// <summary>
    /// doCheck enables the out-of-range test after a drag, and doMove enables easing toward
    /// targetPos.
    /// </summary>
    bool doCheck;
    bool doMove;
    float dampVelocity, targetPos;
    RectTransform left, right;

    protected override void Start()
    {
        base.Start();
        // Centering places content at the negated x of a child, which holds only when the content
        // is anchored at horizontal center.
        if (content.anchorMin.x != 0.5f || content.anchorMax.x != 0.5f)
        {
            UnityEngine.Debug.LogError("anchor need to be in the middle");
        }
    }

    /// <summary>
    /// A new touch stops the snap check, so it does not pull against the finger.
    /// </summary>
    public override void OnInitializePotentialDrag(PointerEventData eventData)
    {
        base.OnInitializePotentialDrag(eventData);
        doCheck = false;
    }

    public override void OnBeginDrag(PointerEventData eventData)
    {
        base.OnBeginDrag(eventData);
        doCheck = false;
        doMove = false;
    }

    public override void OnEndDrag(PointerEventData eventData)
    {
        base.OnEndDrag(eventData);
        doCheck = true;
        doMove = false;
    }

    void Update()
    {
        if (doCheck)
        {
            // Waits until inertia has slowed below 1000 units per second before testing the
            // bounds.
            if (Mathf.Abs(velocity.x) < 1000)
            {
                Transform t = null;
                left = null;
                right = null;
                for (int i = 0; i < content.childCount; i++)
                {
                    t = content.GetChild(i);
                    if (!t.gameObject.activeInHierarchy)
                    {
                        continue;
                    }
                    if(left == null) 
                    {
                        left = t as RectTransform;
                    }
                    right = t as RectTransform;
                }
                // Example: if the first active child is at x -200, the content x limit is 200, so
                // content at 250 eases back to 200. If both tests pass, the right-hand target wins
                // because it is assigned last.
                if (left != null && content.anchoredPosition.x > -left.anchoredPosition.x)
                {
                    doMove = true;
                    targetPos = -left.anchoredPosition.x;
                }
                if (right != null && content.anchoredPosition.x < -right.anchoredPosition.x)
                {
                    doMove = true;
                    targetPos = -right.anchoredPosition.x;
                }
            }
        }
        if (doMove)
        {
            // SmoothDamp over about 0.1 seconds, keeping dampVelocity between frames and leaving y
            // unchanged.
            content.anchoredPosition = new Vector2(
                Mathf.SmoothDamp(content.anchoredPosition.x, targetPos, ref dampVelocity, 0.1f),
                content.anchoredPosition.y);
            doMove = !Mathf.Approximately(content.anchoredPosition.x, targetPos);
        }
    }

    /// <summary>
    /// Cancels the bounds check and eases so that rectTrans ends up at the center.
    /// </summary>
    public void MoveToCenter(RectTransform rectTrans)
    {
        doMove = true;
        doCheck = false;
        targetPos = -rectTrans.anchoredPosition.x;
    }
}
