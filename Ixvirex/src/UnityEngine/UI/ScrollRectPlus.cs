/*
 * ScrollRect that exposes begin-drag, end-drag and potential-drag callbacks as Action fields, each
 * invoked after the base handling. Each LateUpdate it also shows or hides a scrollbar depending on
 * whether the content overflows.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{

// Extend ScrollRect to allow horizontal and vertical scrollbars to be programmatically shown or hidden depending on whether or not they are needed. 
[AddComponentMenu("Tactics/Extension/ScrollRectPlus")]
public class ScrollRectPlus : ScrollRect
{
    /// <summary>
    /// Assigned directly; a null field means no callback is made.
    /// </summary>
    public System.Action<PointerEventData>  BeginDrage;
    public System.Action<PointerEventData>  OnScrollEndDrag;
    public System.Action<PointerEventData>  InitializePotentialDrag;

    public override void OnBeginDrag( PointerEventData eventData )
    {
        base.OnBeginDrag( eventData );

        if( BeginDrage != null )
            BeginDrage( eventData );
    }

    public override void OnEndDrag(PointerEventData eventData)
    {
        base.OnEndDrag( eventData );

        if( OnScrollEndDrag != null )
            OnScrollEndDrag( eventData );
    }

    public override void OnInitializePotentialDrag(PointerEventData eventData)
    {
        base.OnInitializePotentialDrag(eventData);

        if( InitializePotentialDrag != null )
            InitializePotentialDrag( eventData );
    }

    protected override void LateUpdate ()
    {   
        base.LateUpdate();

        // Size is the visible fraction of the content. A 300 unit viewport over 600 units of
        // content gives 0.5 and keeps the bar; equal sizes give 1 and hide it, and the 0.999
        // threshold absorbs rounding. The vertical bar is considered only when no horizontal bar
        // is assigned.
        if (horizontalScrollbar != null)
        {
            uGUITools.SetActive( horizontalScrollbar , horizontalScrollbar.size < 0.999f );
        }
        else if (verticalScrollbar != null)
        {
            uGUITools.SetActive( verticalScrollbar , verticalScrollbar.size < 0.999f );
        }
    }
}
}
