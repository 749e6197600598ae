/*
 * Turns a server reply into per-provider ad reward groups plus summed count and cash. Refresh
 * accepts data only when data[0] converts to 1 and data[1] is a string[][] whose rows hold type
 * name, count and cash.
 */
using System;
using System.Collections.Generic;
using Ixvirex;

public class AD_RewardVO 
{
    public List<AD_RewardGroup> Rewards = new List<AD_RewardGroup>();

    public uint TotalCount;
    public uint TotalCash;

    /// <summary>
    /// 活動廣告類型
    /// </summary>
    public enum AD_Type
    {
        Tapjoy,//tapjoy
        SponsorPay,//sponsorPay
        Ixvirex,//獨家廣告
    }

    public AD_RewardVO(object[] data)
    {
        Refresh(data);
    }

    public void Refresh(object[] data)
    {
        if (data == null )
            return;

        // Refresh never clears Rewards or the totals, so each accepted call appends groups and
        // adds to the sums; for example, calling twice with one group of cash 5 gives TotalCash
        // 10.
        bool ok = Utility.ConvertToInt16(data[0], 0) == 1;

        if (ok && data[1] is string[][])
        {
            foreach (string[] group in (data[1] as string[][]))
            {
                AD_RewardGroup reward = new AD_RewardGroup();
                // Enum.Parse here is case-sensitive and throws unless group[0] names an AD_Type
                // member exactly.
                reward.eAD_Type = (AD_Type)Enum.Parse(typeof(AD_Type), group[0].ToString());

                reward.Count = Utility.ConvertToUInt32(group[1], 0);
                reward.Cash = Utility.ConvertToUInt32(group[2], 0);

                TotalCount += reward.Count;
                TotalCash += reward.Cash;

                Rewards.Add(reward);
            }
        }
    }

    /// <summary>
    /// 廣告接受公司data
    /// </summary>
    public class AD_RewardGroup
    {
        public AD_Type eAD_Type;
        public uint Count;
        public uint Cash;

        public override string ToString()
        {
            return string.Format("AD_Type = {0} , Count = {1} , Cash = {2}", this.eAD_Type, this.Count, this.Cash);
        }
    }
}
