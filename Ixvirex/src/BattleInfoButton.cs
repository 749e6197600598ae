using UnityEngine;

/// <summary>
/// The DFGUI battle HUD's button that opens the battle info (the players and their scores);
/// the tutorial hides it.
/// </summary>
public class BattleInfoButton : MonoBehaviour
{
    public static BattleInfoButton Instance { get; private set; }

    private void Awake()
    {
        Instance = this;
    }

    private void OnDestroy()
    {
        if (Instance == this)
            Instance = null;
    }

    private void OnClick()
    {
        BattleInfoInGame.FadeIn();
    }
}
