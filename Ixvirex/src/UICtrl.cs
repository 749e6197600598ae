/*
 * Shows and hides a uGUI container through its CanvasGroup instead of deactivating it, and caches
 * its RectTransform, parent and CanvasGroup on first lookup. UGUISingleton adds a static Instance
 * that each derived container sets in Awake and clears in OnDestroy.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[NullCheckable]
[RequireComponent(typeof(CanvasGroup))]
public class UGUIContainer : MonoBehaviour {

    CanvasGroup mGroupContainer;
    RectTransform mRectTrans;
    RectTransform mRectParnet;

    /// <summary>
    /// When false, a visible container stays interactable but lets raycasts pass through to
    /// whatever lies behind it.
    /// </summary>
    public bool CanvasGroupIsBlocksRaycasts = true;

    public RectTransform RectTrans 
    {
        get 
        {
            if (mRectTrans == null) mRectTrans = GetComponent<RectTransform>();
            return mRectTrans;
        }
    }

    public CanvasGroup GroupContainer {
        get {
            if (mGroupContainer == null)
                mGroupContainer = GetComponent<CanvasGroup> ();
            if (mGroupContainer == null)
                mGroupContainer = gameObject.AddComponent<CanvasGroup> ();
            return mGroupContainer;
        }
    }

    public RectTransform RectParnet 
    {
        get 
        {
            // Cached on first access, so a later reparent is not reflected here.
            if (mRectParnet == null) mRectParnet = RectTrans.parent as RectTransform;
            return mRectParnet;
        }
    }

    public bool IsVisible {
        get {
            // Any alpha above 0, even partway through a fade, reads as visible.
            return GroupContainer != null && GroupContainer.alpha > 0;
        }
        set {
            GroupContainer.alpha = value ? 1 : 0;
            GroupContainer.interactable = value;
            GroupContainer.blocksRaycasts = CanvasGroupIsBlocksRaycasts && value;
        }
    }

    /// <summary>
    /// The setter goes through SetActive, which toggles both the GameObject and the CanvasGroup
    /// visibility.
    /// </summary>
    public bool ObjectEnable
    {
        get { return gameObject.activeInHierarchy == true; }
        set 
        {
            SetActive(value);
            IsVisible = value;
        }
    }

    protected virtual void Awake() 
    {
        if (mRectTrans == null) mRectTrans = GetComponent<RectTransform>();
        if (mRectParnet == null) mRectParnet = mRectTrans.parent as RectTransform;
    }

    [ContextMenu("關閉 這個頁面")]
    public virtual void Hide () {
        IsVisible = false;
    }
    [ContextMenu("開啟 這個頁面")]
    public virtual void Show () {
        IsVisible = true;
    }
    public void SetActive(bool b)
    {
        this.gameObject.SetActive(b);
        IsVisible = b;
    }
}

[NullCheckable]
[RequireComponent(typeof(CanvasGroup))]
public abstract class UGUISingleton<T> : UGUIContainer where T : UGUIContainer {
    public static T Instance;

    protected override void Awake()
    {
        base.Awake();
        // The most recently awoken container of type T becomes Instance.
        Instance = this as T;
    }

    protected virtual void OnDestroy()
    {
        Instance = null;
    }
}
