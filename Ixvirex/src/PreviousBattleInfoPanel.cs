/*
 * Shows each side's best player from the last battle, with east in slot 0 and west in slot 1 of
 * both arrays, covering score, name and tank lineup. The side background and name of each
 * TeamInfoPanel are left untouched here.
 */
using UnityEngine;
using UnityEngine.UI;

[AddComponentMenu("Tactics/BattlePointInfo/Information/PreviousBattleInfoPanel")]
public class PreviousBattleInfoPanel : MonoBehaviour
{
    #region Variable

    [SerializeField]
    private Canvas m_Canvas;
    [SerializeField]
    private TeamInfoPanel[] m_TeamInfoPanels;
    [SerializeField]
    private Text[] m_TeamScores;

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
        m_TeamScores[0].text = data.EastBestPlayer.Score.ToString();
        m_TeamScores[1].text = data.WestBestPlayer.Score.ToString();

        m_TeamInfoPanels[0].bestTeam = data.EastBestPlayer.Nickname;
        m_TeamInfoPanels[1].bestTeam = data.WestBestPlayer.Nickname;

        m_TeamInfoPanels[0].SetTankAndDriver(data.EastBestPlayer.TankDrivers);
        m_TeamInfoPanels[1].SetTankAndDriver(data.WestBestPlayer.TankDrivers);
    }

    #endregion
}
