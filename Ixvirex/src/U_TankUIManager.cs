using UnityEngine;

/// <summary>
/// The uGUI battle HUD root: hidden until the player's own tank is set up (TankNetwork calls
/// StartUI, which sets up its parts and starts the battle tutorial), with the panels that the battle tutorial prompts are added to.
/// </summary>
public class U_TankUIManager : UGUISingleton<U_TankUIManager>
{
    public RectTransform BattleTutorialPanel;
    public RectTransform OtherPanel;

    protected override void Awake()
    {
        base.Awake();
        IsVisible = false;
    }

    public void StartUI()
    {
        ObjectEnable = true;
        foreach (I_BattleUIBase part in GetComponentsInChildren<I_BattleUIBase>(true))
            part.Initial();
        // The battle tutorial, once a battle: its steps in an account's first battle (no play time on the
        // session's career and no game played since), its tips in a later one.
        if (!global::BattleTutorialPanel.isOpen)
            global::BattleTutorialPanel.StartBattleTutorial(Client.Instance.SessionInfo.PlayTime == 0 && ClientObserver.GetFullGamePlayCount() == 0);
    }
}
