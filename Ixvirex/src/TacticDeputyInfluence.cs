/*
 * Colors a set of UI graphics by the influence of the team this panel belongs to. Awake reads the
 * team from the TeamControlUI on the same GameObject, fetches that team's data, and paints every
 * listed graphic with the influence's color.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 副官的派系，依駕駛，改變顏色
/// 目前有用到的 component : Color Graphic、Color Outline
/// </summary>
[AddComponentMenu("Tactics/Perform/TacticDeputyInfluence")]
public class TacticDeputyInfluence : MonoBehaviour
{
    private int mTeam;

    [SerializeField]
    private Graphic[] m_GraphicAry;

    private TacticsPerformDatabase.TeamData mData;

    /// <summary>
    /// 派系差異的顏色
    /// </summary>
    private static readonly Dictionary<TacticsPerformDatabase.emInfluence, Color> INFLUENCE_COLOR =
        new Dictionary<TacticsPerformDatabase.emInfluence, Color>()
        {
            {TacticsPerformDatabase.emInfluence.None, new Color(0, 0, 0, 1)},
            // #00D2FF
            {
                TacticsPerformDatabase.emInfluence.East,
                new Color(0f, 210 / 255f, 1f, 1)
            },
            // #F42D2D
            {
                TacticsPerformDatabase.emInfluence.West,
                new Color(244 / 255f, 45 / 255f, 45 / 255f, 1)
            }
        };

    private TacticsPerformDatabase.TeamData Data
    {
        get
        {
            // The data is fetched once and then cached, so mTeam must already be set before the
            // first read; Awake sets it first.
            if (mData == null)
            {
                mData = TacticsPerformDatabase.GetTeamData(mTeam);
            }
            return mData;
        }
    }

    private void Awake()
    {
        mTeam = GetTeam();
        SetGraphicColor(GetDeputyColor(Data.Influence));
    }

    private int GetTeam()
    {
        // Requires a TeamControlUI on this GameObject.
        return GetComponent<TeamControlUI>().Team;
    }

    /// <summary>
    /// 取得派系的顏色
    /// </summary>
    private static Color GetDeputyColor(TacticsPerformDatabase.emInfluence influence)
    {
        // Only None, East and West have colors; any other influence value makes the dictionary
        // lookup throw KeyNotFoundException.
        return INFLUENCE_COLOR[influence];
    }

    /// <summary>
    /// 設置顏色
    /// </summary>
    private void SetGraphicColor(Color color)
    {
        foreach (var graphic in m_GraphicAry)
        {
            graphic.color = color;
        }
    }
}
