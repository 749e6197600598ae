/*
 * Rebuilds the invite reward list from a server payload. Each dictionary in data[1] becomes a
 * RewardVO through vRefreshReward, and other entries are skipped.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class InviteReward : RewardBase {
    public List<RewardVO> Rewards = new List<RewardVO>();

    public InviteReward(object[] data)
    {
        Refresh(data);
    }

    public override void Refresh(object[] data)
    {
        Rewards.Clear();

        RewardVO tReward;
        var datas = data[1] as object[];
        foreach (var obj in datas)
        {
            var tData = obj as Dictionary<string, object>;
            if (tData == null)
                continue;
            vRefreshReward((obj as Dictionary<string, object>), out tReward);
            Rewards.Add(tReward);
        }
        // Sorting by RType assigns a new list, so references taken before Refresh keep the old
        // list.
        Rewards = Rewards.OrderBy(x => x.RType).ToList();
    }



}
