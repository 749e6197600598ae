/*
 * Virtual-scroll tile contract: a stored item index, a callback that receives the backing list
 * item, and access to the tile's dfPanel.
 */
using UnityEngine;

/// <summary>
/// 虚拟化合约
/// </summary>
public partial interface IDFVirtualScrollingTile
{
    int VirtualScrollItemIndex { get; set; }

    void OnScrollPanelItemVirtualize( object backingListItem );

    dfPanel GetDfPanel();
}
