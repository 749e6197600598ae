using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The in-battle scoreboard: receives the judge's player data, and fades in over the result
/// screen with the best score highlighted.
/// </summary>
public class U_BattleInfoInGame : U_BattleInfoBase
{
    protected override void Awake()
    {
        base.Awake();
        UGUISingleton<U_BattleInfoInGame>.Instance = this;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        UGUISingleton<U_BattleInfoInGame>.Instance = null;
    }

    public static void ReceiveData(List<PlayerData> list)
    {
        BATTLE_DATA_LIST = list;
        if (UGUISingleton<U_BattleInfoInGame>.Instance != null)
        {
            UGUISingleton<U_BattleInfoInGame>.Instance.UpdateNow(true);
        }
    }

    public static void FadeIn()
    {
        if (UGUISingleton<U_BattleInfoInGame>.Instance != null) UGUISingleton<U_BattleInfoInGame>.Instance.Show();
    }

    public static void FadeOut()
    {
        if (UGUISingleton<U_BattleInfoInGame>.Instance != null) UGUISingleton<U_BattleInfoInGame>.Instance.Hide();
    }

    /// <summary>
    /// Highlights the top row.
    /// </summary>
    public static void PlayBestScore()
    {
        if (TotalList.Count > 0) TotalList[0].IsHighLight = true;
    }

    public void ClosePanel()
    {
        Hide();
    }
}
