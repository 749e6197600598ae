using UnityEngine;

/// <summary>
/// The uGUI battle alerts: the countdown before the match starts, and on the player's death the
/// killer's card, after which the respawn screen opens.
/// </summary>
public class U_BattleAlertManager : UGUISingleton<U_BattleAlertManager>
{
    public U_GameStartsTimeUI GameStartsTimeUI;
    public U_KillAlert KillAlert;

    /// <summary>
    /// A count of 0 or less hides the countdown.
    /// </summary>
    public void GameStartingMessage(int count)
    {
        GameStartsTimeUI.GameStartingMessage(count);
    }

    /// <summary>
    /// Without a known killing tank (a turret, a base) the respawn screen opens at once.
    /// </summary>
    public void KilledMessage(Tank killer)
    {
        if (killer != null)
            KillAlert.KillShow(killer);
        else if (DfRespawnUI.Instance != null)
            DfRespawnUI.Instance.OpenRespawnUI();
    }
}
