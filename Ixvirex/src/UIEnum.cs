/// <summary>
/// Screen identifiers returned by each panel's UID.
/// </summary>
public class UIEnum
{
    public enum UI
    {
        /// <summary>
        /// NONE is first so it is the default value of an unset field.
        /// </summary>
        NONE,

        // iap
        IAP_MANAGER, // IAPManagerUI

        IAP_PAYMENT_OPTION,// IAPPaymentOptionUI
        IAP_COUPON,// IAPCouponUI

        // recruit
        RECRUIT_MENU,//駕駛員招募
        RECRUIT_CHECK_DIALOG,//駕駛員招募 檢查訊息
        RECRUIT_ACTIVITY,//駕駛員招募 活動
        RECRUIT_DRIVER_VIEW,//駕駛員招募 活動 駕駛員檢視

        LOBBY_OPTION,// LobbyOptionUI
        NEW_ANNOUNCE,// NewAnnounceUI
        INBOX,// InboxUI

        SUBWEAPON,//副武器
        SUBWEAPON_DETAIL,//副武器詳細
        SUBWEAPON_SELECTOR,//副武器選擇視窗
        SUBWEAPON_SELECTOR_CLONE,//副武器選擇視窗

        MISSION,//任務
        PERSONALINFO,//個人資料
        JOB,//工作
        INVITE,//邀請
        SUPPLEMENT,//補給品
        VIP,//VIP
        QUESTIONNAIRE,

        LOBBY_OPTION_MOVE,

        CONTENT_UNLOCK,

        //排行榜
        LEADERBOARD_SELECT,
        LEADERBOARD_CONTENT,
        LEADERBOARD_INNER,

        DRIVER_TIP_INFO,
        DAILYBONUS,
        DAILYBONUS_WREATH,

        REGISTER,//註冊
        ITEM_DETAIL,//圖鑑
        ANNOUNCE,//公告

        DRIVER_GALLERY,// 駕駛員 圖鑑
        DRIVER_SCORE_UPGRADE,// 駕駛員 升級能力
        FIRST_STORE_REWARD,//第一次儲值獎勵

        FINISH_UPGRADE_DIALOG,//完成升級的說明視窗

        DRIVER_LIST,//駕駛員 列表
        DRIVER_LIST_DETAIL,//駕駛員 列表 詳細資訊

        NEWBIE_PETTY_GIFT,//新手小禮包

        CALCULATING_MACHINE,//計算

        ITEM_INFO,

        STORAGE,

        SELECT_TANK_DRIVERS, //選擇成員k，應該比較像編組的感覺，包含駕駛倉庫以及坦克

        BATTLE_PREPARE,//點人形按鈕後出現

        DRIVER_BUFF_INFO,//駕駛員奶量

        GARAGE_PORTAL,

        GARAGE,

        TANK_UPGRADE,

        DRIVER_SKILL_OVERVIEW,

        DECAL_PAINT,

        DRIVER_FILTER,

        POWER_UP_TIP,

        NEWBIE_LEVEL_REWARD, //新人關卡獎勵

        MAKE_MONEY_TIP,

        DRIVER_PORTAL,

        DRIVER_MANAGER,

        DRIVER_DISMISS_CHECK,

        DRIVER_LEVEL_UP,

        DRIVER_COMBINE,

        DRIVER_GALLERY_DETAIL,

        CREATE_PROFILE,

        DRIVER_VIEW,

        NATION_SELECTOR,

        CHAT_MANAGER,

        REWARDUI,//獎勵:含經驗值、等級(單人模式、競技模式可用)

        //Legion
        LEGION,
        LEGION_MSGUI,
        LEGION_EDITOR_UI,
        LEGION_VIEW_UI,
        LEGION_SEARCH_DETAIL,

        TANK_REPAIR_UI,// 坦克 修理

        SINGLE_MODE_UI,

        MULTI_MODE_UI,

        MULTI_ROOM_UI,

        NUMBER_PAD_UI,

        ROOM_KICK_UI,

        ROOM_INVITE_UI,

        BATTLE_MATCH_UI,

        TANK_ADVANCED_UI,// 坦克 改

        TANK_ADVANCEDRESULT_UI,// 坦克 改 結果

        ITEM_GETPATH_UI,// 道具取得途徑

        NEWUSER_BONUS_UI, // 新人進階 專屬獎勵

        EXPERIENCE_MODE_UI,

        REALTIME_MODE_UI,
        UNREALTIME_MODE_UI,

        COMMUNITY,
        COMMUNITY_MENU,
        SEND_MAIL,

        ACCOUNT_BINDING,
        ACCOUNT_BINDING_ACTION,
        ACCOUNT_BINDING_DIALOG,

        DAILY_ACT_GIFTLIST_PANEL,
        RECRUITPREVIEW,
        TANK_INFO_DETAIL,

        LOOT_GAME_UI,
        LOOT_GAME_UI_FINISH_REPORT,
        LOOT_GAME_BATTLE_REPORT,
        LOOT_GAME_BUY_AP,
        LOOT_GAME_CHOOSE_ENEMY,
        LOOT_GAME_CHOOSE_FRIEND,
        LOOT_GAME_LEADERBOARD,
        LOOT_GAME_REDEEM,
        LOOT_GAME_REDEEM_CONFIRM,
        LOOT_GAME_SECRETARY,
    }
}
