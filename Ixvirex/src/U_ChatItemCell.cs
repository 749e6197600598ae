/*
 * A scroller cell whose visibility is driven through a CanvasGroup, either instead of or together
 * with activating the GameObject. RectTrans, GroupContainer and RectParnet fetch and cache their
 * components on first use, and Awake fills the transform caches early. IsVisible sets alpha,
 * interactivity and raycast blocking together. SetActive and ObjectEnable change both the active
 * state and visibility, while Show and Hide change visibility only.
 */
using EnhancedUI.EnhancedScroller;
using UnityEngine;

[RequireComponent(typeof(CanvasGroup))]
public class U_ChatItemCell : EnhancedScrollerCellView
{
    private CanvasGroup mGroupContainer;
    private RectTransform mRectTrans;
    private RectTransform mRectParnet;

    /// <summary>
    /// When false, the cell never blocks raycasts, even while it is visible.
    /// </summary>
    public bool CanvasGroupIsBlocksRaycasts = true;

    #region 物件宣告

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

    /// <summary>
    /// 面板的根物件 用來開關面板
    /// </summary>
    public CanvasGroup GroupContainer
    {
        get
        {
            if (mGroupContainer == null)
            {
                mGroupContainer = GetComponent<CanvasGroup>();
            }
            // Adds a CanvasGroup if none is found, so the IsVisible setter always has a component
            // to write to.
            if (mGroupContainer == null)
                mGroupContainer = gameObject.AddComponent<CanvasGroup>();
            return mGroupContainer;
        }
    }

    /// <summary>
    /// 面板Rect的父物件
    /// </summary>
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

    /// <summary>
    /// 該物件是否可視
    /// CanvasGroup.alpha > 0
    /// </summary>
    public bool IsVisible
    {
        // Reports visibility from alpha only, so an inactive GameObject whose alpha is 1 still
        // reads as visible.
        get { return GroupContainer != null && GroupContainer.alpha > 0; }
        set
        {
            GroupContainer.alpha = value ? 1 : 0;
            GroupContainer.interactable = value;
            GroupContainer.blocksRaycasts = CanvasGroupIsBlocksRaycasts && value;
        }
    }

    /// <summary>
    /// 該物件是否開啟
    /// </summary>
    public bool ObjectEnable { get { return gameObject.activeInHierarchy; } set { SetActive(value); IsVisible = value; } }

    #endregion

    protected virtual void Awake()
    {
        // 如果這個面板 沒有指派 就在初始化的時候去找找看自己身上有沒有這些物件
        if (mRectTrans == null)
        {
            mRectTrans = GetComponent<RectTransform>();
        }
        if (mRectParnet == null)
        {
            // The parent is cached once. If the cell is reparented later, RectParnet still points
            // at the old parent.
            mRectParnet = mRectTrans.parent as RectTransform;
        }
    }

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
}
