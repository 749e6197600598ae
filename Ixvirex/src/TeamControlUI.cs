/*
 * Runs one team's intro UI in the tactics scene. The inspector team index picks which TeamData is
 * read. When the intro raises its terrain event, the team's terrain power is added to the intro
 * and the matching UI effect is played.
 */
using Ixvirex;
using UnityEngine;

// Tactic場景 team1, team2 的UI
[AddComponentMenu( "Tactics/Perform/TeamControlUI" )]
public class TeamControlUI : MonoBehaviour
{
    #region Field

    [Range( 0, 1 ), SerializeField]
    private int m_Team;

    [SerializeField]
    private TacticTeamIntroUI m_TeamIntroUI;

    [SerializeField]
    private UIEffectManager m_UIEffectMgr;


    private TacticsPerformDatabase.TeamData mData;
    #endregion


    #region Prop , Func

    public int Team
    {
        get { return m_Team; }
    }

    public UIEffectManager UIEffectMgr
    {
        get { return m_UIEffectMgr; }
    }

    private TacticsPerformDatabase.TeamData Data
    {
        get
        {
            // Cached on first read and never reloaded, so a read before an allowed Refresh keeps
            // the placeholder team.
            if ( mData == null )
            {
                mData = TacticsPerformDatabase.GetTeamData( m_Team );
            }
            return mData;
        }
    }
    #endregion


    // 正常運作
    #region Event Method

    private void Awake ()
    {
        m_TeamIntroUI.EventShowTerrainEffect += OnShowTerrainEffect;
    }
    #endregion


    public void PlayIntroTween( bool tweenIn )
    {
        if ( tweenIn )
        {
            m_TeamIntroUI.PlayIntroTweenIn();
        }
        else
        {
            m_TeamIntroUI.PlayIntroTweenOut();
        }
    }

    private void OnShowTerrainEffect ()
    {
        int terrainPower = Data.TerrainPower;
        // Zero terrain power shows nothing; a positive value plays the positive effect and a
        // negative value plays the other one.
        if ( terrainPower == 0 )
        {
            return;
        }
        m_TeamIntroUI.AddTerrainPower( terrainPower );
        m_UIEffectMgr.PlayTerrainEffect( terrainPower > 0 );
    }

    public void RemoveTerrainEffect ()
    {
        m_TeamIntroUI.RemvoeTerrainPower();
        m_UIEffectMgr.RemoveTerrainEffect();
    }
}
