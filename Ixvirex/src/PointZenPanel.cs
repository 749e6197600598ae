/*
 * Shows the terrain effect for each of the five troop types, puts the types the terrain names
 * first and highlights the player's troop. Awake maps each troop key to a panel of m_ZenPanels by
 * index, so that array needs five entries in this order.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[AddComponentMenu("Tactics/BattlePointInfo/Detail/PointBattleInfo/PointZenPanel")]
public class PointZenPanel : MonoBehaviour
{
    [SerializeField]
    private HorizontalLayoutGroup m_LayoutGroup;
    [SerializeField]
    private PointZenDetailPanel[] m_ZenPanels;

    /// <summary>
    /// Maps troop key to panel; filled in Awake and read by RefreshByTerrainData.
    /// </summary>
    private readonly Dictionary<string, PointZenDetailPanel> mZenPanels = new Dictionary<string, PointZenDetailPanel>();

    #region Function

    private void Awake()
    {
        mZenPanels["armyATK"] = m_ZenPanels[0];
        mZenPanels["armyAVG"] = m_ZenPanels[1];
        mZenPanels["armyDEF"] = m_ZenPanels[2];
        mZenPanels["armySPD"] = m_ZenPanels[3];
        mZenPanels["armySRD"] = m_ZenPanels[4];
    }
    public void RefreshByTerrainData(TacticsTerrainElement element)
    {
        PointZenDetailPanel panel = null;

        // Resetting first clears the effects and highlight of the previous terrain, since only
        // matching panels are set below.
        for(int i = 0; i < m_ZenPanels.Length; ++i)
        {
            m_ZenPanels[i].Effect = 0;
            m_ZenPanels[i].Highlight = false;
        }

        // Army3, then Army2, then Army1 each move to the front, which leaves the order Army1,
        // Army2, Army3 and then the rest. A multiplier of 1.15 gives 115 − 100 = +15.
        if(mZenPanels.TryGetValue(element.Army3, out panel))
        {
            panel.transform.SetAsFirstSibling();
            panel.Effect = Mathf.RoundToInt(element.ArmyUp3 * 100.0f) - 100;
        }
        if (mZenPanels.TryGetValue(element.Army2, out panel))
        {
            panel.transform.SetAsFirstSibling();
            panel.Effect = Mathf.RoundToInt(element.ArmyUp2 * 100.0f) - 100;
        }
        if (mZenPanels.TryGetValue(element.Army1, out panel))
        {
            panel.transform.SetAsFirstSibling();
            panel.Effect = Mathf.RoundToInt(element.ArmyUp1 * 100.0f) - 100;
        }

        // Dictionary lookups reject null keys, so the army names and the troop name must not be
        // null.
        if(mZenPanels.TryGetValue(Tactics.Instance.Status.TroopName, out panel))
        {
            panel.Highlight = true;
        }
    }

    #endregion
}
