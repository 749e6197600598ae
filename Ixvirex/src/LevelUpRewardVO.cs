/*
 * Parses a level-up payload in which data[1] is the level, data[2] holds the rewards for it, and
 * an optional data[3] holds the next rewards. Each dictionary entry becomes a RewardVO through
 * vRefreshReward, and other entries are skipped.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class LevelUpRewardVO : RewardBase
{
    public uint Level;
    public List<RewardVO> Rewards = new List<RewardVO>();
    public List<RewardVO> NextRewards = new List<RewardVO>();
    public LevelUpRewardVO(object[] data)
    {
        Refresh(data);
    }
    public override void Refresh(object[] data)
    {
        Rewards.Clear();
        NextRewards.Clear();
        Level = Ixvirex.Utility.ConvertToUInt32(data[1], 0);
        RewardVO tTitle;
        var datas = data[2] as object[];
        foreach (var obj in datas)
        {
            var tData = obj as Dictionary<string, object>;
            if (tData == null)
                continue;

            vRefreshReward((obj as Dictionary<string, object>), out tTitle); ;
            Rewards.Add(tTitle);
        }
        // With a three-element payload, NextRewards stays empty because both lists are cleared
        // above.
        if (data.Length > 3)
        {
            datas = data[3] as object[];
            foreach (var obj in datas)
            {
                var tData = obj as Dictionary<string, object>;
                if (tData == null)
                    continue;

                vRefreshReward((obj as Dictionary<string, object>), out tTitle); ;
                NextRewards.Add(tTitle);
            }
            // Only NextRewards is sorted by RType. Rewards keeps the order of the payload.
            NextRewards = NextRewards.OrderBy(x => x.RType).ToList();
        }

    }
}
