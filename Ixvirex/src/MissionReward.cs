/*
 * Holds a mission's rewards, rebuilt on each Refresh from the dictionary at objs[1][1] as a single
 * RewardVO via RewardBase.
 */
using System.Collections.Generic;

public class MissionReward : RewardBase
{
    public List<RewardVO> Rewards = new List<RewardVO>();

    public MissionReward(object[] data)
    {
        Refresh(data);
    }

    public override void Refresh(object[] objs)
    {
        if ( objs == null || objs.Length < 2)
            return;
        object[] infos = objs[1] as object[];

        // The list is cleared first, so one entry remains after each refresh.
        Rewards.Clear();
        RewardVO re;
        re = new RewardVO();
        Dictionary<string, object> item = infos[1] as Dictionary<string, object>;

        base.vRefreshReward(item, out re);

        Rewards.Add(re);
    }
}
