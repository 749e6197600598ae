using UnityEngine;

namespace Ixvirex.Tank.UI.V3
{
    /// <summary>
    /// Every member has an explicit value from 0 to 15, so reordering members leaves the numbers
    /// unchanged.
    /// </summary>
    public enum PromptType
    {
        /// <summary>
        /// None is 0, so an unset PromptType field reads as None.
        /// </summary>
        None = 0,
        /// <summary>
        /// 任一促銷禮包
        /// </summary>
        coupon = 1,
        /// <summary>
        /// 突破聯盟排名（聯盟戰結果公佈後到下一天早上06：00之前生效）
        /// </summary>
        group_rank = 2,
        /// <summary>
        /// 徵募解鎖聯盟大禮包
        /// </summary>
        level_unlock = 3,
        /// <summary>
        /// 遊戲局數與代幣耗损比例狀態符合條件
        /// </summary>
        daily_lose = 4,
        /// <summary>
        /// 突破坦克等級（突破當天起24小時內生效）
        /// </summary>
        tank_level = 5,
        /// <summary>
        /// 25日之前，剩餘天數和任務完成度
        /// </summary>
        mission_day_24 = 6,
        /// <summary>
        /// 成就完成度
        /// </summary>
        mission_achievement = 7,
        /// <summary>
        /// 有功勳點數
        /// </summary>
        first_store = 8,
        /// <summary>
        /// 有功勳點數 剩餘天數和任務完成度
        /// </summary>
        mission_first_store = 9,
        /// <summary>
        /// 掠奪
        /// </summary>
        mission_rob = 10,
        /// <summary>
        /// 聯盟排名
        /// </summary>
        legion = 11,
        /// <summary>
        /// 弱聯盟戰提示（該功能上線後再出提示，弱聯盟戰開啟後，在開啟後的4小時內生效）
        /// </summary>
        weak_battle_group = 12,
        /// <summary>
        /// 促銷禮包倒數結束（該功能上線後再出提示，促銷禮包倒數結束後，在開啟後的96小時內生效）當部的資料不再出現（沒有領【30/100之前】或是【第四天不為100%】）
        /// </summary>
        gift_box = 13,
        /// <summary>
        /// 尚有徵募可以使用
        /// </summary>
        recruitment = 14,
        /// <summary>
        /// 聯盟徵召訊息
        /// </summary>
        legion_message = 15,
    }
}
