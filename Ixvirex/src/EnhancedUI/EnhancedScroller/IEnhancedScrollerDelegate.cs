namespace EnhancedUI.EnhancedScroller
{
    /// <summary>
    /// Data source for EnhancedScroller: cell count, per-cell size and cell views.
    /// </summary>
    public interface IEnhancedScrollerDelegate
    {
        /// <summary>
        /// This function should return the number of cells to use in the scroller.
        /// </summary>
        /// <param name="scroller">The scroller that is requesting the data size.</param>
        /// <returns>The number of cells</returns>
        int GetNumberOfCells(EnhancedScroller scroller);

        /// <summary>
        /// This function should return the cell view size (i.e. width for 
        /// horizontal scroller, height for vertical scroller) 
        /// for the cell at the given index. 
        /// This function will be called for each cell whenever the scroller
        /// is refreshed.
        /// </summary>
        /// <param name="scroller">The scroller that is requesting the data size</param>
        /// <param name="dataIndex">The index for which we need the cell view size</param>
        /// <returns>The cell view size of the cell at the specified index</returns>
        float GetCellViewSize(EnhancedScroller scroller, int dataIndex);

        /// <summary>
        /// This function should return a populated cell for the given index. 
        /// This function will be called whenever a new cell view is needed for
        /// the scroller as it scrolls.
        /// </summary>
        /// <param name="scroller">The scroller that is requesting the data size</param>
        /// <param name="dataIndex">The index for which we need the cell view</param>
        /// <returns>The populated cell view</returns>
        EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex);
    }
}
