/*
 * Virtualises a long list in DragPanel: it builds only enough cells to cover the viewport plus a
 * margin, then recycles them as the content scrolls. Virtualize sizes the content to hold every
 * data item, lays out the first cells and hands each cell its item through
 * IUGUIVirtualScrollingTile. Update measures how far the content has moved from m_Origin, in item
 * strides, and compares that against mInterval. ShiftFirst moves the front cell to the back when
 * scrolling forward, and ShiftLast does the reverse; each rebinds that cell's data and moves
 * m_Origin.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

[NullCheckable]
public class UGUIClipHelpper : ScrollRect
{
    /// <summary>
    /// DragPanel is the ScrollRect whose content holds the cells, while this component's own
    /// RectTransform supplies the viewport size.
    /// </summary>
    public ScrollRect DragPanel;
    [SkipNullCheck]
    public GameObject AddPrefabItem;

    /// <summary>
    /// Pooled cell instances, reused across Virtualize calls until ClearItem destroys them.
    /// </summary>
    public List<CanvasGroup> Cells;
    /// <summary>
    /// Gap added to the item length along the scroll axis to get the stride mCheckSize.
    /// </summary>
    public float Spacing;

    private RectTransform mRectPanel;
    /// <summary>
    /// 是否強制被性質影響
    /// true 以Y方向計算， false X
    /// </summary>
    private bool mIsForceExpandHeight = true;
    /// <summary>
    /// 開啟停止控制
    /// </summary>
    private bool mStartMove;
    /// <summary>
    /// data
    /// </summary>
    private IList mData;
    /// <summary>
    /// 單位渲染容積
    /// </summary>
    private float mCheckSize;
    /// <summary>
    /// 原點位置
    /// </summary>
    private Vector3 m_Origin;
    /// <summary>
    /// 渲染數量
    /// </summary>
    private int m_FirstIndex, m_LastIndex;
    /// <summary>
    /// 強制刷新用
    /// </summary>
    private LayoutGroup mGroup;
    /// <summary>
    /// 建立數量
    /// </summary>
    private int mCreateNum;
    /// <summary>
    /// 預留數量
    /// </summary>
    private int mInterval = 3;

    /// <summary>
    /// 初始化
    /// </summary>
    /// <param name="backingList"></param>
    public void Virtualize(IList backingList, bool isResetData = false)
    {
        if (mRectPanel == null)
        {
            mRectPanel = GetComponent<RectTransform>();
        }

        enabled = true;

        if (mRectPanel == null)
        {
            enabled = false;
            return;
        }

        if (AddPrefabItem == null)
        {
            enabled = false;
            return;
        }

        // A null or empty list disables the component and destroys every cell.
        if (backingList == null || backingList.Count == 0)
        {
            enabled = false;
            ClearItem();
            return;
        }

        // 如果都為true or 都為 false 則一律以 Y 方向計算
        if ((DragPanel.horizontal && DragPanel.vertical) || (!DragPanel.horizontal && !DragPanel.vertical))
        {
            // Picks the axis from mIsForceExpandHeight, which starts true and afterwards holds the
            // axis of the previous run.
            DragPanel.vertical = mIsForceExpandHeight;
            DragPanel.horizontal = !mIsForceExpandHeight;
        }

        // With cells already built, a second call without isResetData stops here, and mData keeps
        // the old list.
        if (Cells.Count > 0 && !isResetData) return;
        if (Cells.Count > 0 && isResetData)
        {
            // ResetItem hides the existing cells and zeroes the scroll position so they can be
            // rebound below.
            ResetItem();
        }

        // The prefab must carry an IUGUIVirtualScrollingTile component; otherwise nothing is laid
        // out.
        if (GetVirtualTile(AddPrefabItem) != null)
        {
            // Restored to 3 because MoveOriginUpLeft lowers it to 1 after a shift.
            mInterval = 3;
            mData = backingList;
            mIsForceExpandHeight = DragPanel.vertical;

            var layout = AddPrefabItem.GetComponent<LayoutElement>();
            Vector2 itemSize = Vector2.zero;
            if (layout != null)
            {
                // The item size comes from the LayoutElement min sizes, falls back to the
                // preferred sizes, and then, per axis, to the prefab's rect size for any axis that
                // is still zero or negative.
                itemSize = new Vector2(layout.minWidth > 0 ? layout.minWidth : layout.preferredWidth, layout.minHeight > 0 ? layout.minHeight : layout.preferredHeight);
                if (itemSize.x <= 0 && itemSize.y <= 0)
                {
                    itemSize = new Vector2(layout.preferredWidth, layout.preferredHeight);
                }
            }

            if (itemSize.x <= 0 || itemSize.y <= 0)
            {
                var rectSize = AddPrefabItem.GetComponent<RectTransform>().rect.size;
                if (itemSize.x <= 0) itemSize.x = rectSize.x;
                if (itemSize.y <= 0) itemSize.y = rectSize.y;
            }

            // Fails only when both axes are unusable; a single non-positive axis is kept as it is.
            if (itemSize.x <= 0 && itemSize.y <= 0)
            {
                Debug.LogError("找不到可以比對的物件");
                enabled = false;
                return;
            }

            mCheckSize = (mIsForceExpandHeight) ? itemSize.y : itemSize.x;
            mCheckSize += Spacing;

            var checkNum = (mIsForceExpandHeight) ? mRectPanel.rect.size.y : mRectPanel.rect.size.x;

            // Example: a 500 tall viewport with 100 tall items and a Spacing of 20 gives a stride
            // of 120 and ceil(500 / 120) = 5, plus 2 × 3 margin cells, for 11 cells.
            mCreateNum = (int)System.Math.Ceiling(checkNum / mCheckSize) + mInterval * 2;

            // Vertical content is anchored top centre and horizontal content left middle, so
            // sizeDelta is the full content size and the cell positions count from the top or left
            // edge.
            DragPanel.content.anchorMax = (mIsForceExpandHeight) ? new Vector2(0.5f, 1f) : new Vector2(0f, 0.5f);
            DragPanel.content.anchorMin = (mIsForceExpandHeight) ? new Vector2(0.5f, 1f) : new Vector2(0f, 0.5f);
            // The content length is count × stride; for example, 50 items at 120 give 6000.
            DragPanel.content.sizeDelta = (mIsForceExpandHeight) ? new Vector2(mRectPanel.rect.size.x, backingList.Count * mCheckSize) : new Vector2(backingList.Count * mCheckSize, mRectPanel.rect.size.y);

            // 可捲動判定
            if (mIsForceExpandHeight)
            {
                // Scrolling on the axis is turned off when all the items fit in the viewport.
                DragPanel.vertical = checkNum < DragPanel.content.rect.size.y;
            }
            else
            {
                DragPanel.horizontal = checkNum < DragPanel.content.rect.size.x;
            }

            //這個主要是用來校正因為SizeDelta帶來的位置參數，因為負值SizeDelta會導致child物件跟隨偏移
            DragPanel.content.anchoredPosition = Vector2.zero;

            m_FirstIndex = 0;
            m_LastIndex = 0;
            for (int i = 0; i < mCreateNum; i++)
            {
                // When the pool holds more cells than there are data items, the extra cells are
                // not touched, so after a reset they stay hidden.
                if (i < backingList.Count)
                {
                    GameObject go;
                    CanvasGroup group;
                    // New cells are instantiated only past the pool's current size; existing ones
                    // are reused in order.
                    if (Cells.Count <= i)
                    {
                        go = uGUITools.AddPrefab(DragPanel.content.gameObject, AddPrefabItem);
                        group = go.GetComponent<CanvasGroup>();
                        if (group == null)
                        {
                            group = go.AddComponent<CanvasGroup>();
                        }

                        Cells.Add(group);
                    }
                    else
                    {
                        go = Cells[i].gameObject;
                        group = Cells[i];
                    }

                    IUGUIVirtualScrollingTile iObj = GetVirtualTile(go);
                    var rectTra = go.GetComponent<RectTransform>();
                    go.SetActive(true); //啟動
                    go.transform.localScale = Vector3.one; //防止縮放造成奇怪現象
                    rectTra.sizeDelta = itemSize; //尺寸
                    SetCellVisible(group, true); //Alpha

                    // 做一次基礎校正
                    rectTra.pivot = new Vector2(rectTra.pivot.x, 1f);

                    // Cell i is placed i strides down or right from the content origin, e.g. cell
                    // 3 at y -360 with a 120 stride.
                    if (mIsForceExpandHeight)
                    {
                        rectTra.anchoredPosition = new Vector2(0f, i * -mCheckSize);
                    }
                    else
                    {
                        rectTra.anchoredPosition = new Vector2(i * mCheckSize, 0f);
                    }

                    m_LastIndex = i;
                    go.name = "Item : " + m_LastIndex;
                    // Sibling order follows data order.
                    rectTra.SetSiblingIndex(i);

                    iObj.VirtualScrollItemIndex = i;
                    iObj.OnScrollPanelItemVirtualize(mData[i]);
                }
            }

            // Update recycles only while this flag is set, which needs at least one cell.
            mStartMove = (Cells.Count > 0);

            if (mGroup == null)
            {
                // Cached so the shift methods can disable the layout group once they position
                // cells by hand, since an enabled group would place its children itself.
                mGroup = DragPanel.content.GetComponent<LayoutGroup>();
            }

            Canvas.ForceUpdateCanvases();
        }
    }

    /// <summary>
    /// 清除所有項目
    /// </summary>
    private void ClearItem()
    {
        // Destroys every cell and replaces the list, so the next Virtualize builds a fresh pool.
        for (int i = 0; i < Cells.Count; i++)
        {
            Destroy(Cells[i].gameObject);
        }
        Cells = new List<CanvasGroup>();

        // 停止移動
        mStartMove = false;
        DragPanel.StopMovement();

        // 這個主要是用來校正因為SizeDelta帶來的位置參數，因為負值SizeDelta會導致child物件跟隨偏移
        DragPanel.content.anchoredPosition = Vector2.zero;
        // Zeroing m_Origin together with the content position makes GetInterval read 0 straight
        // after.
        m_Origin = Vector3.zero;
    }

    private void ResetItem()
    {
        // Hides but keeps the cells; Virtualize then rebinds and reshows the ones it needs.
        foreach (var cell in this.Cells)
        {
            SetCellVisible(cell, false);
        }

        // 停止移動
        mStartMove = false;
        DragPanel.StopMovement();

        // 這個主要是用來校正因為SizeDelta帶來的位置參數，因為負值SizeDelta會導致child物件跟隨偏移
        DragPanel.content.anchoredPosition = Vector2.zero;
        m_Origin = Vector3.zero;
    }

    private void SetCellVisible(CanvasGroup group, bool visible)
    {
        // Besides alpha, interactable and blocksRaycasts are cleared so that hidden cells take no
        // input.
        group.alpha = (visible) ? 1f : 0f;
        group.interactable = visible;
        group.blocksRaycasts = visible;
    }

    protected override void Awake()
    {
        mRectPanel = GetComponent<RectTransform>();
        // Disabling here also keeps Update from running without a DragPanel.
        if (mRectPanel == null || DragPanel == null)
        {
            Debug.LogError("mRectPanel == null || DragPanel == null");
            enabled = false;
            return;
        }

        Cells = new List<CanvasGroup>();
    }

    private void Update()
    {
        // Loops so that a large jump in one frame recycles as many cells as it needs. Example with
        // a 120 stride: once content y exceeds origin + 360, the first shift moves the origin by
        // 360 and sets mInterval to 1, after which each further 120 of travel shifts one more
        // cell.
        while(mStartMove)
        {
            if (GetInterval() > mInterval)
            {
                ShiftFirst();
            }
            else
            {
                break;
            }
        }

        while (mStartMove)
        {
            // Backward recycling runs when the offset falls below -mInterval strides.
            if (GetInterval() < -mInterval)
            {
                ShiftLast();
            }
            else
            {
                break;
            }
        }
    }

    protected override void LateUpdate()
    {
        base.LateUpdate();

        // 刷新完後再去做可捲動判定
        if (horizontalScrollbar != null)
        {
            // Hides this component's own scrollbar when its size is exactly 1, meaning the content
            // fits; the vertical bar is only checked when there is no horizontal one.
            horizontalScrollbar.SetActive(horizontalScrollbar.size != 1f);
        }
        else if (verticalScrollbar != null)
        {
            verticalScrollbar.SetActive(verticalScrollbar.size != 1f);
        }
    }

    /// <summary>
    /// 取得更新用接口
    /// </summary>
    /// <param name="obj"></param>
    /// <returns></returns>
    private IUGUIVirtualScrollingTile GetVirtualTile(GameObject obj)
    {
        // Returns the first MonoBehaviour on the object that implements the tile interface, or
        // null when none does.
        var comps = obj.GetComponents<MonoBehaviour>();
        foreach (var comp in comps)
        {
            var iObj = comp as IUGUIVirtualScrollingTile;
            if (iObj != null)
            {
                return iObj;
            }
        }
        return null;
    }

    private float GetInterval()
    {
        float interval;

        // The offset in strides is positive when scrolling forward, with content moving up (y
        // rising) or left (x falling); e.g. content y 400 against origin 0 at a 120 stride gives
        // 3.33.
        if (!mIsForceExpandHeight)
        {
            interval = (m_Origin.x - DragPanel.content.anchoredPosition.x) / mCheckSize;
        }
        else
        {
            interval = (DragPanel.content.anchoredPosition.y - m_Origin.y) / mCheckSize;
        }

        return interval;
    }

    /// <summary>
    /// 從後到前位移
    /// </summary>
    /// <returns></returns>
    private GameObject ShiftFirst()
    {
        // The front cell moves to the end of the list and is placed Cells.Count strides further
        // along, e.g. 11 × 120 = 1320 down, while both index counters advance by one.
        var now = Cells[0];
        Cells.RemoveAt(0);
        Cells.Add(now);

        if (!mIsForceExpandHeight)
        {
            now.transform.localPosition = now.transform.localPosition + new Vector3(mCheckSize * Cells.Count, 0, 0);
        }
        else
        {
            now.transform.localPosition = now.transform.localPosition - new Vector3(0, mCheckSize * Cells.Count, 0);
        }

        m_FirstIndex++;
        m_LastIndex++;

        // A cell past the end of the data is made transparent, and RefreshData skips it, so it
        // keeps its old content.
        now.alpha = (m_LastIndex >= mData.Count) ? 0 : 1;

        now.name = "Item : " + m_LastIndex;
        RefreshData(now.gameObject, m_LastIndex);

        MoveOriginUpLeft(true);

        // Forward shifts disable the layout group only after m_LastIndex passes mCreateNum, while
        // backward shifts disable it on the first shift.
        if (mGroup != null && mGroup.enabled && m_LastIndex > mCreateNum)
            mGroup.enabled = false;

        return now.gameObject;
    }
    /// <summary>
    /// 從前到後位移
    /// </summary>
    /// <returns></returns>
    private GameObject ShiftLast()
    {
        // Mirror of ShiftFirst: the last cell moves to the front, both counters drop by one, and
        // the cell is made transparent when its index falls below 0.
        var now = Cells[Cells.Count - 1];
        Cells.RemoveAt(Cells.Count - 1);
        Cells.Insert(0, now);

        if (!mIsForceExpandHeight)
        {
            now.transform.localPosition = now.transform.localPosition - new Vector3(mCheckSize * Cells.Count, 0, 0);
        }
        else
        {
            now.transform.localPosition = now.transform.localPosition + new Vector3(0, mCheckSize * Cells.Count, 0);
        }

        m_FirstIndex--;
        m_LastIndex--;

        now.name = "Item : " + m_FirstIndex;
        RefreshData(now.gameObject, m_FirstIndex);
        now.alpha = (m_FirstIndex < 0) ? 0 : 1;

        MoveOriginUpLeft(false);

        if (mGroup != null && mGroup.enabled)
            mGroup.enabled = false;

        return now.gameObject;
    }

    private void RefreshData(GameObject obj, int index)
    {
        var backingList = this.mData;

        // Out-of-range indices leave the cell's previous data in place.
        if (backingList == null || index >= backingList.Count || index < 0)
            return;
        var iObj = GetVirtualTile(obj);
        if (iObj != null)
        {
            iObj.VirtualScrollItemIndex = index;
            iObj.OnScrollPanelItemVirtualize(backingList[index]);
        }
    }

    /// <summary>
    /// Moves the origin by mInterval strides in the scroll direction, then sets mInterval to 1, so
    /// only the first shift after Virtualize jumps by the full three-stride margin.
    /// </summary>
    private void MoveOriginUpLeft(bool up)
    {
        if (up)
        {
            if (!mIsForceExpandHeight)
            {
                m_Origin.x -= mCheckSize * mInterval;
            }
            else
            {
                m_Origin.y += mCheckSize * mInterval;
            }
        }
        else
        {
            if (!mIsForceExpandHeight)
            {
                m_Origin.x += mCheckSize * mInterval;
            }
            else
            {
                m_Origin.y -= mCheckSize * mInterval;
            }
        }

        mInterval = 1;
    }
}
