/*
 * Builds discount records from server dictionaries. It turns a remaining-seconds count into a
 * local finish time and a percentage into display text.
 */
using System;
using System.Collections.Generic;

public class Discount
{
	public string Id { get; private set; }
	public float DiscountOff { get; private set; }
	public DateTime FinishTime { get; private set; }
	public int DiscountPrice { get; private set; }

	public string DiscountOffText
	{
		// N0 rounds to a whole number, so a DiscountOff of 15.4 shows as "-15%". The result
		// follows the current culture's number format.
		get { return string.Format("-{0:N0}%", DiscountOff); }
	}

	public Discount(Dictionary<string, object> dic)
	{
		Id = Ixvirex.Utility.GetStringValue(dic, "id", string.Empty);
		DiscountOff = Ixvirex.Utility.GetFloatValue(dic, "discount", 0f);
		// The finish time comes from the local clock when the record is parsed. A left_time of
		// 3600 gives one hour after construction, and a missing key gives now.
		FinishTime = DateTime.Now.AddSeconds(Ixvirex.Utility.GetIntValue(dic, "left_time", 0));
		DiscountPrice = Ixvirex.Utility.GetIntValue(dic, "discount_price", 0);
	}

	public static List<Discount> GetDiscountInfo(object[] discounts)
	{
		List<Discount> list = new List<Discount>();

		// A null array gives an empty list, and entries that are not dictionaries are skipped.
		if (discounts != null)
		{
			for (int i = 0; i < discounts.Length; i++)
			{
				var dic = discounts[i] as Dictionary<string, object>;
				if (dic == null)
					continue;

				list.Add(new Discount(dic));
			}
		}

		return list;
	}
}
