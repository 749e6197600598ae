/*
 * Holds a ranking event configuration, with milestone rewards and a five-by-three grid of league
 * and group reward strings. Every reward string is decoded by the static GetReward.
 * GlobalRankElement and SingleScoreRankElement also call GetReward. The two Try methods first pick
 * a string by 1-based indices, then delegate to GetReward. Out-of-range indices fail with empty
 * outputs.
 */
using Ixvirex.Tank.UI.Leaderboard;
using System;

[Serializable]
public class RankEventElement : Element, IGroup
{
    public string Title;
    public int Milestone;
    public string MilestoneTitle;
    public int MilestoneCondition1;
    public string MilestoneReward1;
    public int MilestoneCondition2;
    public string MilestoneReward2;
    public int MilestoneCondition3;
    public string MilestoneReward3;
    public string RankCondition1;
    public string RankCondition2;
    public string RankCondition3;
    public string SpecialReward1;
    public string SpecialReward2;
    public string SpecialReward3;
    public string BronzeReward1;
    public string BronzeReward2;
    public string BronzeReward3;
    public string SilverReward1;
    public string SilverReward2;
    public string SilverReward3;
    public string GoldReward1;
    public string GoldReward2;
    public string GoldReward3;
    public string DiamondReward1;
    public string DiamondReward2;
    public string DiamondReward3;

    public RankEventElement()
    {
    }

    public string Condition1
    {
        get { return RankCondition1; }
    }

    public string Condition2
    {
        get { return RankCondition2; }
    }

    public string Condition3
    {
        get { return RankCondition3; }
    }

    /// <summary>
    /// Only groups 1 to 3 map to MilestoneReward1 to MilestoneReward3.
    /// </summary>
    public bool TryGetMilestoneReward(int group, out string giftId, out int number, out int days)
    {
        string reward;
        if (group == 1) reward = MilestoneReward1;
        else if (group == 2) reward = MilestoneReward2;
        else if (group == 3) reward = MilestoneReward3;
        else
        {
            number = days = 0;
            giftId = string.Empty;
            return false;
        }
        return GetReward(reward, out giftId, out number, out days);
    }

    public bool TryGetGroupReward(int league, int group, out string giftId, out int number, out int days)
    {
        // Both indices are converted from 1-based to 0-based. The grid rows run Special, Bronze,
        // Silver, Gold and Diamond. So league 3 with group 2 reads [2, 1], which is SilverReward2.
        league -= 1;
        group -= 1;
        string[,] rnaklist = new string[,] {
            { SpecialReward1, SpecialReward2, SpecialReward3 },
            { BronzeReward1, BronzeReward2, BronzeReward3 },
            { SilverReward1, SilverReward2, SilverReward3 },
            { GoldReward1, GoldReward2, GoldReward3 },
            { DiamondReward1, DiamondReward2, DiamondReward3 }
        };
        // Valid ranges are league 1 to 5 and group 1 to 3, taken from the grid dimensions. The
        // grid is rebuilt on each call.
        if (league > -1 && league < rnaklist.GetLength(0) && group > -1 && group < rnaklist.GetLength(1))
        {
            return GetReward(rnaklist[league, group], out giftId, out number, out days);
        }
        #region out param

        giftId = string.Empty;
        number = 0;
        days = 0;

        #endregion

        return false;
    }

    /// <summary>
    /// Decodes "giftId;number;days" and needs exactly three parts. For example, "box;5;7" gives
    /// "box", 5 and 7, while "box;5" or four parts fails with all outputs reset.
    /// </summary>
    public static bool GetReward(string reward, out string giftId, out int number, out int days)
    {
        string[] first_split = reward.Split(';');
        if (first_split.Length == 3)
        {
            giftId = first_split[0];
            // On a bad number, giftId keeps the first part and days is zeroed.
            if (!int.TryParse(first_split[1], out number))
            {
                days = 0;
                return false;
            }
            // A failed TryParse leaves days at 0, while giftId and number keep their parsed
            // values.
            if (!int.TryParse(first_split[2], out days))
            {
                return false;
            }
            return true;
        }
        #region out param

        giftId = string.Empty;
        number = 0;
        days = 0;

        #endregion
        return false;
    }
}
