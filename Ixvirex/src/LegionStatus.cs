using UnityEngine;

/// <summary>
/// 聯盟狀態
/// </summary>
public enum LegionStatus
{ NoLegion = 1, InLegion, WaitForVerifing, JustQuit, Reject }
