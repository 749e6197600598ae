using UnityEngine;
using System;

/// <summary>
/// The DFGUI lobby's personal info panel, opened inside the lobby's UserInteractivePanel: a
/// tabstrip with the state page (the player's own or, from a ranking, another player's) and the
/// account page. The uGUI lobby's counterpart is U_PersonalInfoUI.
/// </summary>
public class PersonalInfoUI : MonoSingleton<PersonalInfoUI>
{
    public dfPanel ThisPanel;
    public dfTabstrip Tabstrip;
    public MyStateUI MyStateUI;

    /// <summary>
    /// Opens on the state page: the player's own when myInfo, else the player last fetched
    /// into SessionInfoUI. Returns the close callback for SystemMenu2, null without a panel.
    /// </summary>
    public static Func<bool> Open(bool myInfo)
    {
        if (Instance == null)
        {
            return null;
        }
        Instance.ThisPanel.Show();
        Instance.ThisPanel.BringToFront();
        Instance.Tabstrip.SelectedIndex = 0;
        if (myInfo)
        {
            Instance.MyStateUI.OpenMyInfoUI();
        }
        else
        {
            Instance.MyStateUI.OpenOtherInfoUI();
        }
        return Close;
    }

    public static bool Close()
    {
        if (Instance != null)
        {
            Instance.ThisPanel.Hide();
        }
        return true;
    }

    /// <summary>The tabs belong to the player's own info, so another player's info hides them.</summary>
    public void TabstripBar(bool visible)
    {
        Tabstrip.IsVisible = visible;
    }
}
