using System;
using UnityEngine;

/// <summary>
/// The DFGUI battle messages: a tip line goes to the shared DFGUI tip list; OnBloodWarning tells
/// the HUD that a team's lives in a bloody battle are running out (true for the own team).
/// </summary>
public class BattleUIMsg : MonoSingleton<BattleUIMsg>
{
    public event Action<bool> OnBloodWarning;

    public static void AddMessage(string s)
    {
        LobbyAlert.AddMessage(s);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        OnBloodWarning = null;
    }
}
