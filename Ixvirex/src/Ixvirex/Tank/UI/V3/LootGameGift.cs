/*
 * Groups reward tiers by kind: rank, range and percent. Each kind is present only when its key
 * exists, and it is built from a list of lists through LootGameGiftData and then sorted by Title.
 * LootGameGiftInfo is the result callers read.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace Ixvirex.Tank.UI.V3
{
	public class LootGameGift
	{
		
		public Dictionary<LootGameGiftType, List<LootGameGiftData>> LootGameGiftInfo;
		public int GetRankRewardTime = 0;
		public int GetPercentRewardTime = 0;
		
		public LootGameGift(Dictionary<string, object> dic)
		{
			LootGameGiftInfo					= new Dictionary<LootGameGiftType, List<LootGameGiftData>>();
			if( dic.ContainsKey("rank"))
				LootGameGiftInfo.Add( LootGameGiftType.Rank, Parse( dic["rank"] as List<object>));
			if( LootGameGiftInfo.ContainsKey( LootGameGiftType.Rank))
				LootGameGiftInfo[LootGameGiftType.Rank].Sort((LootGameGiftData a, LootGameGiftData b)=> {return int.Parse(a.Title).CompareTo(int.Parse(b.Title));});
			if( dic.ContainsKey("range"))
				LootGameGiftInfo.Add( LootGameGiftType.Range, Parse( dic["range"] as List<object>));
			if( LootGameGiftInfo.ContainsKey( LootGameGiftType.Range))
				LootGameGiftInfo[LootGameGiftType.Range].Sort((LootGameGiftData a, LootGameGiftData b)=> {
					if(a.Title.Length > 1 || b.Title.Length > 1)
						return b.Title.Length.CompareTo(a.Title.Length);
					if(a.Title == "S" || b.Title == "S")
						return b.Title.CompareTo(a.Title);
					return a.Title.CompareTo(b.Title);});			
			if( dic.ContainsKey("percent"))
				LootGameGiftInfo.Add( LootGameGiftType.Percent, Parse( dic["percent"] as List<object>));
			if( LootGameGiftInfo.ContainsKey( LootGameGiftType.Percent))
				LootGameGiftInfo[LootGameGiftType.Percent].Sort((LootGameGiftData a, LootGameGiftData b)=> {return float.Parse(a.Title).CompareTo(float.Parse(b.Title));});	
		}
		
		/// <summary>
		/// Each element is handed to LootGameGiftData as a list.
		/// </summary>
		public static List<LootGameGiftData> Parse(List<object> datas)
		{
			List<LootGameGiftData> outList		= new List<LootGameGiftData>();
			
			for(int i = 0; i < datas.Count; ++i)
			{
				outList.Add(new LootGameGiftData(datas[i] as List<object>) );
			}

			return outList;
		}
	}
}
