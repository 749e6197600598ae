/*
 * Shows one side's best player during battle: the score in the side's color, plus the name and
 * tank lineup through a shared TeamInfoPanel.
 */
using UnityEngine;
using UnityEngine.UI;

[AddComponentMenu("Tactics/BattlePointInfo/Information/InBattleTeamInfoPanel")]
public class InBattleTeamInfoPanel : MonoBehaviour
{
    #region Variable

    [SerializeField]
    private TeamInfoPanel m_TeamInfoPanel;

    [SerializeField]
    private Text m_ScoreText;

    #endregion

    #region Property

    /// <summary>
    /// Team 1 colors the score blue and team 2 red. Other values keep the current color but are
    /// still passed on to TeamInfoPanel.
    /// </summary>
    int team
    {
        set
        {
            m_TeamInfoPanel.team = value;
            switch(value)
            {
                case 1:
                    m_ScoreText.color = Tactics.TACTICS_COLOR_BLUE;
                    break;                    
                case 2:
                    m_ScoreText.color = Tactics.TACTICS_COLOR_RED;
                    break;
            }
        }
    }

    #endregion

    #region Function

    /// <summary>
    /// Expects team 1 or 2 and a non-null data, whose TankDrivers list fills the driver slots.
    /// </summary>
    public void RefreshByData(int team, TacticsPlayerData data)
    {
        m_ScoreText.text = data.Score.ToString();
        this.team = team;

        m_TeamInfoPanel.team = team;
        m_TeamInfoPanel.bestTeam = data.Nickname;
        m_TeamInfoPanel.SetTankAndDriver(data.TankDrivers);
    }

    #endregion
}
