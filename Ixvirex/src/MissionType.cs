using UnityEngine;

/// <summary>
/// 他媽的想E.achievement 與 任務 用Mission來區分一個東西 MissionType
/// </summary>
public enum MissionType
{
    /// <summary>
    /// 3 is unused, so casting 3 gives an unnamed value, and Legion is 4.
    /// </summary>
    Activity = 0, Achievement = 1, RandomMission = 2, Legion = 4
}
