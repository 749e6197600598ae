/*
 * Exit confirmation panel that trades places with the main menu's function panel. Showing it hides
 * that panel with a click sound; hiding it brings the panel back with a cancel sound. Escape hides
 * it.
 */
using UnityEngine;

public class ExitWindowPanel : PanelEx
{
    protected override void Awake()
    {
        base.Awake();
        m_EventRaycaster.EscapeKeyPressed += EscapeKey_Pressed ;
    }
   
    protected override void OnDestroy()
    {
        base.OnDestroy();
        m_EventRaycaster.EscapeKeyPressed -= EscapeKey_Pressed ;
    }

    private void EscapeKey_Pressed()
    {
        Hide();
    }

    /// <summary>
    /// Runs on every hide, immediate ones included, so the function panel comes back however the
    /// window closes.
    /// </summary>
    public override void Hide( bool immediate = false )
    {
        base.Hide( immediate );

        TacticsUI.Instance.MainMenu.MenuFunctionPanel.Show();
        TacticsUI.PlayCancelSound();
    }

    public override void Show( bool immediate = false )
    {
        base.Show( immediate );

        TacticsUI.Instance.MainMenu.MenuFunctionPanel.Hide();
        TacticsUI.PlayClickSound();
    }
}
