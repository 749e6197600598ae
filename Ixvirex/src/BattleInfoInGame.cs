/*
 * Shows or hides the scoreboard panel through static calls on the singleton, highlights the top
 * row of BattleInfoBase.TotalList, and can destroy its own object.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The DFGUI in-battle scoreboard panel.
/// </summary>
public class BattleInfoInGame : MonoSingleton<BattleInfoInGame>
{
    public class PlayerData : U_BattleInfoBase.PlayerData
    {
    }

    public dfPanel ThisPanel;

    public static void FadeIn()
    {
        // Both null checks turn the static calls into no-ops when there is no instance or no
        // panel.
        if (Instance != null && Instance.ThisPanel != null) Instance.ThisPanel.Show();
    }

    public static void FadeOut()
    {
        if (Instance != null && Instance.ThisPanel != null) Instance.ThisPanel.Hide();
    }

    public static void PlayBestScore()
    {
        // Only the first row is marked; an empty list is skipped.
        if (BattleInfoBase.TotalList.Count > 0) BattleInfoBase.TotalList[0].IsHighLight = true;
    }

    public void ClosePanel()
    {
        if (ThisPanel != null) ThisPanel.Hide();
    }

    public void CloseAndRemoveBattleInfo()
    {
        ClosePanel();
        Destroy(gameObject);
    }
}
