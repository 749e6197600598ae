/*
 * Retry dialog that exposes its confirm and cancel buttons' click events so another component can
 * attach listeners, and clears all those listeners when destroyed.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class PointRetryWindow:PanelEx
{
    [SerializeField]
    protected Button m_ConfirmButton;
    /// <summary>
    /// Returns the button's own onClick event, so listeners added through it live on the button.
    /// </summary>
    public Button.ButtonClickedEvent ConfirmEvent
    {
        get
        {
            return m_ConfirmButton.onClick;
        }
    }

    [SerializeField]
    protected Button m_CancelButton;
    public Button.ButtonClickedEvent CancelEvent
    {
        get
        {
            return m_CancelButton.onClick;
        }
    }
    protected override void OnDestroy()
    {
        base.OnDestroy();
        m_ConfirmButton.onClick.RemoveAllListeners();
        m_CancelButton.onClick.RemoveAllListeners();
    }
}
