using UnityEngine;

/// <summary>
/// The uGUI battle HUD root: hidden until the player's own tank is set up (TankNetwork calls
/// StartUI), with the panels that the battle tutorial prompts are added to.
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
    }
}
