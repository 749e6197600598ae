/*
 * A ScrollRect that manages a row of TabButtons. It keeps at most one of them on, and when
 * alignmentTarget is set it slides Content so the chosen tab lines up with the parent panel's
 * centre line. Open selects a tab, fires OnTabCallback and records a target position, and Update
 * then eases Content there with SmoothDamp until it is within 0.1 units. After a drag ends, a
 * coroutine waits for the scroll velocity to drop, picks the active tab whose centre, shifted by
 * the last drag delta, is nearest the baseline, and opens it. Starting a new drag cancels both the
 * coroutine and any pending ease.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class Tab : ScrollRect
{
    [SerializeField]
    private List<TabButton> m_TabButtonList = new List<TabButton>();

    public List<TabButton> tabButtonList
    {
        get
        {
            return m_TabButtonList;
        }
        set
        {
            m_TabButtonList = value;
        }
    }

    [SerializeField]
    private RectTransform m_ScrollContent;
    public RectTransform Content
    {
        get { return m_ScrollContent; }
        set { m_ScrollContent = value; }
    }

    [SerializeField]
    private bool m_Dragable;

    public bool dragable
    {
        get
        {
            return m_Dragable;
        }
        set
        {
            m_Dragable = value;
        }
    }

    [SerializeField]
    private bool m_AlignmentTarget;

    public bool alignmentTarget
    {
        get
        {
            return m_AlignmentTarget;
        }
        set
        {
            m_AlignmentTarget = value;
        }
    }

    public Action<TabButton> OnTabCallback;

    private TabButton mCurrentSelect;

    /// <summary>
    /// 阻尼用
    /// </summary>
    private Vector2 mVelocity = Vector2.zero;
    private float mSmoothTime = 0.3f;

    /// <summary>
    /// 開啟停止控制
    /// </summary>
    private bool mStartMove;
    /// <summary>
    /// 最終定位
    /// </summary>
    private Vector2 mTargetPosition;

    /// <summary>
    /// 網格基準線
    /// </summary>
    private Vector3 mBaseLine;

    /// <summary>
    /// 協程位置
    /// </summary>
    private IEnumerator mEnumerator;

    /// <summary>
    /// Serialized copies written by the Horizontal and Vertical setters; the getters read the
    /// ScrollRect's own horizontal and vertical flags instead.
    /// </summary>
    [SerializeField]
    private bool m_HorizontalT;
    public bool Horizontal
    {
        get
        {
            return horizontal;
        }
        set
        {
            horizontal = value;
            m_HorizontalT = value;
        }
    }

    [SerializeField]
    private bool m_VerticalT;
    public bool Vertical
    {
        get
        {
            return vertical;
        }
        set
        {
            vertical = value;
            m_VerticalT = value;
        }
    }

    /// <summary>
    /// Runs only with alignmentTarget on, a Content set and a move requested by TweenPosition; each
    /// frame steps Content toward mTargetPosition.
    /// </summary>
    private void Update()
    {
        if (!alignmentTarget || Content == null)
            return;

        if (!mStartMove)
        {
            return;
        }

        // 因為使用慣性回饋，所以距離判斷應該要比較寬鬆
        if (Vector2.Distance(Content.anchoredPosition, mTargetPosition) > 0.1f)
        {
            var skewing = Vector2.SmoothDamp(Content.anchoredPosition, mTargetPosition, ref mVelocity, mSmoothTime);
            Content.anchoredPosition = skewing;
        }
        else
        {
            // Clearing the flag ends the ease; a gap under 0.1 units is left as it is rather than
            // snapped.
            mStartMove = false;
        }
    }

    public void Open(int page, bool force = false)
    {
        // Page numbers equal list indices, as set by RefreshTabs and RefrashPage; an unknown page
        // is ignored.
        var tabBtn = m_TabButtonList.Find((b) => { return b.page == page; });

        if (tabBtn == null)
            return;

        Open(tabBtn, force);
    }

    public void Open(TabButton button, bool force = false)
    {
        // Reopening the current tab without force only re-centres it, so OnTabCallback does not
        // fire again.
        if (button == mCurrentSelect && !force)
        {
            TweenPosition(button);
            return;
        }

        foreach (var tabButton in m_TabButtonList)
        {
            if (tabButton == null)
                continue;

            // The assignment sets every listed button's isOn, turning the chosen one on and all
            // others off, and the callback and tween run for the chosen one alone; if the button
            // is not in the list, every button ends up off.
            if (tabButton.isOn = (tabButton == button))
            {
                if (OnTabCallback != null)
                    OnTabCallback(tabButton);

                TweenPosition(tabButton);

                mCurrentSelect = tabButton;
            }
        }
    }

    public void RegisterTab(TabButton button)
    {
        m_TabButtonList.Add(button);
        button.tabGroup = this;

        // Renumbers all pages after the append, so the new button's page equals its index.
        RefrashPage();
    }

    public void OnTabClick(TabButton button)
    {
        Open(button);
    }

    protected override void Awake()
    {
        base.Awake();
        // Normalises the serialized isOn flags and page numbers at startup.
        RefreshTabs();
    }

    protected override void Start()
    {
        base.Start();
        // The baseline is taken once here; later moves of the parent panel are not picked up.
        GetBaseLine();
    }

    /// <summary>
    /// A press cancels any pending snap coroutine and the Update ease so they do not fight the
    /// user's drag.
    /// </summary>
    public override void OnInitializePotentialDrag(PointerEventData eventData)
    {
        base.OnInitializePotentialDrag(eventData);

        if (mEnumerator != null)
        {
            StopCoroutine(mEnumerator);
        }

        mStartMove = false;
    }

    public override void OnBeginDrag(PointerEventData eventData)
    {
        base.OnBeginDrag(eventData);

        if (mEnumerator != null)
        {
            StopCoroutine(mEnumerator);
        }

        mStartMove = false;
    }

    public override void OnDrag(PointerEventData eventData)
    {
        // With dragable off the content does not follow the pointer, yet begin and end drag still
        // run, so a release can still trigger a snap.
        if (dragable)
            base.OnDrag(eventData);
    }

    public override void OnEndDrag(PointerEventData eventData)
    {
        base.OnEndDrag(eventData);

        // Without alignment, the base ScrollRect inertia is left alone.
        if (!alignmentTarget || Content == null)
            return;

        if (mEnumerator != null)
        {
            StopCoroutine(mEnumerator);
        }

        mEnumerator = CoWaitSlow(eventData);
        StartCoroutine(mEnumerator);
    }

    /// <summary>
    /// 拖移結束後等待慢下來
    /// </summary>
    /// <param name="eventData"></param>
    /// <returns></returns>
    private IEnumerator CoWaitSlow(PointerEventData eventData)
    {
        // Waits while either axis of the ScrollRect velocity is above 1000, so the snap starts
        // only once the inertia has slowed.
        while (System.Math.Abs(velocity.x) > 1000 || System.Math.Abs(velocity.y) > 1000)
        {
            yield return null;
        }

        Vector3[] corner = new Vector3[4];
        // moment is the last pointer delta along the scroll axis; adding it to each centre makes
        // the pick lean toward the direction of the final drag motion.
        float moment = (Horizontal) ? eventData.delta.x : eventData.delta.y;

        // Example: with baseline x 500, active centres at 200, 480 and 900, and a moment of 10,
        // the diffs are 290, 10 and 410, so index 1 wins; a tab is picked only if it is closer
        // than 1024, and otherwise index 0 is used.
        float minDiff = 1024f;
        int minIndex = 0;

        for (int i = 0; i < tabButtonList.Count; i++)
        {
            if (!tabButtonList[i].gameObject.activeInHierarchy)
                continue;

            tabButtonList[i].tabButton.GetWorldCorners(corner);

            Vector3 LB = corner[0];
            Vector3 LT = corner[1];
            Vector3 RT = corner[2];
            Vector3 RB = corner[3];

            // Horizontal uses the bottom edge midpoint, whose x is the centre x, and vertical uses
            // the left edge midpoint, whose y is the centre y, matching GetBaseLine so both values
            // are world positions.
            var middle = (Horizontal) ? (LB + RB) / 2 : (LT + LB) / 2;
            float diff = (Horizontal) ? System.Math.Abs(mBaseLine.x - (middle.x + moment)) : System.Math.Abs(mBaseLine.y - (middle.y + moment));
            if (diff < minDiff)
            {
                minDiff = diff;
                minIndex = i;
            }
        }

        TweenPosition(tabButtonList[minIndex]);
        Open(tabButtonList[minIndex]);
    }

    private void RefreshTabs()
    {
        // 第一個開啟一定是true
        var first = m_TabButtonList.Find((t) => { var one = true; return t.isOn == one; });

        // The first button whose serialized isOn is true stays on and every other button is turned
        // off; if none is on, all stay off.
        for (int i = 0; i < m_TabButtonList.Count; i++)
        {
            m_TabButtonList[i].isOn = (m_TabButtonList[i] == first);
            m_TabButtonList[i].page = i;
        }
    }

    /// <summary>
    /// 取得基線位置
    /// </summary>
    private void GetBaseLine()
    {
        // The baseline is the parent panel's centre line in world space; if the parent has no
        // RectTransform, the screen centre is used.
        var panelRect = transform.parent.GetComponent<RectTransform>();
        if (panelRect != null)
        {
            Vector3[] corner = new Vector3[4];
            panelRect.GetWorldCorners(corner);

            Vector3 LB = corner[0];
            Vector3 LT = corner[1];
            Vector3 RT = corner[2];
            Vector3 RB = corner[3];

            mBaseLine = (Horizontal) ? (LB + RB) / 2 : (LT + LB) / 2;
        }
        else
        {
            mBaseLine = new Vector3(Screen.width / 2f, Screen.height / 2f, 0f);
        }
    }

    private void TweenPosition(TabButton btn)
    {
        if (!alignmentTarget || Content == null)
            return;

        // Content is moved by the negative of the tab's anchoredPosition on the scroll axis and
        // keeps the other axis, e.g. a tab at x 300 gives a target x of -300.
        if (Horizontal)
        {
            mTargetPosition = new Vector2(-btn.tabButton.anchoredPosition.x, Content.anchoredPosition.y);
        }
        else
        {
            mTargetPosition = new Vector2(Content.anchoredPosition.x, -btn.tabButton.anchoredPosition.y);
        }

        mStartMove = true;
    }

    private void RefrashPage()
    {

        // Only renumbers; the isOn states are left as they are.
        for (int i = 0; i < m_TabButtonList.Count; i++)
        {
            m_TabButtonList[i].page = i;
        }
    }
}
