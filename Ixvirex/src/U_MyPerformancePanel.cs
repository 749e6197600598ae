using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The player's own line of the result screen: kills, assists, deaths, score, money and
/// experience of the battle. A loot battle shows its crystal and point zones instead; the points
/// show once a mission row has finished its tween.
/// </summary>
public class U_MyPerformancePanel : UGUIContainer
{
    /// <summary>
    /// The loot battle's part of the panel (the result tour points at its zones).
    /// </summary>
    [Serializable]
    public class LootGamePerformance
    {
        public UGUIContainer CrystalZone;
        public UGUIContainer PointZone;
        public RectTransform LeftZone;
    }

    public UGUIContainer NormalPanel;
    public LootGamePerformance LootGamePanel = new LootGamePerformance();
    public Text KillText;
    public Text AssistText;
    public Text DeadText;
    public Text ScoreText;
    public Text GMoneyText;
    public Text ExpText;

    /// <summary>
    /// The stat is null when the player left the battle early; the panel then stays as it is.
    /// </summary>
    public void RefreshUIData(UserGameStat stat)
    {
        if (stat == null)
            return;

        bool isLoot = MainGame.InGameMode == GameMode.LootGame;
        NormalPanel.ObjectEnable = !isLoot;
        LootGamePanel.CrystalZone.ObjectEnable = isLoot;
        KillText.text = stat.KillCount.ToString();
        AssistText.text = stat.AssistCount.ToString();
        DeadText.text = stat.Dead.ToString();
        ScoreText.text = stat.Score.ToString();
        GMoneyText.text = stat.GMoney.ToString();
        ExpText.text = stat.ExpGain.ToString();
    }

    public void LootGamePerformanceTweenCompleted()
    {
        LootGamePanel.PointZone.ObjectEnable = true;
    }
}
