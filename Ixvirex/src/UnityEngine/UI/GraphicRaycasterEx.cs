/*
 * GraphicRaycaster with one switch, handleRaycast, that gates both hit testing and an Escape-key
 * event, so a panel can turn off all its input with a single flag.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;

namespace UnityEngine.UI 
{
[AddComponentMenu("Event/Extension/GraphicRaycasterEx")]
public class GraphicRaycasterEx : GraphicRaycaster 
{
    public bool handleRaycast 
    {
        get { return m_HandleRaycast; }
        set { m_HandleRaycast = value; }
    }

    [SerializeField]
    protected bool m_HandleRaycast = true;
    public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList) 
    {
        if(m_HandleRaycast) base.Raycast(eventData, resultAppendList);
    }

    public event System.Action EscapeKeyPressed;
    protected virtual void Update() 
    {
        // Fires only on the frame Escape goes down, and only while handling is on and a handler is
        // subscribed.
        if(m_HandleRaycast && EscapeKeyPressed != null && Input.GetKeyDown(KeyCode.Escape)) 
            EscapeKeyPressed();
    }
}
}
