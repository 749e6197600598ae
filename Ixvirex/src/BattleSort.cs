using System.Collections.Generic;

/// <summary>
/// Orders scoreboard rows by score (then kills, then fewer deaths) and numbers their ranks.
/// </summary>
public static class BattleSort
{
    public static void Sort(List<BattleData> list)
    {
        list.Sort((a, b) =>
        {
            if (a.Score != b.Score) return b.Score.CompareTo(a.Score);
            if (a.Kills != b.Kills) return b.Kills.CompareTo(a.Kills);
            return a.Deaths.CompareTo(b.Deaths);
        });
        for (int i = 0; i < list.Count; i++)
        {
            list[i].Rank = i + 1;
        }
    }
}
