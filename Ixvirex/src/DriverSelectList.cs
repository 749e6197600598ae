/*
 * Shows one page of the driver grid inside a virtual scroll panel. The scroll panel hands this
 * tile a DriverSelectManager, and Refresh fills the tile with the FieldNum drivers that belong to
 * its VirtualScrollItemIndex. DriverSelectItem instances are kept in mList and recycled between
 * pages. Unused items are hidden and put in the flow layout's excluded set, so PerformLayout only
 * arranges the visible ones. New items are created only when needed, wired to the manager's
 * SelectDriver and registered with the manager, while each item's selected mark is read from the
 * manager's SelectedDriver list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// 指揮官列表的單頁
/// 由DriverSelectManager提供Refresh來初始化這個Script
/// </summary>
public class DriverSelectList : MonoBehaviour, IDFVirtualScrollingTile
{
    /// <summary>
    /// 因為DriverSelectItem不能動態新增
    /// 故每次Refresh()的時候把所有DriverSelectItem都先Hide
    /// 然後FlowLayout.ExcludedControls.Add
    /// Refresh()結束後呼叫PerformLayout()，ExcludedControls裡的item就不會被自動排序
    /// 並且直接等於DriverSelectItem.ThisPanel.Hide()
    /// </summary>
    public dfPanel ThisPanel;
    public dfPanelFlowLayout FlowLayout;
    public GameObject SelectItemPrefab;
    private DriverSelectManager mDriverSelectManager;

    public List<DriverSelectItem> mList = new List<DriverSelectItem>();

    public dfPanel GetDfPanel()
    {
        return ThisPanel;
    }

    public int VirtualScrollItemIndex { get; set; }

    /// <summary>
    /// Called by the virtual scroll panel with this tile's data object. The first call caches the
    /// manager and copies its spacing and padding onto the layout, and later calls only refresh.
    /// Any exception here is swallowed.
    /// </summary>
    public void OnScrollPanelItemVirtualize(object obj)
    {
        try
        {
            if (mDriverSelectManager == null)
            {
                mDriverSelectManager = obj as DriverSelectManager;
                FlowLayout.ItemSpacing = mDriverSelectManager.ItemSpacing;
                FlowLayout.BorderPadding = mDriverSelectManager.BorderPadding;
            }
            Refresh();
        }
        catch (Exception)
        {
        }
    }

    private void Refresh()
    {
        try
        {
            // Step one hides every pooled item, marks it unused and excludes it from layout. Step
            // two re-includes only the items that receive a driver.
            FlowLayout.ExcludedControls.Clear();
            for (int i = 0; i < mList.Count; i++)
            {
                FlowLayout.ExcludedControls.Add(mList[i].ThisPanel);
                mList[i].InUse = false;
                mList[i].ThisPanel.Hide();
            }

            int j = 0;
            // Covers the slice from VirtualScrollItemIndex*FieldNum up to but not including
            // (VirtualScrollItemIndex+1)*FieldNum. For example, index 2 with FieldNum 4 gives
            // drivers 8 to 11, and on the last page indices past AllDriverInfo.Count are skipped.
            for (int index = VirtualScrollItemIndex * mDriverSelectManager.FieldNum; index < (VirtualScrollItemIndex + 1) * mDriverSelectManager.FieldNum; index++)
            {
                if (mDriverSelectManager.AllDriverInfo.Count > index)
                {
                    var driver = mDriverSelectManager.AllDriverInfo[index];
                    // Reuses an item that already shows this driver, or any item not in use. A new
                    // one is built from the prefab only when neither exists.
                    var item = mList.Find(d => d.RefDriver.SerialId == driver.SerialId || d.InUse == false);
                    if (item == null)
                    {
                        item = ThisPanel.AddPrefab(SelectItemPrefab).GetComponent<DriverSelectItem>();
                        item.OnSelected += mDriverSelectManager.SelectDriver;
                        mDriverSelectManager.AddSelectItem(item);
                        mList.Add(item);
                    }
                    bool isSelected = mDriverSelectManager.SelectedDriver.Find(d => d.SerialId == driver.SerialId) != null;
                    item.Selected = isSelected;
                    if (FlowLayout.ExcludedControls.Contains(item.ThisPanel))
                    {
                        FlowLayout.ExcludedControls.Remove(item.ThisPanel);
                    }
                    item.Refresh(driver, mDriverSelectManager);

                    // ZOrder follows the driver order, so the flow layout arranges the items in
                    // list order.
                    item.ThisPanel.ZOrder = j;
                    j++;
                }
            }

            // Runs after the exclusions are final, so hidden items take no place in the layout.
            FlowLayout.PerformLayout();
        }
        catch (Exception)
        {
            Debug.LogError(ThisPanel.name + "Is Error");
        }
    }
}
