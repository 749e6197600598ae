using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Ixvirex.Tank.UI.V3
{
    /// <summary>Pointer events of a uGUI object as C# events, through one listener component on the object.</summary>
    public static class PointerEventExtension
    {
        /// <summary>The object's listener, added on first use.</summary>
        public static PointerEventListener AddListener(Component target)
        {
            PointerEventListener listener = target.GetComponent<PointerEventListener>();
            if (listener == null)
            {
                listener = target.gameObject.AddComponent<PointerEventListener>();
            }
            return listener;
        }
    }

    public class PointerEventListener : MonoBehaviour, IPointerUpHandler
    {
        public event Action<PointerEventData> OnMouseUp;

        public void OnPointerUp(PointerEventData eventData)
        {
            if (OnMouseUp != null)
            {
                OnMouseUp(eventData);
            }
        }
    }
}
