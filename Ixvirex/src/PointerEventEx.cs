using System;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Raises the pointer events of its object as C# events, for code that listens without being a
/// handler itself.
/// </summary>
public class PointerEventEx : MonoBehaviour, IPointerClickHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    public event Action<PointerEventData> OnClick;
    public event Action<PointerEventData> OnDragStart;
    public event Action<PointerEventData> OnObjectDrag;
    public event Action<PointerEventData> OnDragEnd;

    public void OnPointerClick(PointerEventData eventData)
    {
        if (OnClick != null) OnClick(eventData);
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        if (OnDragStart != null) OnDragStart(eventData);
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (OnObjectDrag != null) OnObjectDrag(eventData);
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        if (OnDragEnd != null) OnDragEnd(eventData);
    }
}
