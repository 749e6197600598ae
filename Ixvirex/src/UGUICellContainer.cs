/*
 * A scroller cell view that lazily caches its RectTransform, parent and CanvasGroup, and shows or
 * hides itself through the CanvasGroup's alpha, interactable and raycast flags. SetActive and
 * ObjectEnable change both the GameObject's active state and this visibility together.
 */
using EnhancedUI.EnhancedScroller;
using UnityEngine;

public class UGUICellContainer : EnhancedScrollerCellView
{
    public RectTransform RectTrans
    {
        get
        {
            if (mRectTrans == null)
            {
                mRectTrans = GetComponent<RectTransform>();
            }
            return mRectTrans;
        }
    }
    public CanvasGroup GroupContainer
    {
        get
        {
            if (mGroupContainer == null)
            {
                mGroupContainer = GetComponent<CanvasGroup>();
            }
            // A missing CanvasGroup is added on first access, so this getter does not return null
            // and IsVisible effectively reports whether alpha is above 0.
            if (mGroupContainer == null)
            {
                mGroupContainer = gameObject.AddComponent<CanvasGroup>();
            }
            return mGroupContainer;
        }
    }
    public RectTransform RectParnet
    {
        get
        {
            if (mRectParnet == null)
            {
                mRectParnet = RectTrans.parent as RectTransform;
            }
            return mRectParnet;
        }
    }

    public bool CanvasGroupIsBlocksRaycasts = true;

    public bool IsVisible
    {
        get
        {
            return GroupContainer != null && GroupContainer.alpha > 0;
        }
        set
        {
            GroupContainer.alpha = value ? 1 : 0;
            GroupContainer.interactable = value;
            // Raycasts are blocked only when the cell is visible and CanvasGroupIsBlocksRaycasts
            // is true, so a visible cell can be set to let clicks pass through.
            GroupContainer.blocksRaycasts = CanvasGroupIsBlocksRaycasts && value;
        }
    }
    public bool ObjectEnable
    {
        get
        {
            // Reads activeInHierarchy, so an active cell under an inactive parent reads false.
            return gameObject.activeInHierarchy; ;
        }

        set
        {
            // SetActive already sets IsVisible, so the assignment after it repeats the same value.
            SetActive(value);
            IsVisible = value;
        }
    }

    protected virtual void Awake()
    {
        if (mRectTrans == null)
        {
            mRectTrans = GetComponent<RectTransform>();
        }

        if (mRectParnet == null)
        {
            mRectParnet = mRectTrans.parent as RectTransform;
        }
    }

    #region _ Public Function
    [ContextMenu("關閉 這個頁面")]
    public virtual void Hide()
    {
        IsVisible = false;
    }
    [ContextMenu("開啟 這個頁面")]
    public virtual void Show()
    {
        IsVisible = true;
    }

    public void SetActive(bool b)
    {
        gameObject.SetActive(b);
        IsVisible = b;
    }

    #endregion

    private CanvasGroup mGroupContainer;
    private RectTransform mRectTrans;
    private RectTransform mRectParnet;
}
