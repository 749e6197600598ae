/*
 * Parses one VIP plan from a string array holding the plan id, the price and a duration in
 * seconds.
 */
using Ixvirex;

public class VipPlan
{
    //方案ID
    private int mPlanId;

    public int Id
    {
        get { return mPlanId; }
    }

    //原价
    private int mPrice;

    public int Price
    {
        get { return mPrice; }
    }

    //效期
    private int mDuration;

    public int DurationInDay
    {
        // Integer division by the seconds in a day truncates: 2592000 gives 30, and 100000 gives
        // 1.
        get { return mDuration / 86400; }
    }

    public VipPlan(string[] info)
    {
		// With fewer than three entries, the plan falls back to id -1 and price int.MaxValue.
		if (info != null && info.Length > 2)
		{
			mPlanId = Utility.ConvertToInt32(info[0], -1);
			mPrice = Utility.ConvertToInt32(info[1], int.MaxValue);
			mDuration = Utility.ConvertToInt32(info[2], 0);
		}
		else
		{
			mPlanId = -1;
			mPrice = int.MaxValue;
			mDuration = 0;
		}
    }

    public override string ToString()
    {
        return string.Format("Plan #{0}, Price: {1}, Duration: {2}", mPlanId, mPrice, DurationInDay);
    }
}
