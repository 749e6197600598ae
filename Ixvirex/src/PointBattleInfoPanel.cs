/*
 * Groups the ground info panel and the point ground info panel for active battle points, forwards
 * each refresh to both, and shows or hides them by enabling the Canvas.
 */
using UnityEngine;
using UnityEngine.UI;

[AddComponentMenu("Tactics/BattlePointInfo/Detail/PointBattleInfo/PointBattleInfoPanel")]
public class PointBattleInfoPanel : MonoBehaviour
{
    [SerializeField]
    private Canvas m_Canvas;

    [SerializeField]
    private GroundInfoPanel m_GroundInfoPanel;

    [SerializeField]
    private PointGroundInfoPanel m_PointGroundInfoPanel;

    public bool Visible
    {
        set { m_Canvas.enabled = value; }
    }

    public void RefreshByData(TacticsBattlePointData data)
    {
        m_GroundInfoPanel.RefreshByData(data);
        m_PointGroundInfoPanel.RefreshByData(data);
    }
}
