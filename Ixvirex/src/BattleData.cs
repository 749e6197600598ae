/*
 * Plain record of one player's battle standing and display state: identity strings, rank, score,
 * kills, deaths, text color, highlight and revenge flags, and an optional callback.
 */
using UnityEngine;

public class BattleData
{
    public string Flag = string.Empty;
    public string Badge = string.Empty;
    public int Rank;
    public string Account = string.Empty;
    public string Nickname = string.Empty;
    public string LegionName = string.Empty;
    public int Score;
    public int Kills;
    public int Deaths;
    public int OccuipedCamp;
    public Color TextColor;

    public bool IsHighLight;
    public bool IsRevenge;
    public System.Action Callback;
}
