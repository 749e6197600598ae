/*
 * Renders one row of the virtual scrolling driver gallery from a list of up to five driver ids,
 * one per FigureItem slot.
 */
namespace Ixvirex.Tank.UI.Driver {
    using System;
    using System.Collections.Generic;
    using UnityEngine;

    [NullCheckable]
    public class GalleryAvatorItem : MonoBehaviour, IDFVirtualScrollingTile
    {
        [SerializeField]
        private dfPanel m_Panel;

        [SerializeField]
        private FigureItem[] m_FigureItem;
        public int VirtualScrollItemIndex { get; set; }

        /// <summary>
        /// Entries past the list's end hide their slot, empty ids show the placeholder, and the
        /// rest load a figure and stars. Example: ["d1", "", "d3"] fills slot 0, shows slot 1
        /// empty, fills slot 2 and hides slots 3 and 4. Errors are caught per slot, so one failure
        /// does not skip the rest. A non-list argument leaves every slot unchanged.
        /// </summary>
        public void OnScrollPanelItemVirtualize(object info)
        {
            List<string> avator = info as List<string>;
            for (int i = 0; i < 5; i++)
            {
                try
                {
                    if (i < avator.Count)
                    {
                        m_FigureItem[i].SelfPanel.Show();
                        if (!string.IsNullOrEmpty(avator[i]))
                        {
                            m_FigureItem[i].SetFigureVisible(true);
                            m_FigureItem[i].LoadFigure(avator[i]);
                            m_FigureItem[i].SetDriverRankStar(avator[i]);
                        }
                        else
                        {
                            m_FigureItem[i].SetFigureVisible(false);
                        }

                    }
                    else
                    {
                        m_FigureItem[i].SelfPanel.Hide();
                    }
                }
                catch (Exception)
                {

                }
            }
        }
        public dfPanel GetDfPanel()
        {
            return m_Panel;
        }
    }
}
