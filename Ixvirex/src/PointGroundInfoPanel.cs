/*
 * Fills the point's ground section with the total occupied score, a defense effect line and an
 * attack effect line, and refreshes the zen panel from the point's terrain data.
 */
using UnityEngine;
using UnityEngine.UI;

[AddComponentMenu("Tactics/BattlePointInfo/Detail/PointBattleInfo/PointGroundInfoPanel")]
public class PointGroundInfoPanel : MonoBehaviour
{
    [SerializeField]
    private PointZenPanel m_PointZenPanel;

    [SerializeField]
    private Text m_TotalScoreText;

    [SerializeField]
    private Text[] m_EffectText;

    public void RefreshByData(TacticsBattlePointData data)
    {
        m_TotalScoreText.text = data.Element.OccupiedScore.ToString();
        // Needs at least two entries in m_EffectText, and the fraction becomes a truncated
        // percent, so 0.259 shows as 25%.
        m_EffectText[0].text = string.Format("{0} {1}%", Localization2.instance.Get(GetEffectText(data.Element.DefenseEffect)), (int)(data.Element.DefenseEffectNum * 100f));
        m_EffectText[1].text = string.Format("{0} {1}%", Localization2.instance.Get(GetEffectText(data.Element.AttackEffect)), (int)(data.Element.AttackEffectNum * 100f));

        m_PointZenPanel.RefreshByTerrainData(data.Terrain);
    }

    /// <summary>
    /// Maps a ground effect type to its localization key.
    /// </summary>
    private static string GetEffectText(int type)
    {
        switch (type)
        {
            case TrpGroundData.TYPE_MOVE_EFFECT:
                return "war002";
            case TrpGroundData.TYPE_DEFENSE_EFFECT:
                return "war003";
            case TrpGroundData.TYPE_ATTACK_EFFECT:
                return "war004";
            case TrpGroundData.TYPE_ATTACK_RANGE_EFFECT:
                return "war005";
        }
        return string.Empty;
    }
}
