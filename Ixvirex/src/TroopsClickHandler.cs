/*
 * Forwards EventSystem pointer-down and click events to two assignable actions, doing nothing for
 * an unset action; both handlers are virtual so subclasses can extend them.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;



public class TroopsClickHandler : MonoBehaviour, IPointerDownHandler, IPointerClickHandler
{
    public Action OnMouseClick;
    public Action OnMouseDown;

    public virtual void OnPointerClick(PointerEventData eventData)
    {
        if (OnMouseClick != null)
            OnMouseClick();
    }

    public virtual void OnPointerDown(PointerEventData eventData)
    {
        if (OnMouseDown != null)
            OnMouseDown();
    }
}
