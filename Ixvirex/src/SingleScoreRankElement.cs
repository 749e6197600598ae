/*
 * Holds a score leaderboard record with three rank condition strings exposed as Condition1 to
 * Condition3, plus three reward strings. Reward lookup matches GlobalRankElement. It picks a
 * string by group and decodes it with RankEventElement.GetReward.
 */
using Ixvirex.Tank.UI.Leaderboard;
using System;

[Serializable]
public class SingleScoreRankElement : Element, IGroup
{
	public string RankCondition1;
	public string RankCondition2;
	public string RankCondition3;
	public string Reward1;
	public string Reward2;
	public string Reward3;

	public SingleScoreRankElement()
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
    /// League is not used. Groups 1 to 3 select Reward1 to Reward3, and others return false with
    /// empty outputs.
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
        return RankEventElement.GetReward(reward, out giftId, out number, out days);
    }
}
