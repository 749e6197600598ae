/*
 * Extends Unity's InputField so that whatever is assigned to OnSelected hears about focus changes:
 * true after the base select handling, false after the base deselect handling.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class InputFieldEx : InputField
{
    public Action<bool> OnSelected;
    public override void OnSelect(BaseEventData eventData)
    {
        base.OnSelect(eventData);
        if (OnSelected != null)
            OnSelected(true);
    }

    public override void OnDeselect(BaseEventData eventData)
    {
        base.OnDeselect(eventData);
        if (OnSelected != null)
            OnSelected(false);
    }
}
