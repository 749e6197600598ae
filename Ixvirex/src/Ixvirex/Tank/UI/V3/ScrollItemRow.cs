/*
 * Fills one row of a virtual scrolling list. Each backing item is a List<object> whose entries go
 * one each to the row's child RowObject components.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Ixvirex.Tank.UI.V3
{
    public class ScrollItemRow : MonoBehaviour, IUGUIVirtualScrollingTile
    {
        [SerializeField]
        private RectTransform m_RowList;

        public int VirtualScrollItemIndex { get; set; }

        private List<RowObject> mRowItemList = new List<RowObject>(); 
        
        public void OnScrollPanelItemVirtualize(object backingListItem)
        {
            List<object> tile = backingListItem as List<object>;

            // Rebuilt on every virtualization, so it lists only the children currently showing an
            // entry.
            mRowItemList.Clear();
            
            // Children beyond the entry count are hidden; e.g. four children and three entries
            // show three and hide the last.
            for (int i = 0; i < m_RowList.childCount; i++)
            {
                RowObject item = m_RowList.GetChild(i).GetComponent<RowObject>();
                Utility.SetActive(item, i < tile.Count);

                if (i < tile.Count)
                {
                    item.SetObject(tile[i]);
                    mRowItemList.Add(item);
                }
            }
        }

        public List<T> GetRowItemList<T>() where T : RowObject
        {
            var rowItemList = new List<T>();
            foreach (var rowItem in mRowItemList)
            {
                var item = rowItem as T;
                if (item != null)
                {
                    rowItemList.Add(item);
                }
            }

            return rowItemList;
        }

    }
}
