/*
 * A UI Text component that declares pointer down, click and release handlers, so the event system
 * treats the text as a target for those events.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public sealed class DebugText : Text, IPointerDownHandler, IPointerClickHandler, IPointerUpHandler
{
    void IPointerClickHandler.OnPointerClick(PointerEventData eventData)
    {

    }

    void IPointerDownHandler.OnPointerDown(PointerEventData eventData)
    {

    }

    void IPointerUpHandler.OnPointerUp(PointerEventData eventData)
    {

    }
}
