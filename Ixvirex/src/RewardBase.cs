/*
 * Base for server reward parsers: subclasses implement Refresh and use vRefreshReward to turn one
 * key-value dictionary into a fresh RewardVO.
 */
using UnityEngine;
using System.Collections.Generic;
using Ixvirex;

public abstract class RewardBase
{
    public abstract void Refresh(object[] data);

    protected void vRefreshReward(Dictionary<string, object> data, out RewardVO re)
    {
        // Missing keys take defaults of type 0, empty strings and count 1, so a reward with no
        // count still gives one item; the same fallback values are passed to the converters.
        re = new RewardVO();
        object value;
        // 道具類型
        re.RType = (RewardItemType)(data.TryGetValue("reward_type", out value) ? Utility.ConvertToInt16(value, 0) : 0);
        // 道具Index (服務器依此Index去對應該道具的 圖 跟 說明文字 及其他一些特效 如高級、史詩)
        re.ItemID = data.TryGetValue("reward_ID", out value) ? Utility.ConvertToString(value, string.Empty) : string.Empty;
        // ItemName
        re.ItemName = data.TryGetValue("reward_name", out value) ? Utility.ConvertToString(value, string.Empty) : string.Empty;
        // 道具數量
        re.Count = data.TryGetValue("reward_count", out value) ? Utility.ConvertToUInt32(value, 1) : 1;
        // 道具類別 如Upgrade...etc
        re.ItemKind = data.TryGetValue("reward_kind", out value) ? Utility.ConvertToString(value, string.Empty) : string.Empty;
    }
}
