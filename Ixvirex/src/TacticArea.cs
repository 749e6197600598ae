using UnityEngine;

/// <summary>
/// 地圖區域，管理雙方部隊初始出生點
/// </summary>
[AddComponentMenu("Tactics/TacticArea")]
public class TacticArea : MonoBehaviour
{
    [System.Serializable]
    public class TeamSpawn
    {
        /// <summary>
        /// All spawn points for one team.
        /// </summary>
        public Transform[] SpawnPoints;

        /// <summary>
        /// -1 is the default until a team number is set in the Inspector.
        /// </summary>
        public int Team = -1;
    }

    #region Serialize Fields

    /// <summary>
    /// 隊伍出生點設定
    /// </summary>
    [SerializeField]
    private TeamSpawn[] m_TeamSpawns;

    /// <summary>
    /// 地圖的區域 id
    /// </summary>
    [SerializeField]
    private string m_AreaId = string.Empty;

    #endregion Serialize Fields

    #region Getter

    /// <summary>
    /// 戰鬥地圖 ID
    /// </summary>
    public string AreaId
    {
        get { return m_AreaId; }
    }

    /// <summary>
    /// 出生點設定
    /// </summary>
    public TeamSpawn[] TeamSpawns
    {
        get { return m_TeamSpawns; }
    }

    #endregion Getter
}
