using UnityEngine;

/// <summary>
/// The tactics scene's UI root: holds its panels so they can reach one another, and the click
/// and cancel sounds its buttons play.
/// </summary>
public class TacticsUI : MonoSingleton<TacticsUI>
{
    public Canvas RootCanvas;
    public WorldDragger WorldDragger;
    public MainMenu MainMenu;
    public BattlePointInfo BattlePointInfo;
    public MatchPanel MatchPanel;
    public Secretary Secretary;
    public TacticsBattleRecord BattleRecord;
    public TacticsFinalResult FinalResult;
    public TroopsArrangeUI TroopsArrangeUI;

    public static void PlayClickSound()
    {
        SoundMgr.ClickSound();
    }

    public static void PlayCancelSound()
    {
        SoundMgr.PlaySfx2D("cancel");
    }
}
