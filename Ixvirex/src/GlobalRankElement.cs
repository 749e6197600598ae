/*
 * Holds a leaderboard configuration record with three rank condition strings and three reward
 * strings. The Condition properties are read-only views of the RankCondition fields.
 * TryGetGroupReward picks a reward string by group. It then delegates parsing to
 * RankEventElement.GetReward, so rewards use that "giftId;number;days" format.
 */
using Ixvirex.Tank.UI.Leaderboard;
using System;

[Serializable]
public class GlobalRankElement : Element, IGroup
{
    public string RankCondition1;
    public string RankCondition2;
    public string RankCondition3;
    public string Reward1;
    public string Reward2;
    public string Reward3;

    public GlobalRankElement()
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
    /// The league argument is ignored here. Only groups 1 to 3 map to Reward1 to Reward3, and any
    /// other value fails with empty outputs.
    /// </summary>
    public bool TryGetGroupReward(int league, int group, out string giftId, out int number, out int days)
    {
        string reward;
        if (group == 1) reward = Reward1;
        else if (group == 2) reward = Reward2;
        else if (group == 3) reward = Reward3;
        else
        {
            #region out param

            giftId = string.Empty;
            number = 0;
            days = 0;

            #endregion

            return false;
        }
        // The result and the out values come entirely from the shared parser.
        return RankEventElement.GetReward(reward, out giftId, out number, out days);
    }

}
