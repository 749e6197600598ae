/*
 * Treats each element of the payload array itself as a reward entry. It keeps only dictionaries
 * and sorts the result by RType.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class RookieVO : RewardBase
{
	public List<RewardVO> Rewards = new List<RewardVO>();
	
	public RookieVO(object[] data)
	{
		Refresh(data);
	}
	
	public override void Refresh(object[] objs)
	{
		// A null or single-element payload returns early and leaves the previous Rewards in place.
		if(objs == null || objs.Length < 2)
		{
			return;
		}
		
		Rewards.Clear();
		
		RewardVO tReward;
		
		foreach(var obj in objs)
		{
			var tObj = obj as Dictionary<string, object>;

			if (tObj == null) continue;

			vRefreshReward((obj as Dictionary<string, object>), out tReward);

			Rewards.Add(tReward);
		}
        Rewards = Rewards.OrderBy(x => x.RType).ToList();
	}
}
