/*
 * Virtual-scroll tile contract: a stored item index, plus a callback receiving the backing list
 * item.
 */
using UnityEngine;

/// <summary>
/// 虚拟化合约
/// </summary>
public partial interface IUGUIVirtualScrollingTile
{
    int VirtualScrollItemIndex { get; set; }

    void OnScrollPanelItemVirtualize( object backingListItem );
}
