namespace EnhancedUI.EnhancedScroller
{
    /// <summary>
    /// This delegate is called when a cell view's visibility changes
    /// </summary>
    public delegate void CellViewVisibilityChangedDelegate(EnhancedScrollerCellView cellView);

    /// <summary>
    /// This delegate is called when the scroller scrolls
    /// </summary>
    public delegate void ScrollerScrolledDelegate(EnhancedScroller scroller, UnityEngine.Vector2 val, float scrollPosition);

    /// <summary>
    /// This delegate is called when the scroller has snapped to a cell and an event has been set up
    /// </summary>
    public delegate void ScrollerSnappedDelegate(EnhancedScroller scroller, int cellIndex, int dataIndex);
}
