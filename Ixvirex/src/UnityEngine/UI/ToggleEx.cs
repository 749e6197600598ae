/*
 * Toggle that clears the EventSystem's selected object when the pointer is released or leaves, so
 * the toggle does not stay selected after a click or hover.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
[AddComponentMenu("UI/Extension/ToogleEx")]
public class ToggleEx : Toggle, IEventSystemHandler, IPointerUpHandler, IPointerExitHandler
{
    #region IPointerUpHandler implementation

    public override void OnPointerExit( PointerEventData data )
    {
        base.OnPointerExit( data ) ;
        // Runs after the base handling so the toggle's own pointer state updates first.
        UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject( null ) ;
    }

    public override void OnPointerUp( PointerEventData data )
    {
        base.OnPointerUp( data ) ;
        UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject( null ) ;
    }

    #endregion
}
}
