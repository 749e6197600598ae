/*
 * Fills the detail view of a finished battle: how it was won, the best player, the troop types
 * that won and lost most, and a summary for attacker and defender. Each side panel gets its team
 * id, win count, score, and whether that team equals WinTeam.
 */
using UnityEngine;
using UnityEngine.UI;

[AddComponentMenu("Tactics/BattlePointInfo/Detail/PreviousBattleDetail/PreviousBattleDetailPanel")]
public class PreviousBattleDetailPanel : MonoBehaviour
{
    #region Variable   

    [SerializeField]
    private Canvas m_Canvas;
    [SerializeField]
    private PreviousBattleTeamInfoPanel m_AttackTeamInfoPanel;
    [SerializeField]
    private PreviousBattleTeamInfoPanel m_DefenseTeamInfoPanel;
    [SerializeField]
    private Text m_WinTypeText;
    [SerializeField]
    private Text m_BestTeamText;
    [SerializeField]
    private Text m_MostWinZenText;
    [SerializeField]
    private Text m_MostLoseZenText;

    #endregion

    #region Property

    public bool Visible
    {
        set { m_Canvas.enabled = value; }
    }

    #endregion

    #region Function

    public void RefreshByData(TacticsBattlePointData data)
    {
        m_WinTypeText.text = GetWinTypeText(data.WinType);
        m_BestTeamText.text = data.BestPlayer;
        // BestTroop and WorstTroop are used as localization keys, so they show as localized troop
        // names.
        m_MostWinZenText.text = Localization2.instance.Get(data.BestTroop);
        m_MostLoseZenText.text = Localization2.instance.Get(data.WorstTroop);
        // The win flag is true only for the side whose team id matches WinTeam; when neither
        // matches, both sides show as lost.
        m_AttackTeamInfoPanel.RefreshByData(data.Attacker, data.AttackerWinCount, data.AttackerScore, data.Attacker == data.WinTeam);
        m_DefenseTeamInfoPanel.RefreshByData(data.Defender, data.DefenderWinCount, data.DefenderScore, data.Defender == data.WinTeam);
    }

    /// <summary>
    /// Types 1 and 2 share war111 and types 3 and 4 share war042; other types give an empty label.
    /// </summary>
    private string GetWinTypeText(int type)
    {
        switch(type)
        {
            case 1:
            case 2:
                return Localization2.instance.Get("war111");
            case 3:
            case 4:
                return Localization2.instance.Get("war042");
            default:
                return string.Empty;
        }
    }

    #endregion
}
