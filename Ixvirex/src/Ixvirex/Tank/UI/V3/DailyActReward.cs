/*
 * Builds daily activity reward tiers from decoded server data. DailyActReward.Parse makes one tier
 * per dictionary element, and each tier's "reward" list goes through DailyActRewardItem.Parse,
 * which reads every gift as a positional list of id, amount and time. Both Parse methods log and
 * skip elements of the wrong type, and both return an empty list rather than null when given null,
 * so a newly built tier's Rewards is a list even when GetListValue yields null.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Ixvirex.Tank.UI.V3
{
	public class DailyActReward
	{
		public List<DailyActRewardItem> Rewards;

		public int Activity { get; private set; }
		public bool Taken { get; private set; }

		private DailyActReward(Dictionary<string, object> dic)
		{
			Activity = Utility.GetIntValue(dic, "act", 0);
			Rewards = DailyActRewardItem.Parse(Utility.GetListValue(dic, "reward"));
			// Only an exact value of 1 counts as taken; 0 or 2 both give false.
			Taken = Utility.GetIntValue(dic, "take", 0) == 1;
		}

        /// <summary>
        /// Same pattern as DailyActRewardItem.Parse, but here each element must be a dictionary.
        /// </summary>
        public static List<DailyActReward> Parse(List<object> objs)
        {
            List<DailyActReward> list = new List<DailyActReward>();
            if (objs != null)
            {
                foreach (var obj in objs)
                {
                    var item = obj as Dictionary<string, object>;
					if (item != null)
					{
						list.Add(new DailyActReward(item));
					}
					else
					{
						DebugHelper.LogError("DailyActReward.Parse(), element is not Dictionary<string, object>");
					}
                }
            }
            else
            {
                DebugHelper.LogError("DailyActReward.Parse(), data is null");
            }
            return list;
        }
	}

	public class DailyActRewardItem
	{
		public string GiftId { get; private set; }
		public int Amount { get; private set; }
		public int Time { get; private set; }

		/// <summary>
		/// Positions are fixed: index 0 is the gift id, 1 the amount, 2 the time, so ["g7", 3, 60]
		/// gives GiftId "g7", Amount 3 and Time 60.
		/// </summary>
		private DailyActRewardItem(List<object> list)
		{
			GiftId = Utility.GetStringValue(list, 0);
			Amount = Utility.GetIntValue(list, 1);
			Time = Utility.GetIntValue(list, 2);
		}

		public static List<DailyActRewardItem> Parse(List<object> objs)
		{
            List<DailyActRewardItem> list = new List<DailyActRewardItem>();
            if (objs != null)
            {
                foreach (var obj in objs)
                {
                    // Each gift must itself be a list, not a dictionary like the tier elements.
                    var item = obj as List<object>;
					if (item != null)
					{
						list.Add(new DailyActRewardItem(item));
					}
					else
					{
						DebugHelper.LogError("DailyActRewardItem.Parse(), element is not List<object>");
					}
                }
            }
            else
            {
                DebugHelper.LogError("DailyActRewardItem.Parse(), data is null");
            }
            return list;
		}
	}
}
