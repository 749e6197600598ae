using UnityEngine;

/// <summary>
/// 聯盟狀態
/// </summary>
public enum LegionType { FreeJoin, RequireVerify, Closed }
