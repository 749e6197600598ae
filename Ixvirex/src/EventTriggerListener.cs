/*
 * Turns Unity EventSystem pointer and selection callbacks into public delegate fields, so code can
 * attach handlers to any GameObject without writing its own component. Get fetches or adds the
 * listener. Each interface method then passes the event, along with the owning GameObject, to its
 * delegate if one is set.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class EventTriggerListener : MonoBehaviour
   , IPointerClickHandler
   , IPointerDownHandler
   , IPointerEnterHandler
   , IPointerExitHandler
   , IPointerUpHandler
   , ISelectHandler 
   , IDeselectHandler
   , IUpdateSelectedHandler
{
    /// <summary>
    /// BaseEventDelegate serves the selection events; PointerEventDelegate carries pointer data for
    /// click, down, enter, exit and up.
    /// </summary>
    public delegate void BaseEventDelegate( GameObject go , BaseEventData eventData ) ;
    public delegate void PointerEventDelegate( GameObject go , PointerEventData eventData ) ;
    /// <summary>
    /// These are public fields rather than events, so assigning with = replaces earlier handlers
    /// while += chains them.
    /// </summary>
    public PointerEventDelegate onClick ;
    public PointerEventDelegate onDown ;
    public PointerEventDelegate onEnter ;
    public PointerEventDelegate onExit ;
    public PointerEventDelegate onUp ;
    public BaseEventDelegate onSelect;
    public BaseEventDelegate onUpdateSelect;
    public BaseEventDelegate onDeselect;
    /// <summary>
    /// Reuses an existing listener, so repeated calls on the same object share one set of
    /// delegates.
    /// </summary>
    public static EventTriggerListener Get( GameObject go )
    {
        EventTriggerListener listener = go.GetComponent<EventTriggerListener>() ;
        if( listener == null ) listener = go.AddComponent<EventTriggerListener>() ;
        return listener ;
    }
    /// <summary>
    /// Each handler passes its own gameObject, so one method can serve listeners on many objects.
    /// </summary>
    public void OnPointerClick( PointerEventData eventData )
    {
        if( onClick != null ) onClick( gameObject , eventData ) ;
    }
    public void OnPointerDown( PointerEventData eventData )
    {
        if( onDown != null ) onDown( gameObject , eventData ) ;
    }
    public void OnPointerEnter( PointerEventData eventData )
    {
        if( onEnter != null ) onEnter( gameObject , eventData ) ;
    }
    public void OnPointerExit( PointerEventData eventData )
    {
        if( onExit != null ) onExit( gameObject , eventData ) ;
    }
    public void OnPointerUp( PointerEventData eventData )
    {
        if( onUp != null ) onUp( gameObject , eventData ) ;
    }
    public void OnSelect( BaseEventData eventData )
    {
        if( onSelect != null ) onSelect( gameObject , eventData ) ;
    }
    public void OnDeselect( BaseEventData eventData )
    {
        if( onDeselect != null ) onDeselect( gameObject , eventData ) ;
    }
    public void OnUpdateSelected( BaseEventData eventData )
    {
        if( onUpdateSelect != null ) onUpdateSelect( gameObject , eventData ) ;
    }
}
