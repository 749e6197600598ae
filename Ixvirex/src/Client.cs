/*
 * Turns the commands the game server sends into cached client state and C# events, and writes the
 * few outgoing match requests. Each SocketCommand handed to ClientSocket is looked up by key in a
 * dictionary that the private constructor fills once. The matching Socket_ handler gets the raw
 * payload, which is usually a JSON array whose first element is a result code. The handler updates
 * cached state such as the session key, join state, judge server address, mission lists and chat
 * buffers, then raises its events. Where a Pre event exists it fires before the On event with the
 * same data, so data holders update before pages react. One lazily created instance, reached
 * through Client.Instance, holds all of this state.
 */
using Ixvirex;
using Ixvirex.Networking;
using Ixvirex.Tank.UI.FriendRoom;
using Ixvirex.Tank.UI.V3;
using JsonFx.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

public class Client
{
    /// <summary>
    /// The explicit static constructor, empty as it is, stops the C# compiler from marking this
    /// holder beforefieldinit. The single Client is therefore built on the first read of
    /// Client.Instance, not at an earlier moment the runtime picks. Keep that constructor even
    /// though it has no body.
    /// </summary>
    private class Singleton
    {
        static Singleton()
        {
        }

        /// <summary>
        /// Built once by the holder's type initializer, which runs the private constructor and so
        /// fills the dispatcher. If that constructor throws, for example from a repeated key in
        /// mSocketDispatcher.Add, the type initializer fails and every later Client.Instance access
        /// throws TypeInitializationException.
        /// </summary>
        internal static readonly Client Instance = new Client();
    }
    public static Client Instance { get { return Singleton.Instance; } }

    //key指令:value資訊
    private readonly Dictionary<string, SocketDelegate> mSocketDispatcher;
    /// <summary>
    /// The single SessionInfo for the run. It is readonly, and handlers change it in place through
    /// Refresh, UpdateNameAndCountry, SetRecentTank, SetRecentGun2 and similar calls, so a
    /// reference taken from the SessionInfo property stays current.
    /// </summary>
    private readonly SessionInfo mSessionInfo;
    private readonly GarageInfo mGarageInfo;
    /// <summary>
    /// Team result set by game_stat and cleared to null by ClearGameStat. The player's own entry in
    /// its Details also becomes mMyGameStat.
    /// </summary>
    private TeamGameStat mTeamGameStat;
    /// <summary>
    /// Set either straight from a user_game_stat payload or by picking the player's account out of
    /// a team result. It is null after ClearGameStat, or when a game_stat reply lacks the player's
    /// account.
    /// </summary>
    private UserGameStat mMyGameStat;
    /// <summary>
    /// CurrentExp copied from the session just before each user_game_stat or game_stat result is
    /// stored. It is exposed as OldExp so the experience from before the battle stays readable
    /// after later session refreshes.
    /// </summary>
    private int mOldExp;
    /// <summary>
    /// Set from the second element of a successful (result 1) login, trial_login, fb_connect or
    /// twitter_connect reply. No shown handler clears it.
    /// </summary>
    private string mSessionKey;
    /// <summary>
    /// Loaded from the OldSession preference in the constructor. Only a successful fb_connect reply
    /// replaces it, and that reply also saves the new value back to the preference.
    /// </summary>
    private string mOldSessionKey;
    //玩家登入獎勵
    private LoginRewardVO mLoginReward;
    //玩家菜鳥任務
    private RookieVO mRookieReward;
    //玩家看廣告給予獎勵
    private AD_RewardVO mAD_Reward;
    //邀請獎勵
    private InviteReward mInviteReward;
    //升級獎勵
    private LevelUpRewardVO mLevelReward;

    /// <summary>
    /// The mission lists are public fields that their handlers replace wholesale on a success reply
    /// and leave untouched on failure. Each one is null until its first successful reply.
    /// </summary>
    public List<MissionVO> AchievementMission;
    public List<MissionVO> ActivityMission;
    public List<MissionVO> RandomMission;
    public List<MissionVO> LegionMission;

    /// <summary>
    /// Replaced only when a day-mission reply parses a non-null mission, so a reply without one
    /// keeps the previous mission.
    /// </summary>
    public MissionVO OneDayMission;

    //大廳公告
    private AnnounceVO mLobbyAnnounce;

    //聊天紀錄列表
    private List<ChatVO> mChatlist;
    /// <summary>
    /// Chat buffers filled by Socket_Channel through AddChannelList, which holds each at 51 entries
    /// at most. InviteChatList takes world-channel team invites from other players, WorldChatList
    /// takes the rest of the world channel, and LegionChatList takes legion-channel lines.
    /// </summary>
    public List<ChatVO> LegionChatList = new List<ChatVO>();
    public List<ChatVO> WorldChatList = new List<ChatVO>();
    public List<ChatVO> InviteChatList = new List<ChatVO>();

    //judge伺服器的IP位址
    private string mJudgeAddress;
    //連線judge伺服器，Port號碼
    private int mJudgePort;
    //入桌狀態
    private int mJoinState;

    /// <summary>
    /// The last count sent by room_player_num. It is 0 until the first such reply.
    /// </summary>
    private int mRoomPlayerCount;

    /// <summary>
    /// Taken from the second element of each connect_info reply that has at least two entries. It
    /// is 0 before that.
    /// </summary>
    private int mReviewState;

    /// <summary>
    /// True only after a trial_login reply with result 1. Every connect_info reply resets it to
    /// false, and outside code can also write it through IsTrialLogin.
    /// </summary>
    private bool mIsTrialLogin;

    //遊戲內模型，基本是破壞模式和擊越模式
    private GameMode mGameMode;
    //遊戲內配置文件的名字
    private string mSceneName;
    //遊戲內配置文件的Gid
    private string mSceneGid;
    //遊戲內配置文件的關卡類型
    private GameType mGameType = GameType.Normal;

    //玩家配置文件
    private SessionInfoUI mSessionInfoUI = new SessionInfoUI();


    //玩家個人資訊
    public PlayerInfo2 mPlayerInfo;

    /// <summary>
    /// Runs once, through Singleton. Every key the server may send must be registered here.
    /// Dictionary.Add throws ArgumentException on a repeated key, which would break the whole type
    /// initializer, but several keys may share one handler.
    /// </summary>
    private Client()
    {
        // Reads back what a successful Socket_FBConnect saved, or an empty string when nothing was
        // saved yet.
        mOldSessionKey = PlayerPrefs.GetString("OldSession", string.Empty);
        mSessionInfo = new SessionInfo();
        mChatlist = new List<ChatVO>();

        mLoginReward = null;

        ShowMyGameStat = false;
        mSocketDispatcher = new Dictionary<string, SocketDelegate>();
        // Keys are matched case-sensitively by the dictionary's default comparer, so each key must
        // be spelled exactly as the server sends it, MultipleLogin included.
        mSocketDispatcher.Add("lobby501connected", Socket_Lobby501Connected);
        mSocketDispatcher.Add("connect_info", Socket_ConnectInfo);
        mSocketDispatcher.Add("show_lobby_banner", Socket_ShowLobbyBanner);
        mSocketDispatcher.Add("login", Socket_Login);
        mSocketDispatcher.Add("trial_login", Socket_TrialLogin);
        mSocketDispatcher.Add("fb_connect", Socket_FBConnect);
        mSocketDispatcher.Add("twitter_connect", Socket_TwitterConnect);
        mSocketDispatcher.Add("session_status", Socket_SessionStatus);
        mSocketDispatcher.Add("reconnect", Socket_Reconnect);
        mSocketDispatcher.Add("wait_in_game_timer", Socket_WaitInGameTimer);
        mSocketDispatcher.Add("random_name", Socket_RandomName);
        mSocketDispatcher.Add("new_role", Socket_NewRole);
        mSocketDispatcher.Add("auto_join", Socket_AutoJoin);
        mSocketDispatcher.Add("leave_room", Socket_LeaveRoom);
        mSocketDispatcher.Add("player_ready", Socket_PlayerReady);
        mSocketDispatcher.Add("judge_ready", Socket_JudgeReady);
        mSocketDispatcher.Add("join_game_info_err", Socket_JoinGameInfoError);
        mSocketDispatcher.Add("room_player_num", Socket_RoomPlayerNum);
        mSocketDispatcher.Add("to_lobby", Socket_ToLobby);
        mSocketDispatcher.Add("MultipleLogin", Socket_MultipleLogin);
        mSocketDispatcher.Add("get_garage_info", Socket_GetGarageInfo);
        // replace_decoration is answered by the shared garage-message handler. Its listeners are
        // therefore those of OnGarageMesseage, not the decoration events.
        mSocketDispatcher.Add("replace_decoration", Socket_GetGarageMessage);
        mSocketDispatcher.Add("get_store_info", Socket_GetStoreInfo);
        mSocketDispatcher.Add("login_reward", Socket_LoginReward);
        mSocketDispatcher.Add("login_reward_info", Socket_LoginRewardInfo);
        mSocketDispatcher.Add("login_accept_reward", Socket_LoginAsseptReward);
        mSocketDispatcher.Add("user_game_stat", Socket_UserGameStat);
        mSocketDispatcher.Add("game_stat", Socket_GameStat);
        mSocketDispatcher.Add("buy_component", Socket_BuyMessage);
        mSocketDispatcher.Add("current_money", Socket_CurrentMoney);
        // sell_equip, set_designate_tank, replace_tank_name, buy_garage, repair_equip and
        // many_repair_equip share Socket_GetGarageMessage with replace_decoration.
        // OnGarageMesseage carries no command name, so a listener has to know which request it
        // sent.
        mSocketDispatcher.Add("sell_equip", Socket_GetGarageMessage);
        mSocketDispatcher.Add("set_designate_tank", Socket_GetGarageMessage);
        mSocketDispatcher.Add("replace_tank_name", Socket_GetGarageMessage);
        mSocketDispatcher.Add("buy_garage", Socket_GetGarageMessage);
        mSocketDispatcher.Add("repair_equip", Socket_GetGarageMessage);
        mSocketDispatcher.Add("many_repair_equip", Socket_GetGarageMessage);
        mSocketDispatcher.Add("lobby_bigbanner", Socket_LobbyBigBanner);
        mSocketDispatcher.Add("lobby_announce_new", Socket_LobbyAnnounce);
        mSocketDispatcher.Add("tank_show_notify", Socket_TankNotify);
        mSocketDispatcher.Add("cash_to_gmoney", Socket_CashToGMoney);
        mSocketDispatcher.Add("vip_plan", Socket_VipPlan);
        mSocketDispatcher.Add("buy_vip", Socket_BuyVip);
        mSocketDispatcher.Add("rookie_mission", Socket_RookidMission);
        mSocketDispatcher.Add("logout", Socket_Logout);
        mSocketDispatcher.Add("levelup_accept_reward", Socket_LevelUP);
        mSocketDispatcher.Add("num_of_complete_and_garage", Socket_NumOfCompleteAndGarage);
        mSocketDispatcher.Add("check_version", Socket_CheckVersion);
        mSocketDispatcher.Add("show_ad_reward_message", Socket_AD_RewardMessage);
        mSocketDispatcher.Add("jewel_for_UI", Socket_JewelForUI);
        mSocketDispatcher.Add("jewel_to_money", Socket_JewelForMoney);
        mSocketDispatcher.Add("get_user_data", Socket_GetUserData);
        mSocketDispatcher.Add("set_user_data", Socket_SetUserData);
        mSocketDispatcher.Add("trial_to_regular", Socket_TrialToRegular);
        mSocketDispatcher.Add("create_push", Socket_CreatePush);
        mSocketDispatcher.Add("get_garage_tank_number", Socket_GetGarageTankNumber);
        mSocketDispatcher.Add("tank_repair", Socket_TankRepair);
        mSocketDispatcher.Add("get_tank_own_info", Socket_GetTankOwnInfo);
        mSocketDispatcher.Add("open_lock_tank", Socket_OpenLockTank);
        mSocketDispatcher.Add("set_tank_designate", Socket_SetTankDesignate);
        mSocketDispatcher.Add("get_gun2_own_info", Socket_GetGun2OwnInfo); // C885.4
        mSocketDispatcher.Add("get_garage_gun2_number", Socket_GetGarageGun2Number); // C885.4
        mSocketDispatcher.Add("open_lock_gun2", Socket_OnOpenLockGun2);
        mSocketDispatcher.Add("set_gun2_designate", Socket_SetGun2Designate); // C885.5
        mSocketDispatcher.Add("get_decoration_own_info", Socket_GetDecorationOwnInfo);
        mSocketDispatcher.Add("open_lock_decoration", Socket_OpenLockDecoration);
        mSocketDispatcher.Add("set_decoration", Socket_SetDecoration);
        mSocketDispatcher.Add("count_strengthen_cash_soon", Socket_CountStrengthenCashSoon);
        mSocketDispatcher.Add("do_strengthen", Socket_DoStrengthen);
        mSocketDispatcher.Add("finish_strengthen_by_cash", Socket_FinishStrengthenByCash);
        mSocketDispatcher.Add("finish_strengthen", Socket_FinishStrengthen);
        mSocketDispatcher.Add("current_rob", Socket_CurrentRob);
        mSocketDispatcher.Add("get_inbox_own_info", Socket_InboxInfoRequest);       // C876
        mSocketDispatcher.Add("receive_inbox", Socket_InboxInfoReceiveInbox);        // C876
        mSocketDispatcher.Add("renew_rob_by_cash", Socket_RenewRobByCash);           // C876
        mSocketDispatcher.Add("count_renew_rob_by_cash", Socket_CountRenewRobByCash);// C876
        mSocketDispatcher.Add("broadcast", Socket_Broadcast);                        // C876
        mSocketDispatcher.Add("update_name_and_flag_fee", Socket_UpdateNameAndFlagFee);
        mSocketDispatcher.Add("update_name_and_flag", Socket_UpdateNameAndFlag);
        mSocketDispatcher.Add("rank_button", Socket_RankButton);                     // C885
        mSocketDispatcher.Add("rank_HighScore", Socket_RankHighScore);               // C885
        mSocketDispatcher.Add("rank_groups", Socket_RankGroups);                     // C885
        mSocketDispatcher.Add("rank_global", Socket_RankGlobal);                     // C885
        mSocketDispatcher.Add("get_rank_list", Socket_OnGetRankList);                // C885.5
        mSocketDispatcher.Add("mini_rank_show", Socket_MiniRankShow);                // C885.4
        mSocketDispatcher.Add("input_invite_code", Socket_OnInputInviteCodeResult);
        mSocketDispatcher.Add("friend_room_open", Socket_FriendRoomOpen);
        mSocketDispatcher.Add("friend_room_join", Socket_FriendRoomJoin);
        mSocketDispatcher.Add("friend_room_mode", Socket_FriendRoomMode);
        mSocketDispatcher.Add("friend_room_leave", Socket_FriendRoomLeave);
        mSocketDispatcher.Add("friend_room_side", Socket_FriendRoomSide);
        mSocketDispatcher.Add("friend_room_info", Socket_FriendRoomInfo);
        mSocketDispatcher.Add("friend_room_info_gun2", Socket_FriendRoomInfoGun2);   // C885.4
        mSocketDispatcher.Add("friend_room_to_lobby", Socket_FriendRoomToLobby);     // C885.4
        // 任務指令
        mSocketDispatcher.Add("get_day_mission_info", Socket_EveryDayMission);
        mSocketDispatcher.Add("get_achievement_info", Socket_Achievement);
        mSocketDispatcher.Add("get_activity_info", Socket_GetActivityInfo);
        mSocketDispatcher.Add("receive_activity_reward", Socket_ReceiveActivityReward);
        mSocketDispatcher.Add("give_up_mission", Socket_MissionGiveUp);
        mSocketDispatcher.Add("finish_give_up_mission_by_cash", Socket_BuyMission);
        mSocketDispatcher.Add("complete_day_mission", Socket_CompleteMission);
        mSocketDispatcher.Add("finish_achievement", Socket_Finish_Achievement);
        mSocketDispatcher.Add("legion_mission_show_info", Socket_LegionMission);  // C885.5
        mSocketDispatcher.Add("legion_mission_get_reward", Socket_LegionReward);  // C885.3

        // Ranking info.
        mSocketDispatcher.Add("rank_player_info", Socket_RandPlayerInfo);

        // Android IAB.
        mSocketDispatcher.Add("set_bill_options", Socket_AndroidPayItems);
        mSocketDispatcher.Add("begin_bill", Socket_AndroidBillDone);
        mSocketDispatcher.Add("iapp_bill_consume", Socket_AndroidCheckIab);

        // iOS Payment System - start
        mSocketDispatcher.Add("iapp_bill_plan", Socket_IosPayItems);
        mSocketDispatcher.Add("ios_bill_pre", Socket_IosBillPre);
        mSocketDispatcher.Add("ios_bill_done", Socket_IosBillDone);
        mSocketDispatcher.Add("ios_bill_fail", Socket_IosBillFail);
        // iOS Payment System - end

        // 開寶箱指令
        mSocketDispatcher.Add("lottery_activity_open", Socket_GetLotteryActivityOpen);
        mSocketDispatcher.Add("driver_lottery", Socket_GetDriverLottery);

        // 車長指令
        mSocketDispatcher.Add("get_driver_all_info", Socket_GetDriverAllInfo);
        mSocketDispatcher.Add("sell_driver", Socket_SellDriver);
        mSocketDispatcher.Add("set_driver_designate", Socket_SetDriverDesignate);
        mSocketDispatcher.Add("grow_level_driver", Socket_GrowLevelDriver);
        mSocketDispatcher.Add("buy_driver_space", Socket_BuyDriverSpace);
        mSocketDispatcher.Add("lock_open_driver", Socket_LockDriver);
        mSocketDispatcher.Add("driver_combine", Socket_DriverCombine);
        mSocketDispatcher.Add("get_own_driver_id", Socket_GetOwnDriverID);

        // 血盟
        mSocketDispatcher.Add("get_legion_info", Socket_GetLegionInfo);
        mSocketDispatcher.Add("create_legion", Socket_CreateLegion);
        mSocketDispatcher.Add("edit_legion_name_and_tag", Socket_EditLegionNameAndTag);
        mSocketDispatcher.Add("edit_legion_type_and_info", Socket_EditLegionTypeAndInfo);
        mSocketDispatcher.Add("apply_legion", Socket_ApplyLegion);
        mSocketDispatcher.Add("search_legion", Socket_SearchLegion);
        mSocketDispatcher.Add("recommend_legion", Socket_RecommendLegion);
        mSocketDispatcher.Add("get_legion_by_id", Socket_GetLegionById);
        mSocketDispatcher.Add("cancel_legion_apply", Socket_CancelLegionApply);
        mSocketDispatcher.Add("legion_personnel_changes", Socket_LegionPersonnelChanges);
        mSocketDispatcher.Add("legion_rank_content_page", Socket_LegionRankContent);
        mSocketDispatcher.Add("legion_rank_explain_page", Socket_LegionRankExplainContent);
        mSocketDispatcher.Add("legion_rank_show_message", Socket_LegionRankShowMessage);
        mSocketDispatcher.Add("channel", Socket_Channel); // C885.5
        mSocketDispatcher.Add("check_legion_apply", Socket_CheckLegionApply);

        mSocketDispatcher.Add("battle_invite", Socket_BattleInvite);

        // 大廳橫幅
        mSocketDispatcher.Add("lobby_banner", Socket_LobbyBanner);
        // 彈跳視窗
        mSocketDispatcher.Add("show_lobby_prompt", Socket_ShowLobbyPrompt);
        mSocketDispatcher.Add("update_lobby_prompt", Socket_UpdateLobbyPrompt);

        mSocketDispatcher.Add("driver_guarantee_page", Socket_UpdateRecruitInfo);
        mSocketDispatcher.Add("check_usual_questionare", Socket_CheckUsualQuestionare); // C888
        mSocketDispatcher.Add("update_usual_questionare", Socket_UpdateUsualQuestionare); // C888
        mSocketDispatcher.Add("usual_questionare_website", Socket_UsualQuestionareWebsite); // C888

        mSocketDispatcher.Add("check_driver_bag_overflow", Socket_CheckDriverFull);
        mSocketDispatcher.Add("cmd_lock_lv", Socket_CmdLockLv); // C891
        //驚嘆號提示
        mSocketDispatcher.Add("exclamation_prompt", Socket_ExclamationPrompt);

        //新手大禮包
        mSocketDispatcher.Add("newbie_giftpack", Socket_GiftpackInfo);  // C893.1
        // giftpack_info shares Socket_GiftpackInfo with newbie_giftpack above. Either command
        // raises the same two gift-pack events.
        mSocketDispatcher.Add("giftpack_info", Socket_GiftpackInfo);  // C893.2
        mSocketDispatcher.Add("coin_giftpack", Socket_CoinGiftPack);  // C893.2

        // 倉庫指令
        mSocketDispatcher.Add("storehouse_info", Socket_StoreHouseInfo);  // C893.3
        mSocketDispatcher.Add("storehouse_sellItem", Socket_StoreHouseSellItem);  // C893.3
        mSocketDispatcher.Add("use_item", Socket_UseItem);  // C893.3
        mSocketDispatcher.Add("storehouse_getItem", Socket_StoreHouseGetItem);  // C893.3
        mSocketDispatcher.Add("storehouse_checkExpire", Socket_StoreHouseCheckExpire);  // C893.3

        // 檢查限時道具是否能使用
        mSocketDispatcher.Add("tankUpgrade_checkCanUse", Socket_ItemCheckCanUse);

        mSocketDispatcher.Add("get_teach_step", Socket_GetTeachStep); // C893.26
        mSocketDispatcher.Add("finish_teach_step", Socket_FinishTeachStep); // C893.26

        mSocketDispatcher.Add("new_role_lv_gift_info", Socket_NewRoleLvGiftInfo); // 893.75
        mSocketDispatcher.Add("new_role_lv_gift_get", Socket_NewRoleLvGiftGet); // 893.75

        mSocketDispatcher.Add("new_role_login_gift_info", Socket_NewRoleLoginGiftInfo);
        mSocketDispatcher.Add("new_role_login_gift_get", Socket_NewRoleLoginRewardGet);
        mSocketDispatcher.Add("current_vip_expire", Socket_CurrentVipExpire);   //C893.35
        mSocketDispatcher.Add("next_strengthen_prompt", Socket_NextStrengthenPrompt);  //C893.35

        mSocketDispatcher.Add("lobby_battle_open", Socket_LobbyBattleOpen); //C893.81
        mSocketDispatcher.Add("exp_battle_info", Socket_ExpBattleInfo); //C893.82

        // Community: friends, blacklist, player mail.
        mSocketDispatcher.Add("friend_list", Socket_FriendList);
        mSocketDispatcher.Add("invite_friend_list", Socket_InviteFriendList);
        mSocketDispatcher.Add("ignore_list", Socket_IgnoreList);
        mSocketDispatcher.Add("mail_list", Socket_MailList);
        mSocketDispatcher.Add("accept_invite_friend", Socket_AcceptInviteFriend);
        mSocketDispatcher.Add("reject_invite_friend", Socket_RejectInviteFriend);
        mSocketDispatcher.Add("delete_friend", Socket_DeleteFriend);
        mSocketDispatcher.Add("del_ignore", Socket_DeleteIgnore);
        mSocketDispatcher.Add("del_mail", Socket_DeleteMail);
        mSocketDispatcher.Add("search_player", Socket_SearchPlayer);
        mSocketDispatcher.Add("invite_friend", Socket_InviteFriend);
        mSocketDispatcher.Add("add_ignore", Socket_AddIgnore);
        mSocketDispatcher.Add("invite_friend_by_name", Socket_InviteFriendByName);
        mSocketDispatcher.Add("add_ignore_by_name", Socket_AddIgnoreByName);
        mSocketDispatcher.Add("new_mail", Socket_NewMail);
        mSocketDispatcher.Add("legion_new_mail", Socket_LegionNewMail);
        mSocketDispatcher.Add("set_msg", Socket_SetMsg);
        mSocketDispatcher.Add("mail_content", Socket_MailContent);

        // Guest account binding.
        mSocketDispatcher.Add("do_guestID_info", Socket_DoGuestIdInfo);
        mSocketDispatcher.Add("do_guestID_bind", Socket_DoGuestIdBind);
        mSocketDispatcher.Add("do_guestID_switch", Socket_DoGuestIdSwitch);
        mSocketDispatcher.Add("do_guestID_unbind", Socket_DoGuestIdUnbind);

        // Loot game.
        mSocketDispatcher.Add("loot_game_status", Socket_LootGameStatus);
        mSocketDispatcher.Add("loot_driver", Socket_LootDriver);
        mSocketDispatcher.Add("loot_player_detail", Socket_LootPlayerDetail);
        mSocketDispatcher.Add("loot_enemy_list", Socket_LootEnemyList);
        mSocketDispatcher.Add("loot_friend_list", Socket_LootFriendList);
        mSocketDispatcher.Add("loot_def_friend", Socket_LootDefFriend);
        mSocketDispatcher.Add("loot_buy_ap", Socket_LootBuyAP);
        mSocketDispatcher.Add("loot_buy_friend_cd", Socket_LootBuyFriendCD);
        mSocketDispatcher.Add("loot_log", Socket_LootLog);
        mSocketDispatcher.Add("loot_log_del", Socket_LootLogDel);
        mSocketDispatcher.Add("loot_log_clear", Socket_LootLogClear);
        mSocketDispatcher.Add("loot_rank", Socket_LootRank);
        mSocketDispatcher.Add("loot_gift", Socket_LootGift);
        mSocketDispatcher.Add("loot_last_score", Socket_LootLastScore);
        mSocketDispatcher.Add("loot_store_info", Socket_LootStoreInfo);
        mSocketDispatcher.Add("loot_exchange_item", Socket_LootExchangeItem);

        mSocketDispatcher.Add("lottery_content", Socket_LotteryContent);
    }

    //------------------------------------------------
    public event System.Action OnLobby501Connected;
    public event EventNotify OnConnectInfo;
    public event System.Action<int, System.Collections.Generic.Dictionary<string, object>> OnShowLobbyBanner;
    /// <summary>Result codes of show_lobby_banner (OnShowLobbyBanner's first argument).</summary>
    public enum OnRequestShhowLobbyBannerCode { ERROR = 0, OK = 1 }
    public event EventNotify OnLogin;
    public event EventNotify OnTrialLogin;
    public event EventNotify OnFacebookConnect;
    public event EventNotify OnTwitterConnect;
    public event EventNotify OnSessionStatus;
    public event System.Action<bool> OnReconnect;
    //pop出來隨機給玩家暱稱
    public event System.Action<string[]> OnRandomName;
    public event System.Action<bool, string, string, string> OnNewRole;
    public event System.Action<int> OnWaitInGameTimer;
    /// <summary>
    /// 自動入桌
    /// </summary>
    public event EventNotify OnAutoJoin;
    public event EventNotify OnPlayerReady;
    public event EventNotify OnLeaveRoom;
    public event EventNotify OnRoomPlayerNum;
    public event EventNotify OnToLobby;
    /// <summary>
    /// 準備進入遊戲請求
    /// </summary>
    public event System.Action OnJudgeReady;
    public event System.Action OnJoinGameInfoError;
    public event EventNotify OnGarageInfo;
    public event EventNotify OnReplaceDecoration;
    public event System.Action OnLoginReward;
    public event System.Action OnLoginRewardInfo;
    public event System.Action<object> OnLoginAcceptReward;
    public event System.Action OnLoginFialReward;
    //平日獎勵
    public event System.Action<int> OnEveryDayMission;
    public event System.Action OnAchievement;
    public event System.Action OnRandomMission;
    public event System.Action OnLegionMission;
    public event System.Action OnActivityInfo;
    public event System.Action<int, string> OnReceiveActivityReward;
    public event System.Action<string> OnCompleteMission;
    public event System.Action<string> OnBuyMission;
    public event System.Action<string> OnGiveUpMission;
    public event System.Action<int, string> OnGetLegionReward;
    public event System.Action<int, string> OnStoreBuyComplete;
    //玩家貨幣
    public event System.Action OnUpdateMoney;
    public event System.Action<int, string> OnGarageMesseage;
    public event System.Action OnUserGameStat;
    //接受組隊服務器的戰績
    public event System.Action OnGameStat;
    public event System.Action<int, object> OnCashToGMoney;
    public event System.Action<int, object> OnVipPlan;
    public event System.Action<int, object> OnBuyVip;
    public event System.Action<int, bool> OnJewelForUI;
    public event System.Action<int> OnJewelForMoney;
    public event System.Action OnUpdateGarageNum;
    public event System.Action OnUpdateNewVersionInfo;
    public event System.Action OnLobbyAnnounce;
    public event System.Action<AnnounceVO> OnTankNotify;
    public event System.Action OnShowAD_Rewards;

    public event EventNotify OnSoloBattle;
    public event System.Action<int> OnSoloBattleEnd;
    public event System.Action OnShopTip;

    public event System.Action<string> OnGetUserData;
    public event System.Action<bool, string> OnSetUserData;
    public event System.Action<bool, string, string, string> OnTrialToRegular;
    public event DelegateCreatePush OnCreatePush;

    // C885.4
    public event System.Action<ClientTankInfo> PreGetGarageTankNumber;
    public event System.Action<bool, ClientTankInfo> OnGetGarageTankNumber;
    public event System.Action<string> PreTankRepair;
    public event System.Action<bool, string, string> OnTankRepair;
    public event System.Action<Dictionary<string, object>, object[], string> PreTankOwnInfo;
    public event System.Action<bool, Dictionary<string, object>, object[], string> OnTankOwnInfo;
    public event System.Action<string> PreOpenLockTank;
    public event System.Action<bool, string, string> OnOpenLockTank;
    public event System.Action<string> PreSetTankDesignate;
    public event System.Action<bool, string, string> OnSetTankDesignate;
    public event System.Action<bool, Dictionary<string, object>, object[]> OnGetGun2OwnInfo;
    public event System.Action<Dictionary<string, ClientSubWeapon>> PreGetGarageGun2Number;
    public event System.Action<bool, string, Dictionary<string, ClientSubWeapon>> OnGetGarageGun2Number;
    public event System.Action<bool, string, string> OnOpenLockGun2;
    public event System.Action<bool, string[], string> OnSetGun2Designate;
    public event DelegateGetDecorationOwnInfo OnGetDecorationOwnInfo;
    public event System.Action<int, string> PreOpenLockDecoration;
    public event System.Action<bool, int, string, string> OnOpenLockDecoration;
    public event System.Action<string, int, string> PreSetDecoration;
    public event DelegateSetDecoration OnSetDecoration;
    public event System.Action<bool, int, string, string> OnCountStrengthenCashSoon;
    public event DelegateDoStrengthen OnDoStrengthen;
    public event System.Action<string, int, int> PreFinishStrengthenByCash;
    public event DelegateFinishStrengthenByCash OnFinishStrengthenByCash;
    public event System.Action<string, int, int> PreFinishStrengthen;
    public event System.Action<string, int, int> OnFinishStrengthen;
    public event System.Action OnCurrentRob;
    public event System.Action<bool, List<Ixvirex.Tank.UI.V3.InboxItem.GiftInfo>> OnInboxContentUpdate;   // C876
    public event System.Action<bool, List<Ixvirex.Tank.UI.V3.InboxItem.GiftInfo>> OnNewInboxContentUpdate;   // C876
    public event System.Action<bool, object[]> OnInboxReveiveResult;             // C876
    public event System.Action<bool, string> OnRenewRobResult;                   // C876
    public event System.Action<string, string[]> OnBroadcast;                    // C876
    public event System.Action<bool, string> OnCountRenewRobResult;              // C876
    public event System.Action<int, int> OnUpdateNameAndFlagFee;
    public event System.Action<bool, string, string, string> OnUpdateNameAndFlag;
    public event System.Action<bool, Dictionary<string, object>, string> OnRankButton; // C885
    public event System.Action<int, Dictionary<string, object>, string> OnRankHighScore; // C885
    public event System.Action<int, Dictionary<string, object>, string> OnRankGroups; // C885
    public event System.Action<int, Dictionary<string, object>, string> OnRankGlobal; // C885
    public event DelegateGetRankList OnGetRankList; // C885.5
    public event System.Action<string> OnMiniRankShow; // C885.4
    public event System.Action<bool, string> OnInputInviteCodeResult;
    public event System.Action<int, FriendRoomInfo, string> OnFriendRoomOpen;
    public event System.Action<int, string, string> OnFriendRoomJoin;
    /// <summary>Result codes of friend_room_join (OnFriendRoomJoin's first argument): 1 joined, 0 refused with a message.</summary>
    public enum OnRequestJoinFriendRoomCode { ERROR = 0, JOIN_FRIEND_ROOM_OK = 1 }
    public event System.Action<int, string> OnFriendRoomMode;
    public event System.Action<int> OnFriendRoomLeave;
    public event System.Action<int, string> OnFriendRoomSide;
    public event System.Action<FriendRoomInfo> OnFriendRoomInfo;
    public event System.Action<Dictionary<string, object>> OnFriendRoomInfoGun2; // C885.4
    public event System.Action<string> OnFriendRoomToLobby; // C885.4
    public event System.Action OnRefreshMissionStatus;
    public event System.Action OnFinishAchievement;
    public event System.Action OnRankPlayerInfo;


    /// <summary>
    ///  發放司機 (知道司機 ID )
    /// </summary>
    public event System.Action<Dictionary<string, object>> PreGetDriverAllInfo;
    public event System.Action<int, Dictionary<string, object>, string> OnGetDriverAllInfo;
    /// <summary>
    ///  領取抽獎活動
    /// </summary>
    public event System.Action<int, object[], string> OnLotteryActivityOpen;
    public event System.Action<int, DriverData[], int, string> OnDriverLottery;
    /// <summary>
    ///  設定出擊司機
    /// </summary>
    public event System.Action<string, List<string>> PreSetDriverDesignate;
    public event System.Action<int, string, List<string>, string> OnSetDriverDesignate;

    /// <summary>
    /// 賣出司機
    /// </summary>
    public event System.Action<List<string>> PreSellDriver;
    public event System.Action<bool, List<string>> OnSellDriver;
    /// <summary>
    ///  司機經驗值養成
    /// </summary>
    public event System.Action<Dictionary<string, object>> PreSetGrowLevelDriver;
    public event System.Action<int, string> OnGrowLevelDriver;
    /// <summary>
    ///  購買司機欄位
    /// </summary>
    public event System.Action<int, int, string> OnBuyDriverSpace;
    /// <summary>
    ///  開啟及鎖司機
    /// </summary>
    public event System.Action<int, string, bool> OnLockDriver;
    /// <summary>
    ///  司機 3 合 1
    /// </summary>
    public event System.Action<List<string>> PreDriverCombine;
    public event System.Action<int, List<string>, string, float> OnDriverCombine;
    public event System.Action<int, List<string>, string> OnGetOwnDriverID;

    // C893血盟資料
    public delegate void DelegateGetLegionInfo(int returnCode, string errMsg, object legionData);
    public event DelegateGetLegionInfo OnGetLegionInfo;

    public event System.Action<int, object, string> OnCreateLegion;

    public delegate void DelegateEditLegionNameAndTag(int returnCode, string name, string tag, string errMsg);
    public event DelegateEditLegionNameAndTag OnEditLegionNameAndTag;

    public delegate void DelegateEditLegionTypeAndInfo(int returnCode, int type, string info, string errMsg);
    public event DelegateEditLegionTypeAndInfo OnEditLegionTypeAndInfo;

    public delegate void DelegateApplyLegion(int returnCode, int action, string account, string errMsg);
    public event DelegateApplyLegion OnApplyLegion;

    public delegate void DelegateSearchLegion(int returnCode, string keyword, int offset, int totalCount, object[] data, string errMsg);
    public event DelegateSearchLegion OnSearchLegion;

    public event System.Action<int, int, object[], string> OnRecommendLegion;

    public event System.Action<int, object, string> OnGetLegionById;

    public event System.Action<int, string> OnCancelLegionApply;

    public delegate void DelegateLegionPersonnelChanges(int returnCode, string account, int position, string errMsg);
    public event DelegateLegionPersonnelChanges OnLegionPersonnelChanges;

    public event System.Action<object> OnLegionRankExplain;
    public event System.Action<object> OnLegionRankContent;
    public event System.Action<object> OnLegionRankShowMessage;


    public event System.Action<ChatVO> OnChannelInfo;

    public event System.Action<int, string, string> OnCheckLegionApply;

    public delegate void DelegateCreatePush(int second, string title, string msgId, string pushId, string paraId);

    // C893血盟資料 end

    public event System.Action<int, string> OnBattleInvite;
    public event System.Action<List<object>> OnLobbyBannerResult;

    public event System.Action<List<Prompt>> OnShowLobbyPrompt;
    public event System.Action<List<Prompt>> OnUpdateLobbyPrompt;

    public event UnityEngine.Events.UnityAction<RecruitData> OnUpdateRecruitData;

    public event System.Action<bool, int, string> OnCheckUsualQuestionare;
    public event System.Action<bool, string> OnUpdateUsualQuestionare;
    public event System.Action<string> OnUsualQuestionareWebsite;
    public event System.Action<int, string> OnDriverFullCheck;

    public event System.Action<Dictionary<string, object>> OnCmdLockLv;
    //驚嘆號提示
    public event System.Action<string[]> OnExclamationPrompt;

    public delegate void DelegateDoStrengthen(bool success, string tankOrSubWeaponId, int tankComponent, int moneyType, string errMsg);

    public delegate void DelegateFinishStrengthenByCash(bool success, string tankOrSubWeaponId, int tankComponent, int level, string errMsg, double cost);

    public delegate void DelegateGetDecorationOwnInfo(bool success, string errMsg, int decorationType, Dictionary<string, object> dict, object[] discounts);

    public delegate void DelegateGetRankList(bool success, string eventId, int offset, object[] data, string errMsg);

    public delegate void DelegateSetDecoration(bool success, string tankId, int decorationType, string itemId, string errorMsg);

    /// <summary>
    /// The older reply shape: an integer result plus message strings. Handlers here pass an
    /// explicit array whose slots may be null, except Socket_PlayerReady and Socket_RoomPlayerNum,
    /// which pass null for the whole array.
    /// </summary>
    public delegate void EventNotify(int result, params string[] messages);

    /// <summary>
    /// The handler shape stored in mSocketDispatcher. It receives the payload text exactly as it
    /// arrived, and each handler parses it on its own.
    /// </summary>
    private delegate void SocketDelegate(string value);

    //新手大禮包
    public event System.Action<bool, bool> OnNewbieGiftpack;
    public event System.Action<bool> OnNewbiePettyGiftpack;
    public event System.Action<int, string> OnCoinGiftpack;

    public event System.Action<List<object>> OnStoreHouseInfo;

    public event System.Action<string, int, string> PreUpdateOnSellItem;
    public event System.Action<int, string, int, string> OnStoreHouseSellItem;
    public event System.Action<List<object>> OnStoreHouseGetItem;
    public event System.Action<List<object>> OnStoreHouseCheckExpire;
    public event System.Action<bool, string> OnItemCheckExpire;

    public event System.Action<int> OnTeachStep;

    public event System.Action<Dictionary<string, object>[]> OnNewRoleLvGiftInfo;
    public event System.Action<bool, string> OnNewRoleLvGiftGet;

    public event System.Action<Dictionary<string, object>> OnNewRoleLoginRewardInfo;
    public event System.Action<bool, string> OnNewRoleLoginRewardGet;
    public event System.Action<int> OnCurrentVipExpire;

    public event System.Action OnNextStrengthenPrompt;

    public event System.Action<bool, Dictionary<string, object>> OnExpBattleInfo;
    public event System.Action<string[]> OnLobbyBattleOpen;

    // Community replies. The Pre* events update CommunityData before the pages hear the On* ones.
    public event System.Action<List<object>> PreFriendList;
    public event System.Action<List<object>> OnFriendList;
    public event System.Action<List<object>> PreInviteFriendList;
    public event System.Action<List<object>> OnInviteFriendList;
    public event System.Action<List<object>> PreIgnoreList;
    public event System.Action<List<object>> OnIgnoreList;
    public event System.Action<List<object>> PreMailList;
    public event System.Action<List<object>> OnMailList;
    public event System.Action<string> PreAcceptInviteFriend;
    public event System.Action<int, string, string> OnAcceptInviteFriend;
    public event System.Action<string> PreRejectInviteFriend;
    public event System.Action<int, string, string> OnRejectInviteFriend;
    public event System.Action<string> PreDeleteFriend;
    public event System.Action<int, string, string> OnDeleteFriend;
    public event System.Action<string> PreDeleteIgnore;
    public event System.Action<int, string, string> OnDeleteIgnore;
    public event System.Action<string> PreDeleteMail;
    public event System.Action<int, string, string> OnDeleteMail;
    public event System.Action<Dictionary<string, object>> OnSearchPlayer;
    public event System.Action<int, string> OnInviteFriend;
    public event System.Action<int, string> OnAddIgnore;
    public event System.Action<int, string> OnInviteFriendByName;
    public event System.Action<int, string> OnAddIgnoreByName;
    public event System.Action<int, string> OnNewMail;
    public event System.Action<int, string> OnLegionNewMail;
    public event System.Action<int, string> OnSetMsg;
    public event System.Action<int, Dictionary<string, object>, string> OnMailContent;

    // Guest account binding: (result, google, facebook, vk, message) and (result, type, user id, message).
    public event System.Action<int, string, string, string, string> OnDoGuestIdInfo;
    public event System.Action<int, string, string, string> OnDoGuestIdBind;
    public event System.Action<int, string, string, string> OnDoGuestIdSwitch;
    public event System.Action<int, string, string> OnDoGuestIdUnbind;

    // Loot game replies; the last string is the server's message on failure.
    public event System.Action<int, Dictionary<string, object>, string> OnLootGameStatus;
    public event System.Action<int, string> OnLootDriver;
    public event System.Action<int, Dictionary<string, object>, string> OnLootPlayerDetail;
    public event System.Action<int, int, List<object>, string> OnLootEnemyList;
    public event System.Action<int, int, List<object>, string> OnLootFriendList;
    public event System.Action<int, string, int, string> OnLootDefFriend;
    public event System.Action<int, int, string> OnLootBuyAP;
    public event System.Action<int, string, string> OnLootBuyFriendCD;
    public event System.Action<int, int, List<object>, string> OnLootLog;
    public event System.Action<int, string, string> OnLootLogDel;
    public event System.Action<int, int, string> OnLootLogClear;
    public event System.Action<int, List<object>, int, string> OnGetLootGameRank;
    public event System.Action<Dictionary<string, object>, int, int> OnGetLootGameGift;
    public event System.Action<bool, int, int, int, int, string, int, string> OnLootGameLastScore;
    public event System.Action<int, int, List<object>, string> OnLootStoreInfo;
    public event System.Action<int, string, int, string> OnLootExchangeItem;

    // The recruit preview's driver list, pushed by the server.
    public event System.Action<List<string>> OnLotteryContent;
    // input_invite_code's reply, for the screens that read it as a result and message.
    public event EventNotify OnInviteReceive;

    //------------------------------------------------
    //是否顯示我的遊戲戰績
    public bool ShowMyGameStat { get; set; }
    //judge server address
    public string JudgeAddress { get { return mJudgeAddress; } }
    //judge server port
    public int JudgePort { get { return mJudgePort; } }
    /// <summary>
    /// Set by judge_ready from its third element, or forced to Destroy by SetSoloBattleMode.
    /// </summary>
    public GameMode InGameMode { get { return mGameMode; } }
    //遊戲類型
    public GameType InGameType { get { return mGameType; } }
    //指定遊戲是否是經驗模式
    public bool IsExpMode
    {
        get
        {
            // True only for the three Level_ game types, which judge_ready sets from its sixth
            // element. Every other type, the Normal default included, gives false.
            return mGameType == GameType.Level_1 || mGameType == GameType.Level_2 || mGameType == GameType.Level_3;
        }
    }

    //遊戲內配置文件的名字
    public string SceneName { get { return mSceneName; } }
    //遊戲內配置文件的Gid
    public string SceneGid { get { return mSceneGid; } }
    /// <summary>
    /// The last auto_join result code. A successful leave_room resets it to 0, and LeaveGame picks
    /// its command from it.
    /// </summary>
    public int JoinState { get { return mJoinState; } }
    //Room玩家人數
    public int RoomPlayerCount { get { return mRoomPlayerCount; } }

    /// <summary>
    /// The connect_info review value, read-only for callers.
    /// </summary>
    public int ReviewState { get { return mReviewState; } }
    //是否是試玩登入遊戲
    public bool IsTrialLogin { get { return mIsTrialLogin; } set { mIsTrialLogin = value; } }
    //session連線的有效狀態，1好，0是拒絕
    public int SessionStatusCode { get; private set; }
    /// <summary>Codes of SessionStatusCode that callers name.</summary>
    public static class EnterStatus
    {
        /// <summary>The player has just registered (the new-player case of LogGameEndFunnel and Socket_GameStat).</summary>
        public const int ResisterComplete = 2;
    }

    //個人資訊
    public SessionInfo SessionInfo { get { return mSessionInfo; } }
    /// <summary>
    /// Another player's profile from rank_player_info. Each reply replaces the object rather than
    /// refreshing it, so a caller holding an older one keeps the older data.
    /// </summary>
    public SessionInfoUI SessionInfoUI { get { return mSessionInfoUI; } }
    /// <summary>
    /// -99 stands for "no mode given": the stored GAME_MODE, or 0 when it was never saved, is used
    /// instead. Either way the mode is written back before BattleMatchUI downloads assets and
    /// carries on the join. AutoJoinGame2 later reads the mode from the same GAME_MODE preference.
    /// </summary>
    public void AutoJoinGame(int gameMode = -99)
    {
        if (gameMode == -99)
        {
            gameMode = AccountPrefs.GetInt("GAME_MODE", 0);
        }
        AccountPrefs.SetInt("GAME_MODE", gameMode);
        BattleMatchUI.DownloadGameAssetsAndAutoJoin();
    }
    /// <summary>
    /// The loot game's join (LootGameChooseFriend): lootType is 1 for an attack, the list type
    /// loot_friend_list uses for attack helpers. AutoJoinGame2 sends it with the enemy and the
    /// friend chosen through SetLootGameEnemy and SetLootGameFriend.
    /// </summary>
    public void AutoJoinGame(int gameMode, int lootType)
    {
        // Only this overload sets mLootType. A join through the single-argument overload keeps
        // whatever type the last loot join stored.
        mLootType = lootType;
        AutoJoinGame(gameMode);
    }
    /// <summary>
    /// Starts at 0 and is sent as the second auto_join value only for loot-game joins.
    /// </summary>
    private int mLootType;
    /// <summary>
    /// These are static, so the chosen enemy and friend outlive any one join. Each loot-game
    /// AutoJoinGame2 sends them as they stand, empty strings included, until SetLootGameEnemy or
    /// SetLootGameFriend replaces them.
    /// </summary>
    private static string mLootGameEnemy = string.Empty;
    private static string mLootGameFriend = string.Empty;
    /// <summary>The enemy the loot game attacks (LootGameEnemyItem's confirm).</summary>
    public static void SetLootGameEnemy(string muid)
    {
        mLootGameEnemy = muid;
    }
    /// <summary>The friend helping the loot game's attack; empty for none.</summary>
    public static void SetLootGameFriend(string muid)
    {
        mLootGameFriend = muid;
    }
    public void AutoJoinGame2()
    {
        // The game_enter platform event fires once per device. The flag stays 1 in PlayerPrefs
        // afterwards, so later joins skip it.
        if (PlayerPrefs.GetInt("event_first_battle_now", 0) == 0)
        {
            PlayerPrefs.SetInt("event_first_battle_now", 1);
            Platform.logEvent("game_enter", false);
        }
        // The owned map list is written as have_map before auto_join is written. Both go through
        // the same NetworkManager socket.
        string m = string.Format("have_map {0}", JsonFx.Json.JsonWriter.Serialize(AssetLoader.GetOwnMaps()));
        Ixvirex.Networking.NetworkManager.Instance.WriteSocket(m);

        int gameMode = AccountPrefs.GetInt("GAME_MODE", 0);
        int expLevelInt = 0;
        // The experience level is read only when the experience-mode screen exists and its check
        // flag is on. Otherwise it stays 0, and mode 1 falls through to the plain one-element
        // form.
        if (ExperienceModeUI.Instance != null && ExperienceModeUI.EXPERIENCE_MODE_CHECK)
        {
            expLevelInt = ExperienceModeUI.Instance.ChoseExpLevel;
        }
        // Mode 1 with level 2 sends auto_join ["1","2"]. The loot game sends its type, enemy and
        // friend: auto_join ["5","1","<enemy muid>","<friend muid or empty>"]. Any other case
        // sends auto_join ["<mode>"]. Values go out as JSON strings.
        if (gameMode == (int)GameMode.Loot_Game)
        {
            // JsonWriter.Serialize quotes and escapes each value, so an empty enemy or friend goes
            // out as an empty JSON string rather than being left out.
            NetworkManager.Instance.WriteSocket("auto_join " + JsonFx.Json.JsonWriter.Serialize(new string[] { gameMode.ToString(), mLootType.ToString(), mLootGameEnemy, mLootGameFriend }));
        }
        else if (expLevelInt != 0 && gameMode == 1)
        {
            NetworkManager.Instance.WriteSocket(string.Format("auto_join [\"{0}\",\"{1}\"]", gameMode, expLevelInt));
        }
        else
        {
            NetworkManager.Instance.WriteSocket("auto_join [\"" + gameMode + "\"]");
        }
    }
    public void SetSoloBattleMode()
    {
        // Only the mode changes. Judge address, scene and game type keep whatever the last
        // judge_ready stored.
        mGameMode = GameMode.Destroy;
    }
    public void SetMapInfo(string mapName)
    {
        mSceneName = mapName;
    }

    //重新整理戰車配置文件
    public void RefreshTankInfo(string info)
    {
        // The info text must be a JSON object. Anything else becomes null through the as-cast, and
        // that null is what PlayerInfo2 receives. The new Rob value is then pushed to the tank
        // input's magnet counter when a U_TankInput instance exists.
        var reader = new JsonReader(info);
        mPlayerInfo = new PlayerInfo2(reader.Deserialize() as Dictionary<string, object>, false);
        if (U_TankInput.Instance != null)
        {
            U_TankInput.Instance.SetMagnetNum(mPlayerInfo.Rob);
        }
    }
    //離開房間
    public void LeaveGame()
    {
        // Join state 2 is the auto_join code that the analytics branch treats as a successful
        // join. With it the client sends to_lobby, and with any other state it sends leave_room,
        // whose successful reply resets the state to 0.
        if (mJoinState == 2)
        {
            Ixvirex.Networking.NetworkManager.Instance.WriteSocket("to_lobby");
        }
        else
        {
            Ixvirex.Networking.NetworkManager.Instance.WriteSocket("leave_room");
        }
    }
    public void ToLobby()
    {
        Ixvirex.Networking.NetworkManager.Instance.WriteSocket("to_lobby");
    }

    //登入獎勵
    public void ClearLoginReward()
    {
        // LoginReward returns null after this until a login_reward or login_reward_info success
        // builds a new one.
        mLoginReward = null;
    }
    //菜鳥獎勵
    public void ClearRookieMission()
    {
        // RookieReward stays null until a rookie_mission reply with result 1 sets it again.
        mRookieReward = null;
    }
    //升級獎勵
    public void ClearLevelUpReward()
    {
        // A levelup_accept_reward reply with result 2 also clears this reward.
        mLevelReward = null;
    }
    //邀請獎勵
    public void ClearInviteReward()
    {
        mInviteReward = null;
    }
    //清除廣告獎勵
    public void ClearAD_Reward()
    {
        mAD_Reward = null;
    }

    /// <summary>
    /// 統一指令發送系統
    /// </summary>
    /// <param name="command"></param>
    public void ClientSocket(SocketCommand command)
    {
        SocketDelegate osd = null;
        // A key with no registered handler is dropped silently; nothing is logged or thrown.
        if (mSocketDispatcher.TryGetValue(command.Key, out osd))
        {
            osd(command.Value);
        }
    }

    /// <summary>
    /// 清除遊戲戰績
    /// </summary>
    public void ClearGameStat()
    {
        // Also turns ShowMyGameStat off, so a screen reading the flag and the stats sees them
        // cleared together.
        ShowMyGameStat = false;
        mMyGameStat = null;
        mTeamGameStat = null;
    }

    //---
    //戰領地配置,無效果
    public Dictionary<int, TankInfo> DesignateTanks
    {
        get
        {
            return null;
        }
    }

    //玩家個人數據
    public PlayerInfo2 PlayerInfo { get { return mPlayerInfo; } }

    //登入獎勵
    public LoginRewardVO LoginReward { get { return mLoginReward; } }

    //菜鳥獎勵
    public RookieVO RookieReward { get { return mRookieReward; } }
    //升級獎勵
    public LevelUpRewardVO LevelUpReward { get { return mLevelReward; } }
    //廣告獎勵
    public AD_RewardVO AD_Reward { get { return mAD_Reward; } }

    //取得任務獎勵
    public MissionReward MissionReward { get; set; }
    //大廳廣告
    public AnnounceVO LobbyAnnounce { get { return mLobbyAnnounce; } }

    //其他玩家的聊天內容
    public List<ChatVO> ChatList { get { return mChatlist; } }

    //邀請獎勵
    public InviteReward InviteReward { get { return mInviteReward; } }

    // 後端session key
    public string SessionKey { get { return mSessionKey; } }
    //前端使用的session_key
    public string OldSessionKey { get { return mOldSessionKey; } }
    //組隊戰績
    public TeamGameStat TeamGameStat { get { return mTeamGameStat; } }
    //個人戰績
    public UserGameStat MyGameStat { get { return mMyGameStat; } }
    public int OldExp { get { return mOldExp; } }

    //------------------------------------------------
    private bool AccountIsMe(PlayerReport report)
    {
        return report.Account == mSessionInfo.Account;
    }

    /// <summary>
    /// Session status 2 (EnterStatus.ResisterComplete) logs only the new-player battle-end node and
    /// stops there. Otherwise the per-account battle count picks the node, read with a default of 1
    /// when never saved. Counts 1, 2 and 3 map to the first, second and third battle-end nodes, and
    /// any other count logs nothing.
    /// </summary>
    private void LogGameEndFunnel()
    {
        if (Instance.SessionStatusCode == 2)
        {
            Funnel.Log(Funnel.Node.new_player_first_battle_end, false);
            return;
        }

        int battleCount = PlayerPrefs.GetInt(string.Format("player_battle_count_{0}", mSessionInfo.Account), 1);
        switch (battleCount)
        {
            case 1:
                Funnel.Log(Funnel.Node.player_battle_end, false);
                break;
            case 2:
                Funnel.Log(Funnel.Node.player_battle_end_2, false);
                break;
            case 3:
                Funnel.Log(Funnel.Node.player_battle_end_3, false);
                break;
        }
    }

    /// <summary>
    /// The parse step of almost every handler. The payload must be a JSON array; an object or a
    /// bare value comes back as null through the as-cast, which is why most handlers check for null
    /// first.
    /// </summary>
    private static object[] ReadArray(string value)
    {
        return new JsonReader(value).Deserialize(typeof(object[])) as object[];
    }

    private void Socket_Lobby501Connected(string value)
    {
        // The ping-pong is started before any listener runs, so it begins even when nobody
        // subscribes to OnLobby501Connected.
        Ixvirex.Networking.NetworkManager.Instance.StartPingPong();
        if (OnLobby501Connected != null)
        {
            OnLobby501Connected();
        }
    }

    private void Socket_ConnectInfo(string value)
    {
        // Needs at least two entries. [0] is the result passed to listeners, [1] becomes
        // mReviewState and the first message, and [3], when present, becomes the second message.
        // Example: [1, 2, x, "t"] sets ReviewState to 2 and raises (1, ["2", "t"]).
        object[] objs = ReadArray(value);
        if (objs != null && objs.Length > 1)
        {
            mReviewState = Utility.ConvertToInt32(objs[1], 0);
            if (OnConnectInfo != null)
            {
                string extra = objs.Length > 3 ? Utility.ConvertToString(objs[3], null) : null;
                OnConnectInfo(Utility.ConvertToInt32(objs[0], 0), new string[] { Utility.ConvertToString(objs[1], null), extra });
            }
        }
        // Reset even when the payload is null or too short, so every connect_info reply ends the
        // trial-login state.
        mIsTrialLogin = false;
    }

    /// <summary>
    /// The payload is [result] or [result, {data}]. data is null when the second element is missing
    /// or is not an object, and listeners still get the result.
    /// </summary>
    private void Socket_ShowLobbyBanner(string value)
    {
        object[] objs = ReadArray(value);
        if (objs == null)
        {
            return;
        }
        int result = Utility.ConvertToInt32(objs[0], 0);
        Dictionary<string, object> data = objs.Length > 1 ? objs[1] as Dictionary<string, object> : null;
        if (OnShowLobbyBanner != null)
        {
            OnShowLobbyBanner(result, data);
        }
    }

    /// <summary>
    /// With result 1, [1] becomes the session key and the message is blanked so listeners never see
    /// the key. With result 0, up to three strings are passed: [1], [2] and [3]. Example: [1, "k"]
    /// stores k and raises (1, [null, null, null]), while [0, "bad", "a"] raises (0, ["bad", "a",
    /// null]). Other results pass only [1].
    /// </summary>
    private void Socket_Login(string value)
    {
        object[] objs = ReadArray(value);
        if (objs == null || objs.Length == 0)
        {
            return;
        }

        string message = null;
        string extra1 = null;
        string extra2 = null;
        int result = Utility.ConvertToInt32(objs[0], 0);
        if (objs.Length > 1)
        {
            message = Utility.ConvertToString(objs[1], null);
            if (result == 1)
            {
                mSessionKey = message;
                message = null;
            }
        }
        if (result == 0)
        {
            if (objs.Length > 2)
            {
                extra1 = Utility.ConvertToString(objs[2], null);
            }
            if (objs.Length > 3)
            {
                extra2 = Utility.ConvertToString(objs[3], null);
            }
        }
        if (OnLogin != null)
        {
            OnLogin(result, new string[] { message, extra1, extra2 });
        }
    }

    /// <summary>
    /// Results -1 and 0 pass [1], and [2] when present, as messages. Result 1 stores [1] as the
    /// session key and marks a trial login. Other codes reach listeners with both strings null, and
    /// a reply shorter than two entries raises nothing.
    /// </summary>
    private void Socket_TrialLogin(string value)
    {
        object[] objs = ReadArray(value);
        if (objs == null || objs.Length <= 1)
        {
            return;
        }

        string message = null;
        string extra = null;
        int result = Utility.ConvertToInt32(objs[0], 0);
        switch (result)
        {
            case -1:
            case 0:
                message = Utility.ConvertToString(objs[1], null);
                if (objs.Length > 2)
                {
                    extra = Utility.ConvertToString(objs[2], null);
                }
                break;
            case 1:
                mSessionKey = Utility.ConvertToString(objs[1], string.Empty);
                mIsTrialLogin = true;
                break;
        }
        if (OnTrialLogin != null)
        {
            OnTrialLogin(result, new string[] { message, extra });
        }
    }

    /// <summary>
    /// Success also replaces mOldSessionKey with [2], or an empty string when it is absent. The
    /// value is saved under OldSession so the constructor reads it back on the next start.
    /// </summary>
    private void Socket_FBConnect(string value)
    {
        object[] objs = ReadArray(value);
        if (objs == null || objs.Length <= 1)
        {
            return;
        }

        string message = null;
        int result = Utility.ConvertToInt32(objs[0], 0);
        switch (result)
        {
            case 0:
                message = Utility.ConvertToString(objs[1], null);
                break;
            case 1:
                mSessionKey = Utility.ConvertToString(objs[1], string.Empty);
                mOldSessionKey = objs.Length > 2 ? Utility.ConvertToString(objs[2], string.Empty) : string.Empty;
                PlayerPrefs.SetString("OldSession", mOldSessionKey);
                break;
        }
        if (OnFacebookConnect != null)
        {
            OnFacebookConnect(result, new string[] { message });
        }
    }

    /// <summary>
    /// Same shape as fb_connect, except that success stores only the session key and leaves the old
    /// session key alone.
    /// </summary>
    private void Socket_TwitterConnect(string value)
    {
        object[] objs = ReadArray(value);
        if (objs == null || objs.Length <= 1)
        {
            return;
        }

        string message = null;
        int result = Utility.ConvertToInt32(objs[0], 0);
        switch (result)
        {
            case 0:
                message = Utility.ConvertToString(objs[1], null);
                break;
            case 1:
                mSessionKey = Utility.ConvertToString(objs[1], string.Empty);
                break;
        }
        if (OnTwitterConnect != null)
        {
            OnTwitterConnect(result, new string[] { message });
        }
    }

    private void Socket_SessionStatus(string value)
    {
        object[] objs = ReadArray(value);
        if (objs == null)
        {
            return;
        }

        // The code is stored before any branch runs, so SessionStatusCode changes even when no
        // listener exists. LogGameEndFunnel and the game-stat handlers read it later.
        SessionStatusCode = Utility.ConvertToInt32(objs[0], 0);
        switch (SessionStatusCode)
        {
            // For code 0, [1] is read as the error only when someone listens. Codes 1, 2 and 3
            // refresh SessionInfo from [1], and only code 1 also raises OnUpdateMoney. Any other
            // code just passes itself on with an empty message.
            case 0:
                if (OnSessionStatus != null)
                {
                    string errMsg = Utility.ConvertToString(objs[1], null);
                    OnSessionStatus(SessionStatusCode, new string[] { errMsg });
                }
                break;
            case 1:
                mSessionInfo.Refresh(objs[1] as Dictionary<string, object>);
                if (OnSessionStatus != null)
                {
                    OnSessionStatus(SessionStatusCode, new string[] { string.Empty });
                }
                if (OnUpdateMoney != null)
                {
                    OnUpdateMoney();
                }
                break;
            case 2:
            case 3:
                mSessionInfo.Refresh(objs[1] as Dictionary<string, object>);
                if (OnSessionStatus != null)
                {
                    OnSessionStatus(SessionStatusCode, new string[] { string.Empty });
                }
                break;
            default:
                if (OnSessionStatus != null)
                {
                    OnSessionStatus(SessionStatusCode, new string[] { string.Empty });
                }
                break;
        }
    }

    /// <summary>
    /// Only result 1 counts as success. A null payload is logged as an error and raises nothing.
    /// </summary>
    private void Socket_Reconnect(string value)
    {
        object[] objs = ReadArray(value);
        if (objs == null)
        {
            Debug.LogError("Socket_Reconnect objs == null");
            return;
        }
        int result = Utility.ConvertToInt32(objs[0], 0);
        if (OnReconnect != null)
        {
            OnReconnect(result == 1);
        }
    }

    /// <summary>
    /// A fresh SessionInfoUI is built from [1] on each reply, and [0] is not read.
    /// </summary>
    private void Socket_RandPlayerInfo(string value)
    {
        object[] objs = ReadArray(value);
        if (objs == null)
        {
            return;
        }
        mSessionInfoUI = new SessionInfoUI();
        mSessionInfoUI.Refresh(objs[1] as Dictionary<string, object>);
        if (OnRankPlayerInfo != null)
        {
            OnRankPlayerInfo();
        }
    }

    /// <summary>
    /// The result becomes mJoinState before listeners run. Code 0 may carry an error at [1]. Code 2
    /// logs a per-mode analytics event from the stored GAME_MODE; in multi-room mode it logs the
    /// team event and returns without raising OnAutoJoin. Mode 1 chooses between two events by the
    /// experience-mode check, and modes other than 0, 1 and 3 log nothing.
    /// </summary>
    private void Socket_AutoJoin(string value)
    {
        object[] objs = ReadArray(value);
        if (objs == null || objs.Length == 0)
        {
            return;
        }

        string errMsg = null;
        mJoinState = Utility.ConvertToInt32(objs[0], 0);
        switch (mJoinState)
        {
            case 0:
                if (objs.Length > 1)
                {
                    errMsg = Utility.ConvertToString(objs[1], null);
                }
                break;
            case 2:
                if (MultiRoomUI.MULTI_MODE_CHECK)
                {
                    GoogleTracker.PlayModeEvent("成功入桌，進入組隊模式", string.Empty);
                    return;
                }
                switch (AccountPrefs.GetInt("GAME_MODE", 0))
                {
                    case 0:
                        GoogleTracker.PlayModeEvent("成功入桌，進入殲滅模式", string.Empty);
                        break;
                    case 1:
                        if (ExperienceModeUI.EXPERIENCE_MODE_CHECK)
                        {
                            GoogleTracker.PlayModeEvent("成功入桌，進入升級模式", string.Empty);
                        }
                        else
                        {
                            GoogleTracker.PlayModeEvent("成功入桌，進入亂鬥模式", string.Empty);
                        }
                        break;
                    case 3:
                        GoogleTracker.PlayModeEvent("成功入桌，進入血戰模式", string.Empty);
                        break;
                }
                break;
        }
        if (OnAutoJoin != null)
        {
            OnAutoJoin(mJoinState, new string[] { errMsg });
        }
    }

    private void Socket_LeaveRoom(string value)
    {
        object[] objs = ReadArray(value);
        if (objs == null || objs.Length == 0)
        {
            return;
        }

        string errMsg = null;
        int result = Utility.ConvertToInt32(objs[0], 0);
        // Only result 1 resets the join state, so a failed leave keeps LeaveGame on its previous
        // command.
        if (result == 0)
        {
            if (objs.Length > 1)
            {
                errMsg = Utility.ConvertToString(objs[1], null);
            }
        }
        else if (result == 1)
        {
            mJoinState = 0;
        }
        if (OnLeaveRoom != null)
        {
            OnLeaveRoom(result, new string[] { errMsg });
        }
    }

    /// <summary>
    /// The result is passed on with no message array at all.
    /// </summary>
    private void Socket_PlayerReady(string value)
    {
        object[] objs = ReadArray(value);
        if (objs == null || objs.Length == 0)
        {
            return;
        }
        int result = Utility.ConvertToInt32(objs[0], 0);
        if (OnPlayerReady != null)
        {
            OnPlayerReady(result, null);
        }
    }

    /// <summary>
    /// Stores where and how the match runs: [0] judge address, [1] port, [2] GameMode, [3] scene
    /// name, [4] scene gid, and optional [5] GameType, which is cast from 0 when absent.
    /// OnJudgeReady listeners read these through the matching properties, so all of them are set
    /// before the event fires.
    /// </summary>
    private void Socket_JudgeReady(string value)
    {
        object[] objs = ReadArray(value);
        if (objs == null || objs.Length <= 1)
        {
            return;
        }
        mJudgeAddress = Utility.ConvertToString(objs[0], string.Empty);
        mJudgePort = Utility.ConvertToInt32(objs[1], 0);
        mGameMode = (GameMode)Utility.ConvertToInt32(objs[2], 0);
        mSceneName = Utility.ConvertToString(objs[3], string.Empty);
        mSceneGid = Utility.ConvertToString(objs[4], string.Empty);
        mGameType = (GameType)(objs.Length > 5 ? Utility.ConvertToInt32(objs[5], 0) : 0);
        if (OnJudgeReady != null)
        {
            OnJudgeReady();
        }
    }

    private void Socket_JoinGameInfoError(string value)
    {
        if (OnJoinGameInfoError != null)
        {
            OnJoinGameInfoError();
        }
    }

    /// <summary>
    /// The count goes out in the result slot, with no message array.
    /// </summary>
    private void Socket_RoomPlayerNum(string value)
    {
        object[] objs = ReadArray(value);
        if (objs == null || objs.Length == 0)
        {
            return;
        }
        mRoomPlayerCount = Utility.ConvertToInt32(objs[0], 0);
        if (OnRoomPlayerNum != null)
        {
            OnRoomPlayerNum(mRoomPlayerCount, null);
        }
    }

    /// <summary>
    /// Needs at least two entries: the result at [0] and a message at [1].
    /// </summary>
    private void Socket_ToLobby(string value)
    {
        object[] objs = ReadArray(value);
        if (objs == null || objs.Length <= 1)
        {
            return;
        }
        int result = Utility.ConvertToInt32(objs[0], 0);
        if (OnToLobby != null)
        {
            OnToLobby(result, new string[] { Utility.ConvertToString(objs[1], null) });
        }
    }

    /// <summary>
    /// The payload is ignored. The reply reuses OnLogin's failure shape, result 0 with a fixed
    /// message, so login screens handle it like a failed login.
    /// </summary>
    private void Socket_MultipleLogin(string value)
    {
        if (OnLogin != null)
        {
            OnLogin(0, new string[] { "多重登入" });
        }
    }

    /// <summary>
    /// Returns before parsing when nobody listens, so the session's name and country change only
    /// while OnNewRole has a subscriber. Success reads the name from [1] and the country from [2];
    /// failure reads the error from [1].
    /// </summary>
    private void Socket_NewRole(string value)
    {
        if (OnNewRole == null)
        {
            return;
        }
        object[] objs = ReadArray(value);
        if (objs == null || objs.Length <= 1)
        {
            return;
        }

        bool success = Utility.ConvertToInt32(objs[0], 0) == 1;
        if (success)
        {
            string name = Utility.ConvertToString(objs[1], string.Empty);
            string country = Utility.ConvertToString(objs[2], string.Empty);
            mSessionInfo.UpdateNameAndCountry(name, country);
            OnNewRole(true, name, country, null);
        }
        else
        {
            string errMsg = Utility.ConvertToString(objs[1], string.Empty);
            OnNewRole(false, null, null, errMsg);
        }
    }

    /// <summary>
    /// Listeners get [0] as the timer value. Separately, the per-account battle count is read with
    /// a default of 1, lowered by one and saved at once; it is the same key LogGameEndFunnel reads.
    /// </summary>
    private void Socket_WaitInGameTimer(string value)
    {
        if (OnWaitInGameTimer != null)
        {
            object[] objs = ReadArray(value);
            if (objs.Length > 0)
            {
                OnWaitInGameTimer(Utility.ConvertToInt32(objs[0], 0));
            }
        }
        string countKey = string.Format("player_battle_count_{0}", mSessionInfo.Account);
        int battleCount = PlayerPrefs.GetInt(countKey, 1) - 1;
        PlayerPrefs.SetInt(countKey, battleCount);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// The payload must be a JSON array of strings. An empty list or one that does not parse raises
    /// nothing.
    /// </summary>
    private void Socket_RandomName(string value)
    {
        if (OnRandomName == null)
        {
            return;
        }
        string[] names = new JsonReader(value).Deserialize(typeof(string[])) as string[];
        if (names != null && names.Length > 0)
        {
            OnRandomName(names);
        }
    }

    private void Socket_GetGarageInfo(string value)
    {
    }

    private void Socket_ReplaceDecoration(string value)
    {
        object[] objs = ReadArray(value);
        if (objs == null || objs.Length == 0)
        {
            return;
        }
        string errMsg = string.Empty;
        int result = Utility.ConvertToInt32(objs[0], 0);
        if (result == 0 && objs.Length > 1)
        {
            errMsg = Utility.ConvertToString(objs[1], string.Empty);
        }
        if (OnReplaceDecoration != null)
        {
            OnReplaceDecoration(result, new string[] { errMsg });
        }
    }

    private void Socket_GetStoreInfo(string value)
    {
    }

    /// <summary>
    /// The claimed-today flag is set true first. Only result 1 with a reward payload turns it false
    /// and stores a fresh LoginRewardVO. Result 2 keeps it true and still raises OnLoginReward. Any
    /// other result, or result 1 without a payload, raises nothing and leaves the flag true.
    /// </summary>
    private void Socket_LoginReward(string value)
    {
        object[] objs = ReadArray(value);
        if (objs == null || objs.Length == 0)
        {
            return;
        }
        DailyBonusUI.isTodayGetReward = true;
        switch (Utility.ConvertToInt32(objs[0], 0))
        {
            case 1:
                if (objs.Length > 1)
                {
                    DailyBonusUI.isTodayGetReward = false;
                    mLoginReward = new LoginRewardVO();
                    mLoginReward.Refresh(objs[1]);
                    if (OnLoginReward != null)
                    {
                        OnLoginReward();
                    }
                }
                break;
            case 2:
                DailyBonusUI.isTodayGetReward = true;
                if (OnLoginReward != null)
                {
                    OnLoginReward();
                }
                break;
        }
    }

    /// <summary>
    /// Unlike login_reward, this reply leaves the claimed flag true even when it stores a new
    /// reward, and it raises its event only on result 1 with a payload.
    /// </summary>
    private void Socket_LoginRewardInfo(string value)
    {
        object[] objs = ReadArray(value);
        if (objs == null || objs.Length == 0)
        {
            return;
        }
        DailyBonusUI.isTodayGetReward = true;
        if (Utility.ConvertToInt32(objs[0], 0) == 1 && objs.Length > 1)
        {
            mLoginReward = new LoginRewardVO();
            mLoginReward.Refresh(objs[1]);
            if (OnLoginRewardInfo != null)
            {
                OnLoginRewardInfo();
            }
        }
    }

    /// <summary>
    /// Codes 0 and 2 raise the failure event. Code 1 passes [1] to OnLoginAcceptReward, or null
    /// when [1] is absent. Other codes raise nothing.
    /// </summary>
    private void Socket_LoginAsseptReward(string value)
    {
        object[] objs = ReadArray(value);
        if (objs == null || objs.Length == 0)
        {
            return;
        }
        switch (Utility.ConvertToInt32(objs[0], 0))
        {
            case 0:
            case 2:
                if (OnLoginFialReward != null)
                {
                    OnLoginFialReward();
                }
                break;
            case 1:
                if (OnLoginAcceptReward != null && objs.Length > 1)
                {
                    OnLoginAcceptReward(objs[1]);
                }
                else if (OnLoginAcceptReward != null)
                {
                    OnLoginAcceptReward(null);
                }
                break;
        }
    }

    /// <summary>
    /// The payload is read as any JSON value and wrapped in UserGameStat together with the current
    /// mode. The first-battle-result node is logged whenever the session status is not 1.
    /// LogGameEndFunnel runs whether or not the stat parsed, and the event fires last.
    /// </summary>
    private void Socket_UserGameStat(string value)
    {
        object stat = new JsonReader(value).Deserialize(typeof(object));
        if (mSessionInfo != null)
        {
            // OldExp is taken before the new result is stored, so it holds the experience from
            // before this battle's result arrives.
            mOldExp = mSessionInfo.CurrentExp;
        }
        if (stat != null)
        {
            mMyGameStat = new UserGameStat(stat, mGameMode);
            if (Instance.SessionStatusCode != 1)
            {
                Funnel.Log(Funnel.Node.new_player_first_battle_result, false);
            }
        }
        LogGameEndFunnel();
        if (OnUserGameStat != null)
        {
            OnUserGameStat();
        }
    }

    /// <summary>
    /// Team results are keyed by account, and the player's own entry becomes MyGameStat, or null
    /// when it is absent. Being present logs gamesuccess, plus AIgamesuccess for session status 2.
    /// A non-object payload returns right after OldExp is updated, with no funnel log and no event.
    /// </summary>
    private void Socket_GameStat(string value)
    {
        Dictionary<string, object> stat = new JsonReader(value).Deserialize(typeof(Dictionary<string, object>)) as Dictionary<string, object>;
        if (mSessionInfo != null)
        {
            mOldExp = mSessionInfo.CurrentExp;
        }
        if (stat == null)
        {
            return;
        }

        mTeamGameStat = new TeamGameStat(stat, mGameMode);
        if (mTeamGameStat.Details.ContainsKey(mSessionInfo.Account))
        {
            mMyGameStat = mTeamGameStat.Details[mSessionInfo.Account];
            if (SessionStatusCode == 2)
            {
                Platform.logEvent("AIgamesuccess", false);
            }
            Platform.logEvent("gamesuccess", false);
        }
        else
        {
            mMyGameStat = null;
        }
        LogGameEndFunnel();
        if (OnGameStat != null)
        {
            OnGameStat();
        }
    }

    /// <summary>
    /// Any result other than 1 reads the error from [1]. A success passes an empty message.
    /// </summary>
    private void Socket_BuyMessage(string value)
    {
        object[] objs = ReadArray(value);
        if (objs == null || objs.Length == 0)
        {
            return;
        }
        int result = Utility.ConvertToInt32(objs[0], 0);
        string errMsg = result != 1 ? Utility.ConvertToString(objs[1], string.Empty) : string.Empty;
        if (OnStoreBuyComplete != null)
        {
            OnStoreBuyComplete(result, errMsg);
        }
    }

    /// <summary>
    /// OnUpdateMoney fires even when the payload is null or empty. Listeners then redraw with the
    /// amounts unchanged.
    /// </summary>
    private void Socket_CurrentMoney(string value)
    {
        object[] objs = ReadArray(value);
        if (objs != null && objs.Length > 0)
        {
            mSessionInfo.RefreshCurrentMoney(objs);
        }
        if (OnUpdateMoney != null)
        {
            OnUpdateMoney();
        }
    }

    /// <summary>
    /// Builds one message from [1] and [2], joined by a bar. Example: [1, "ok", "T2"] gives (1,
    /// "ok|T2"), [0, "no"] gives (0, "no"), and [1] gives (1, ""). A listener that needs both parts
    /// splits on the bar.
    /// </summary>
    private void Socket_GetGarageMessage(string value)
    {
        object[] objs = ReadArray(value);
        if (objs == null || objs.Length == 0)
        {
            return;
        }
        string message = string.Empty;
        int result = Utility.ConvertToInt32(objs[0], 0);
        if (objs.Length > 1)
        {
            message = Utility.ConvertToString(objs[1], string.Empty);
        }
        if (objs.Length > 2)
        {
            message = message + "|" + Utility.ConvertToString(objs[2], string.Empty);
        }
        if (OnGarageMesseage != null)
        {
            OnGarageMesseage(result, message);
        }
    }

    /// <summary>
    /// Announce.Resolve reads the raw payload text, and the parsed announcement is stored before
    /// the event fires.
    /// </summary>
    private void Socket_LobbyAnnounce(string value)
    {
        mLobbyAnnounce = Announce.Resolve(value);
        if (OnLobbyAnnounce != null)
        {
            OnLobbyAnnounce();
        }
    }

    /// <summary>
    /// The payload is a string array ["1", title, content]. A code other than 1, fewer than three
    /// entries, or both texts empty raises nothing.
    /// </summary>
    private void Socket_TankNotify(string value)
    {
        string[] items = new JsonReader(value).Deserialize(typeof(string[])) as string[];
        if (items == null || items.Length == 0)
        {
            return;
        }
        if (Utility.ConvertToInt32(items[0], 0) != 1 || items.Length <= 2)
        {
            return;
        }
        string title = Utility.ConvertToString(items[1], string.Empty);
        string content = Utility.ConvertToString(items[2], string.Empty);
        if (string.IsNullOrEmpty(title) && string.IsNullOrEmpty(content))
        {
            return;
        }
        AnnounceVO announce = new AnnounceVO(title, content);
        if (OnTankNotify != null)
        {
            OnTankNotify(announce);
        }
    }

    /// <summary>
    /// Results 1 and 2 both carry data: [1] holds the random missions and [2] the one-day mission.
    /// Whatever the result, OnEveryDayMission still fires with the code, so listeners can react to
    /// failures.
    /// </summary>
    private void Socket_EveryDayMission(string value)
    {
        object[] objs = ReadArray(value);
        int result = Utility.ConvertToInt32(objs[0], 0);
        if (result == 1 || result == 2)
        {
            RandomMission = MissionVO.Parse(MissionType.RandomMission, objs[1] as object[]);
            // Sorted by Difficult from low to high. List.Sort is not stable, so missions of equal
            // difficulty may change places.
            RandomMission.Sort((x, y) => x.Difficult.CompareTo(y.Difficult));
            MissionVO oneDay = MissionVO.Parse(objs[2]);
            if (oneDay != null)
            {
                OneDayMission = oneDay;
            }
        }
        if (OnEveryDayMission != null)
        {
            OnEveryDayMission(result);
        }
    }

    /// <summary>
    /// On a failed reply the previous list stays as it was, but OnAchievement still fires.
    /// </summary>
    private void Socket_Achievement(string value)
    {
        object[] objs = ReadArray(value);
        if (objs != null && objs.Length > 0 && Utility.ConvertToInt32(objs[0], 0) == 1)
        {
            AchievementMission = MissionVO.Parse(MissionType.Achievement, objs[1] as object[]);
            // OrderByDescending on a bool puts true first. Flag 1 therefore comes first, then flag
            // 0, then every other flag, and each group runs by Difficult from high to low.
            // Example: flags 2, 0, 1 come out as 1, 0, 2. LINQ ordering is stable, so equal keys
            // keep the server's order.
            AchievementMission = AchievementMission
                .OrderByDescending(m => m.Flag == 1)
                .ThenByDescending(m => m.Flag == 0)
                .ThenByDescending(m => m.Difficult)
                .ToList();
        }
        if (OnAchievement != null)
        {
            OnAchievement();
        }
    }

    /// <summary>
    /// The payload arrives compressed, and CommandUtility.Decompress expands it before parsing.
    /// Activity missions use the same flag grouping as achievements, without the difficulty key.
    /// </summary>
    private void Socket_GetActivityInfo(string value)
    {
        value = CommandUtility.Decompress(value);
        object[] objs = ReadArray(value);
        if (objs != null && objs.Length > 0 && Utility.ConvertToInt32(objs[0], 0) == 1)
        {
            ActivityMission = MissionVO.Parse(MissionType.Activity, objs[1] as object[]);
            ActivityMission = ActivityMission
                .OrderByDescending(m => m.Flag == 1)
                .ThenByDescending(m => m.Flag == 0)
                .ToList();
        }
        if (OnActivityInfo != null)
        {
            OnActivityInfo();
        }
    }

    /// <summary>
    /// Legion missions use the same ordering as achievements: flag 1, then flag 0, then the rest,
    /// each group by difficulty from high to low.
    /// </summary>
    private void Socket_LegionMission(string value)
    {
        object[] objs = ReadArray(value);
        if (objs != null && objs.Length > 0 && Utility.ConvertToInt32(objs[0], 0) == 1)
        {
            LegionMission = MissionVO.Parse(MissionType.Legion, objs[1] as object[]);
            LegionMission = LegionMission
                .OrderByDescending(m => m.Flag == 1)
                .ThenByDescending(m => m.Flag == 0)
                .ThenByDescending(m => m.Difficult)
                .ToList();
        }
        if (OnLegionMission != null)
        {
            OnLegionMission();
        }
    }

    /// <summary>
    /// The result code is not passed on; listeners get only [1] as text, or an empty string when it
    /// is absent.
    /// </summary>
    private void Socket_BuyMission(string value)
    {
        object[] objs = ReadArray(value);
        string message = objs.Length > 1 ? Utility.ConvertToString(objs[1], string.Empty) : string.Empty;
        if (OnBuyMission != null)
        {
            OnBuyMission(message);
        }
    }

    /// <summary>
    /// Same shape as finish_give_up_mission_by_cash: only the text at [1] reaches listeners.
    /// </summary>
    private void Socket_MissionGiveUp(string value)
    {
        object[] objs = ReadArray(value);
        string message = objs.Length > 1 ? Utility.ConvertToString(objs[1], string.Empty) : string.Empty;
        if (OnGiveUpMission != null)
        {
            OnGiveUpMission(message);
        }
    }

    /// <summary>
    /// Same shape again: only the text at [1] is passed.
    /// </summary>
    private void Socket_CompleteMission(string value)
    {
        object[] objs = ReadArray(value);
        string message = objs.Length > 1 ? Utility.ConvertToString(objs[1], string.Empty) : string.Empty;
        if (OnCompleteMission != null)
        {
            OnCompleteMission(message);
        }
    }

    /// <summary>
    /// Both [0] and [1] are read, so the reply must have at least two entries.
    /// </summary>
    private void Socket_ReceiveActivityReward(string value)
    {
        object[] objs = ReadArray(value);
        if (objs == null)
        {
            return;
        }
        int result = Utility.ConvertToInt32(objs[0], 0);
        string message = Utility.ConvertToString(objs[1], string.Empty);
        if (OnReceiveActivityReward != null)
        {
            OnReceiveActivityReward(result, message);
        }
    }

    /// <summary>
    /// The payload is parsed but not read, and the event carries no data.
    /// </summary>
    private void Socket_Finish_Achievement(string value)
    {
        ReadArray(value);
        if (OnFinishAchievement != null)
        {
            OnFinishAchievement();
        }
    }

    /// <summary>
    /// The reply is [result] or [result, message]. The message is empty when it is absent.
    /// </summary>
    private void Socket_LegionReward(string value)
    {
        object[] objs = ReadArray(value);
        if (objs == null)
        {
            return;
        }
        int result = Utility.ConvertToInt32(objs[0], 0);
        string message = objs.Length > 1 ? Utility.ConvertToString(objs[1], string.Empty) : string.Empty;
        if (OnGetLegionReward != null)
        {
            OnGetLegionReward(result, message);
        }
    }

    /// <summary>
    /// Needs at least four entries. The first four, as strings, go to the platform layer in order,
    /// and no event is raised.
    /// </summary>
    private void Socket_LobbyBigBanner(string value)
    {
        object[] objs = ReadArray(value);
        if (objs == null || objs.Length <= 3)
        {
            return;
        }
        Platform.setupLobbyBigBanner(
            Utility.ConvertToString(objs[0], string.Empty),
            Utility.ConvertToString(objs[1], string.Empty),
            Utility.ConvertToString(objs[2], string.Empty),
            Utility.ConvertToString(objs[3], string.Empty));
    }

    /// <summary>
    /// Listeners get the result code and the whole parsed array, the code included.
    /// </summary>
    private void Socket_CashToGMoney(string value)
    {
        object[] objs = ReadArray(value);
        if (objs != null && OnCashToGMoney != null)
        {
            OnCashToGMoney(Utility.ConvertToInt32(objs[0], 0), objs);
        }
    }

    /// <summary>
    /// Needs two entries: the result and the plan data at [1], which is passed on unparsed.
    /// </summary>
    private void Socket_VipPlan(string value)
    {
        object[] objs = ReadArray(value);
        if (objs != null && objs.Length > 1 && OnVipPlan != null)
        {
            OnVipPlan(Utility.ConvertToInt32(objs[0], 0), objs[1]);
        }
    }

    /// <summary>
    /// Listeners get [1], plus whether [2] is at least [3]. Example: [1, 50, 30, 20] raises (50,
    /// true), and [1, 50, 10, 20] raises (50, false).
    /// </summary>
    private void Socket_JewelForUI(string value)
    {
        object[] objs = ReadArray(value);
        if (objs != null && objs.Length > 1 && OnJewelForUI != null)
        {
            bool enough = Utility.ConvertToInt32(objs[2], 0) >= Utility.ConvertToInt32(objs[3], 0);
            OnJewelForUI(Utility.ConvertToInt32(objs[1], 0), enough);
        }
    }

    /// <summary>
    /// Only [1] is passed on. [0] is not checked.
    /// </summary>
    private void Socket_JewelForMoney(string value)
    {
        object[] objs = ReadArray(value);
        if (objs != null && objs.Length > 1 && OnJewelForMoney != null)
        {
            OnJewelForMoney(Utility.ConvertToInt32(objs[1], 0));
        }
    }

    private void Socket_BuyVip(string value)
    {
    }

    /// <summary>
    /// Stores the rookie reward without raising an event, so screens read RookieReward themselves.
    /// </summary>
    private void Socket_RookidMission(string value)
    {
        object[] objs = ReadArray(value);
        if (objs != null && objs.Length > 1 && Utility.ConvertToInt32(objs[0], 0) == 1)
        {
            mRookieReward = new RookieVO(objs[1] as object[]);
        }
    }

    /// <summary>
    /// The payload is ignored, and the socket is closed through NetworkManager.
    /// </summary>
    private void Socket_Logout(string value)
    {
        Ixvirex.Networking.NetworkManager.Instance.Disconnect();
    }

    /// <summary>
    /// Result 1 builds LevelUpRewardVO from the whole array, the code included. Result 2 clears it,
    /// and other codes leave it. No event fires; the UI reads LevelUpReward.
    /// </summary>
    private void Socket_LevelUP(string value)
    {
        object[] objs = ReadArray(value);
        if (objs == null || objs.Length == 0)
        {
            return;
        }
        switch (Utility.ConvertToInt32(objs[0], 0))
        {
            case 1:
                mLevelReward = new LevelUpRewardVO(objs);
                break;
            case 2:
                mLevelReward = null;
                break;
        }
    }

    private void Socket_NumOfCompleteAndGarage(string value)
    {
    }

    /// <summary>
    /// The code is read with ConvertToInt16, and anything but 1 keeps the previous reward. A new
    /// reward with no entries is stored but raises nothing.
    /// </summary>
    private void Socket_AD_RewardMessage(string value)
    {
        object[] objs = ReadArray(value);
        if (Utility.ConvertToInt16(objs[0], 0) != 1)
        {
            return;
        }
        mAD_Reward = new AD_RewardVO(objs);
        if (OnShowAD_Rewards != null && mAD_Reward.Rewards.Count > 0)
        {
            OnShowAD_Rewards();
        }
    }

    /// <summary>
    /// The payload is not read. The event only tells listeners that version information arrived.
    /// </summary>
    private void Socket_CheckVersion(string value)
    {
        if (OnUpdateNewVersionInfo != null)
        {
            OnUpdateNewVersionInfo();
        }
    }

    /// <summary>
    /// Only [5], as a string, reaches listeners. A reply of five or fewer entries raises nothing,
    /// and nothing is parsed when nobody listens.
    /// </summary>
    private void Socket_GetUserData(string value)
    {
        if (OnGetUserData == null)
        {
            return;
        }
        object[] objs = ReadArray(value);
        if (objs != null && objs.Length > 5)
        {
            OnGetUserData(Utility.ConvertToString(objs[5], string.Empty));
        }
    }

    /// <summary>
    /// Success is result 1. The message at [1] is optional and becomes an empty string when absent.
    /// </summary>
    private void Socket_SetUserData(string value)
    {
        if (OnSetUserData == null)
        {
            return;
        }
        object[] objs = ReadArray(value);
        if (objs != null && objs.Length > 0)
        {
            bool success = Utility.ConvertToInt32(objs[0], 0) == 1;
            string message = objs.Length > 1 ? Utility.ConvertToString(objs[1], string.Empty) : string.Empty;
            OnSetUserData(success, message);
        }
    }

    /// <summary>
    /// Success reads the account from [2] and the session key from [3]. They are passed to
    /// listeners but not stored in mSessionKey.
    /// </summary>
    private void Socket_TrialToRegular(string value)
    {
        if (OnTrialToRegular == null)
        {
            return;
        }
        object[] objs = ReadArray(value);
        if (objs == null || objs.Length == 0)
        {
            return;
        }
        bool success = Utility.ConvertToInt16(objs[0], 0) == 1;
        string message = Utility.ConvertToString(objs[1], string.Empty);
        string account = string.Empty;
        string sessionKey = string.Empty;
        if (success)
        {
            account = Utility.ConvertToString(objs[2], string.Empty);
            sessionKey = Utility.ConvertToString(objs[3], string.Empty);
        }
        OnTrialToRegular(success, message, account, sessionKey);
    }

    /// <summary>
    /// The payload is a JSON object, not an array, and fewer than three keys is logged as a format
    /// error. rtime becomes the seconds value, and missing keys default to 0 or an empty string.
    /// </summary>
    private void Socket_CreatePush(string value)
    {
        if (OnCreatePush == null)
        {
            return;
        }
        Dictionary<string, object> data = new JsonReader(value).Deserialize(typeof(object)) as Dictionary<string, object>;
        if (data == null || data.Count < 3)
        {
            Debug.LogError("CreatePush format error, value: " + value);
            return;
        }
        int second = Utility.GetIntValue(data, "rtime", 0);
        string title = Utility.GetStringValue(data, "title", string.Empty);
        string msgId = Utility.GetStringValue(data, "message_id", string.Empty);
        string pushId = Utility.GetStringValue(data, "id", string.Empty);
        string paraId = Utility.GetStringValue(data, "message_id2", string.Empty);
        OnCreatePush(second, title, msgId, pushId, paraId);
    }

    /// <summary>
    /// Result 1 builds ClientTankInfo from [1] and raises Pre then On. Result 2 raises On with
    /// false and null. Any other code raises nothing.
    /// </summary>
    private void Socket_GetGarageTankNumber(string value)
    {
        object[] objs = ReadArray(value);
        if (objs == null || objs.Length < 1)
        {
            return;
        }
        switch (Utility.ConvertToInt16(objs[0], 0))
        {
            case 1:
                ClientTankInfo tankInfo = new ClientTankInfo(objs[1]);
                if (PreGetGarageTankNumber != null)
                {
                    PreGetGarageTankNumber(tankInfo);
                }
                if (OnGetGarageTankNumber != null)
                {
                    OnGetGarageTankNumber(true, tankInfo);
                }
                break;
            case 2:
                if (OnGetGarageTankNumber != null)
                {
                    OnGetGarageTankNumber(false, null);
                }
                break;
        }
    }

    /// <summary>
    /// The reply is [1, id] or [0, id, message], and PreTankRepair fires only on success.
    /// </summary>
    private void Socket_TankRepair(string value)
    {
        object[] objs = ReadArray(value);
        if (objs == null)
        {
            return;
        }
        short result = Utility.ConvertToInt16(objs[0], 0);
        string tankId = Utility.ConvertToString(objs[1], string.Empty);
        if (result == 1)
        {
            if (PreTankRepair != null)
            {
                PreTankRepair(tankId);
            }
            if (OnTankRepair != null)
            {
                OnTankRepair(true, tankId, null);
            }
        }
        else if (result == 0)
        {
            if (OnTankRepair != null)
            {
                OnTankRepair(false, tankId, Utility.ConvertToString(objs[2], string.Empty));
            }
        }
    }

    /// <summary>
    /// Result 0 passes [1] as text. Result 1 turns the id list at [1] and the unlocked list at [2]
    /// into one map. Example: ids ["A","B"] and unlocked ["B"] give {A: false, B: true}. An
    /// unlocked list that is not a string array marks every tank false.
    /// </summary>
    private void Socket_GetTankOwnInfo(string value)
    {
        object[] objs = ReadArray(value);
        if (objs == null || objs.Length < 1)
        {
            return;
        }
        short result = Utility.ConvertToInt16(objs[0], 0);
        if (result == 0)
        {
            if (OnTankOwnInfo != null)
            {
                OnTankOwnInfo(false, null, null, objs[1] != null ? objs[1].ToString() : string.Empty);
            }
        }
        else if (result == 1)
        {
            string[] tankIds = objs[1] as string[];
            string[] unlockedIds = objs[2] as string[];
            Dictionary<string, object> ownInfo = new Dictionary<string, object>();
            foreach (string tankId in tankIds)
            {
                string id = tankId;
                // Dictionary.Add throws on a repeated id, so the server's id list must hold each
                // tank once.
                ownInfo.Add(id, unlockedIds != null && Array.Exists(unlockedIds, r => r == id));
            }
            // Discounts are optional at [3], and null when absent.
            object[] discounts = objs.Length > 3 ? objs[3] as object[] : null;
            if (PreTankOwnInfo != null)
            {
                PreTankOwnInfo(ownInfo, discounts, null);
            }
            if (OnTankOwnInfo != null)
            {
                OnTankOwnInfo(true, ownInfo, discounts, null);
            }
        }
    }

    private void Socket_OpenLockTank(string value)
    {
        object[] objs = ReadArray(value);
        if (objs == null)
        {
            return;
        }
        short result = Utility.ConvertToInt16(objs[0], 0);
        string tankId = Utility.ConvertToString(objs[1], string.Empty);
        if (result == 1)
        {
            if (PreOpenLockTank != null)
            {
                PreOpenLockTank(tankId);
            }
            if (OnOpenLockTank != null)
            {
                OnOpenLockTank(true, tankId, null);
            }
        }
        else if (result == 0)
        {
            if (OnOpenLockTank != null)
            {
                OnOpenLockTank(false, tankId, Utility.ConvertToString(objs[2], string.Empty));
            }
        }
    }

    private void Socket_SetTankDesignate(string value)
    {
        object[] objs = ReadArray(value);
        if (objs == null)
        {
            return;
        }
        short result = Utility.ConvertToInt16(objs[0], 0);
        string tankId = Utility.ConvertToString(objs[1], string.Empty);
        if (result == 1)
        {
            mSessionInfo.SetRecentTank(tankId);
            if (PreSetTankDesignate != null)
            {
                PreSetTankDesignate(tankId);
            }
            if (OnSetTankDesignate != null)
            {
                OnSetTankDesignate(true, tankId, null);
            }
        }
        else if (result == 0)
        {
            if (OnSetTankDesignate != null)
            {
                OnSetTankDesignate(false, tankId, Utility.ConvertToString(objs[2], string.Empty));
            }
        }
    }

    /// <summary>
    /// Returns before parsing when nobody listens. Result 1 needs [1] to be an object, and
    /// otherwise raises a failure with nulls. Discounts at [2] are optional.
    /// </summary>
    private void Socket_GetGun2OwnInfo(string value)
    {
        if (OnGetGun2OwnInfo == null)
        {
            return;
        }
        object[] objs = ReadArray(value);
        if (objs == null)
        {
            return;
        }
        short result = Utility.ConvertToInt16(objs[0], 0);
        if (result == 1)
        {
            Dictionary<string, object> ownInfo = objs[1] as Dictionary<string, object>;
            if (ownInfo != null)
            {
                object[] discounts = objs.Length > 2 ? objs[2] as object[] : null;
                OnGetGun2OwnInfo(true, ownInfo, discounts);
            }
            else
            {
                OnGetGun2OwnInfo(false, null, null);
            }
        }
        else if (result == 0)
        {
            OnGetGun2OwnInfo(false, null, null);
        }
    }

    /// <summary>
    /// The payload arrives compressed. Result 1 turns each object in [1] into a ClientSubWeapon
    /// keyed by its Id. Result 2 passes the text at [1] as the failure message.
    /// </summary>
    private void Socket_GetGarageGun2Number(string value)
    {
        value = CommandUtility.Decompress(value);
        object[] objs = ReadArray(value);
        if (objs == null)
        {
            return;
        }
        short result = Utility.ConvertToInt16(objs[0], 0);
        if (result == 1)
        {
            Dictionary<string, ClientSubWeapon> weapons = new Dictionary<string, ClientSubWeapon>();
            Dictionary<string, object>[] items = objs[1] as Dictionary<string, object>[];
            foreach (Dictionary<string, object> item in items)
            {
                ClientSubWeapon weapon = new ClientSubWeapon(item);
                // Dictionary.Add throws on a repeated weapon id, so each id must appear once in
                // the reply.
                weapons.Add(weapon.Id, weapon);
            }
            if (PreGetGarageGun2Number != null)
            {
                PreGetGarageGun2Number(weapons);
            }
            if (OnGetGarageGun2Number != null)
            {
                OnGetGarageGun2Number(true, null, weapons);
            }
        }
        else if (result == 2)
        {
            if (OnGetGarageGun2Number != null)
            {
                OnGetGarageGun2Number(false, Utility.ConvertToString(objs[1], string.Empty), null);
            }
        }
    }

    /// <summary>
    /// The reply is [1, id] or [0, id, message]. Unlike tanks, sub-weapons have no Pre event here.
    /// </summary>
    private void Socket_OnOpenLockGun2(string value)
    {
        if (OnOpenLockGun2 == null)
        {
            return;
        }
        object[] objs = ReadArray(value);
        if (objs == null)
        {
            return;
        }
        short result = Utility.ConvertToInt16(objs[0], 0);
        string gunId = Utility.ConvertToString(objs[1], string.Empty);
        if (result == 1)
        {
            OnOpenLockGun2(true, gunId, null);
        }
        else if (result == 0)
        {
            OnOpenLockGun2(false, gunId, Utility.ConvertToString(objs[2], string.Empty));
        }
    }

    /// <summary>
    /// SetRecentGun2 runs only on success, and only while OnSetGun2Designate has a subscriber,
    /// because the handler returns before parsing otherwise.
    /// </summary>
    private void Socket_SetGun2Designate(string value)
    {
        if (OnSetGun2Designate == null)
        {
            return;
        }
        object[] objs = ReadArray(value);
        if (objs == null)
        {
            return;
        }
        short result = Utility.ConvertToInt16(objs[0], 0);
        string[] gunIds = objs[1] as string[];
        if (result == 1)
        {
            mSessionInfo.SetRecentGun2(gunIds);
            OnSetGun2Designate(true, gunIds, null);
        }
        else if (result == 0)
        {
            OnSetGun2Designate(false, gunIds, Utility.ConvertToString(objs[2], string.Empty));
        }
    }

    /// <summary>
    /// Result 0 carries the error at [1]. Result 1 carries the decoration type at [1], the
    /// ownership object at [2] and optional discounts at [3].
    /// </summary>
    private void Socket_GetDecorationOwnInfo(string value)
    {
        if (OnGetDecorationOwnInfo == null)
        {
            return;
        }
        object[] objs = ReadArray(value);
        if (objs == null || objs.Length < 1)
        {
            return;
        }
        short result = Utility.ConvertToInt16(objs[0], 0);
        if (result == 0)
        {
            OnGetDecorationOwnInfo(false, Utility.ConvertToString(objs[1], string.Empty), 0, null, null);
        }
        else if (result == 1)
        {
            int decorationType = Utility.ConvertToInt32(objs[1], 0);
            Dictionary<string, object> dict = objs[2] as Dictionary<string, object>;
            object[] discounts = objs.Length > 3 ? objs[3] as object[] : null;
            OnGetDecorationOwnInfo(true, null, decorationType, dict, discounts);
        }
    }

    /// <summary>
    /// The reply is [1, type, id] or [0, type, id, message]. The type and id are read before the
    /// result is checked, so both cases pass them on.
    /// </summary>
    private void Socket_OpenLockDecoration(string value)
    {
        object[] objs = ReadArray(value);
        if (objs == null)
        {
            return;
        }
        short result = Utility.ConvertToInt16(objs[0], 0);
        int decorationType = Utility.ConvertToInt32(objs[1], 0);
        string itemId = Utility.ConvertToString(objs[2], string.Empty);
        if (result == 1)
        {
            if (PreOpenLockDecoration != null)
            {
                PreOpenLockDecoration(decorationType, itemId);
            }
            if (OnOpenLockDecoration != null)
            {
                OnOpenLockDecoration(true, decorationType, itemId, null);
            }
        }
        else if (result == 0)
        {
            if (OnOpenLockDecoration != null)
            {
                OnOpenLockDecoration(false, decorationType, itemId, Utility.ConvertToString(objs[3], string.Empty));
            }
        }
    }

    /// <summary>
    /// The reply is [result, tank id, type, item id], plus the error at [4] on failure.
    /// </summary>
    private void Socket_SetDecoration(string value)
    {
        object[] objs = ReadArray(value);
        if (objs == null)
        {
            return;
        }
        short result = Utility.ConvertToInt16(objs[0], 0);
        string tankId = Utility.ConvertToString(objs[1], string.Empty);
        int decorationType = Utility.ConvertToInt32(objs[2], 0);
        string itemId = Utility.ConvertToString(objs[3], string.Empty);
        // An item id of "0" is passed on as an empty string, to Pre and On alike.
        if (itemId == "0")
        {
            itemId = string.Empty;
        }
        if (result == 1)
        {
            if (PreSetDecoration != null)
            {
                PreSetDecoration(tankId, decorationType, itemId);
            }
            if (OnSetDecoration != null)
            {
                OnSetDecoration(true, tankId, decorationType, itemId, null);
            }
        }
        else if (result == 0)
        {
            if (OnSetDecoration != null)
            {
                OnSetDecoration(false, tankId, decorationType, itemId, Utility.ConvertToString(objs[4], string.Empty));
            }
        }
    }

    /// <summary>
    /// Success passes the amount from [1] and the text at [2]. Failure passes 0, the message at [1]
    /// and the same [2] text.
    /// </summary>
    private void Socket_CountStrengthenCashSoon(string value)
    {
        if (OnCountStrengthenCashSoon == null)
        {
            return;
        }
        object[] objs = ReadArray(value);
        if (objs == null)
        {
            return;
        }
        short result = Utility.ConvertToInt16(objs[0], 0);
        if (result == 1)
        {
            OnCountStrengthenCashSoon(true, Utility.ConvertToInt32(objs[1], 0), null, Utility.ConvertToString(objs[2], string.Empty));
        }
        else if (result == 0)
        {
            OnCountStrengthenCashSoon(false, 0, Utility.ConvertToString(objs[1], string.Empty), Utility.ConvertToString(objs[2], string.Empty));
        }
    }

    /// <summary>
    /// Index 4 changes meaning with the result. On success it is the strengthen-info object handed
    /// to SessionInfo before listeners run; on failure it is the error text.
    /// </summary>
    private void Socket_DoStrengthen(string value)
    {
        object[] objs = ReadArray(value);
        if (objs == null)
        {
            return;
        }
        short result = Utility.ConvertToInt16(objs[0], 0);
        string targetId = Utility.ConvertToString(objs[1], string.Empty);
        int component = Utility.ConvertToInt32(objs[2], 0);
        int moneyType = Utility.ConvertToInt32(objs[3], 0);
        if (result == 1)
        {
            mSessionInfo.RefreshStrengthInfo(objs[4] as Dictionary<string, object>, false);
            if (OnDoStrengthen != null)
            {
                OnDoStrengthen(true, targetId, component, moneyType, null);
            }
        }
        else if (result == 0)
        {
            if (OnDoStrengthen != null)
            {
                OnDoStrengthen(false, targetId, component, moneyType, Utility.ConvertToString(objs[4], string.Empty));
            }
        }
    }

    /// <summary>
    /// Success clears the component's pending strengthen data, then passes the level at [3] and the
    /// cost at [4]. Failure puts the error at [3] and reports level 0 and cost 0.
    /// </summary>
    private void Socket_FinishStrengthenByCash(string value)
    {
        object[] objs = ReadArray(value);
        if (objs == null)
        {
            return;
        }
        short result = Utility.ConvertToInt16(objs[0], 0);
        string targetId = Utility.ConvertToString(objs[1], string.Empty);
        int component = Utility.ConvertToInt32(objs[2], 0);
        if (result == 1)
        {
            mSessionInfo.ClearStrengthenData(component);
            int level = Utility.ConvertToInt32(objs[3], 0);
            double cost = Utility.ConvertToDouble(objs[4], 0d);
            if (PreFinishStrengthenByCash != null)
            {
                PreFinishStrengthenByCash(targetId, component, level);
            }
            if (OnFinishStrengthenByCash != null)
            {
                OnFinishStrengthenByCash(true, targetId, component, level, null, cost);
            }
        }
        else if (result == 0)
        {
            if (OnFinishStrengthenByCash != null)
            {
                OnFinishStrengthenByCash(false, targetId, component, 0, Utility.ConvertToString(objs[3], string.Empty), 0d);
            }
        }
    }

    /// <summary>
    /// The result at [0] is not checked. Every reply clears the component's strengthen data and
    /// raises Pre, then On, with the id at [1], the component at [2] and the level at [3].
    /// </summary>
    private void Socket_FinishStrengthen(string value)
    {
        object[] objs = ReadArray(value);
        if (objs == null)
        {
            return;
        }
        string targetId = Utility.ConvertToString(objs[1], string.Empty);
        int component = Utility.ConvertToInt32(objs[2], 0);
        int level = Utility.ConvertToInt32(objs[3], 0);
        mSessionInfo.ClearStrengthenData(component);
        if (PreFinishStrengthen != null)
        {
            PreFinishStrengthen(targetId, component, level);
        }
        if (OnFinishStrengthen != null)
        {
            OnFinishStrengthen(targetId, component, level);
        }
    }

    /// <summary>
    /// SessionInfo is refreshed only when the reply has at least two entries, but OnCurrentRob
    /// fires for any non-null reply.
    /// </summary>
    private void Socket_CurrentRob(string value)
    {
        object[] objs = ReadArray(value);
        if (objs == null)
        {
            return;
        }
        if (objs.Length > 1)
        {
            mSessionInfo.RefreshRob(objs);
        }
        if (OnCurrentRob != null)
        {
            OnCurrentRob();
        }
    }

    /// <summary>
    /// The reply is [result, [gifts]], each gift an object with reward_no, time, bid and numbers;
    /// missing keys become empty or 0. The list is built whatever the result and reaches
    /// OnNewInboxContentUpdate along with the success flag.
    /// </summary>
    private void Socket_InboxInfoRequest(string value)
    {
        object[] objs = ReadArray(value);
        if (objs == null)
        {
            return;
        }
        bool success = Utility.ConvertToInt32(objs[0], 0) == 1;
        object[] items = objs[1] as object[];
        List<Ixvirex.Tank.UI.V3.InboxItem.GiftInfo> gifts = new List<Ixvirex.Tank.UI.V3.InboxItem.GiftInfo>();
        foreach (object item in items)
        {
            Dictionary<string, object> data = item as Dictionary<string, object>;
            gifts.Add(new Ixvirex.Tank.UI.V3.InboxItem.GiftInfo
            {
                RewardNo = Utility.GetStringValue(data, "reward_no", string.Empty),
                SendDate = Utility.GetStringValue(data, "time", string.Empty),
                Bid = Utility.GetIntValue(data, "bid", 0),
                ItemNum = Utility.GetIntValue(data, "numbers", 0)
            });
        }
        if (OnNewInboxContentUpdate != null)
        {
            OnNewInboxContentUpdate(success, gifts);
        }
    }

    /// <summary>
    /// On success listeners get [1] as an object array, or null when it is absent. On failure they
    /// get a new array as long as the reply, holding [1] in its first slot and null elsewhere.
    /// Example: [0, "err"] gives (false, ["err", null]).
    /// </summary>
    private void Socket_InboxInfoReceiveInbox(string value)
    {
        if (OnInboxReveiveResult == null)
        {
            return;
        }
        object[] objs = ReadArray(value);
        if (objs == null)
        {
            return;
        }
        bool success = Utility.ConvertToInt32(objs[0], 0) == 1;
        object[] data = new object[objs.Length];
        if (success)
        {
            data = objs.Length > 1 ? objs[1] as object[] : null;
        }
        else
        {
            data[0] = objs[1];
        }
        OnInboxReveiveResult(success, data);
    }

    /// <summary>
    /// The error is read from [1] only when the result is not 1.
    /// </summary>
    private void Socket_RenewRobByCash(string value)
    {
        object[] objs = ReadArray(value);
        if (objs == null)
        {
            return;
        }
        bool success = Utility.ConvertToInt32(objs[0], 0) == 1;
        string errMsg = success ? string.Empty : Utility.ConvertToString(objs[1], string.Empty);
        if (OnRenewRobResult != null)
        {
            OnRenewRobResult(success, errMsg);
        }
    }

    /// <summary>
    /// Unlike renew_rob_by_cash, [1] is read as the message whatever the result.
    /// </summary>
    private void Socket_CountRenewRobByCash(string value)
    {
        object[] objs = ReadArray(value);
        if (objs == null)
        {
            return;
        }
        bool success = Utility.ConvertToInt32(objs[0], 0) == 1;
        string message = Utility.ConvertToString(objs[1], string.Empty);
        if (OnCountRenewRobResult != null)
        {
            OnCountRenewRobResult(success, message);
        }
    }

    /// <summary>
    /// [0] is the broadcast key and the remaining entries become its arguments, in order. Example:
    /// ["k", "a", 2] raises ("k", ["a", "2"]), and ["k"] raises ("k", []).
    /// </summary>
    private void Socket_Broadcast(string value)
    {
        object[] objs = ReadArray(value);
        if (objs == null)
        {
            return;
        }
        string key = Utility.ConvertToString(objs[0], string.Empty);
        string[] args = new string[objs.Length - 1];
        for (int i = 1; i < objs.Length; i++)
        {
            args[i - 1] = Utility.ConvertToString(objs[i], string.Empty);
        }
        if (OnBroadcast != null)
        {
            OnBroadcast(key, args);
        }
    }

    /// <summary>
    /// The defaults 1 and 99999 apply when an element does not convert.
    /// </summary>
    private void Socket_UpdateNameAndFlagFee(string value)
    {
        object[] objs = ReadArray(value);
        if (objs == null)
        {
            return;
        }
        if (OnUpdateNameAndFlagFee != null)
        {
            OnUpdateNameAndFlagFee(Utility.ConvertToInt32(objs[0], 1), Utility.ConvertToInt32(objs[1], 99999));
        }
    }

    /// <summary>
    /// Returns when nobody listens, so the session's name and country change only while
    /// OnUpdateNameAndFlag has a subscriber. Success reads the name from [1] and the country from
    /// [2].
    /// </summary>
    private void Socket_UpdateNameAndFlag(string value)
    {
        object[] objs = ReadArray(value);
        if (objs == null || OnUpdateNameAndFlag == null)
        {
            return;
        }
        bool success = Utility.ConvertToInt32(objs[0], 0) == 1;
        if (success)
        {
            string name = Utility.ConvertToString(objs[1], string.Empty);
            string country = Utility.ConvertToString(objs[2], string.Empty);
            mSessionInfo.UpdateNameAndCountry(name, country);
            OnUpdateNameAndFlag(true, name, country, null);
        }
        else
        {
            string errMsg = objs.Length > 1 ? Utility.ConvertToString(objs[1], string.Empty) : string.Empty;
            OnUpdateNameAndFlag(false, null, null, errMsg);
        }
    }

    /// <summary>
    /// Success passes [1] as an object, or null when it is not one. Failure passes [1] as the
    /// message.
    /// </summary>
    private void Socket_RankButton(string value)
    {
        object[] objs = ReadArray(value);
        if (objs == null || OnRankButton == null)
        {
            return;
        }
        bool success = Utility.ConvertToInt32(objs[0], 0) == 1;
        if (success)
        {
            OnRankButton(true, objs[1] as Dictionary<string, object>, null);
        }
        else
        {
            OnRankButton(false, null, Utility.ConvertToString(objs[1], string.Empty));
        }
    }

    /// <summary>
    /// Unlike rank_button, the raw result code is passed on, so every code other than 1 arrives
    /// with [1] as its message.
    /// </summary>
    private void Socket_RankHighScore(string value)
    {
        object[] objs = ReadArray(value);
        if (objs == null || OnRankHighScore == null)
        {
            return;
        }
        int result = Utility.ConvertToInt32(objs[0], 0);
        if (result == 1)
        {
            OnRankHighScore(result, objs[1] as Dictionary<string, object>, null);
        }
        else
        {
            OnRankHighScore(result, null, Utility.ConvertToString(objs[1], string.Empty));
        }
    }

    /// <summary>
    /// Same shape as rank_HighScore: code 1 gives the object at [1], and any other code gives [1]
    /// as text.
    /// </summary>
    private void Socket_RankGroups(string value)
    {
        object[] objs = ReadArray(value);
        if (objs == null || OnRankGroups == null)
        {
            return;
        }
        int result = Utility.ConvertToInt32(objs[0], 0);
        if (result == 1)
        {
            OnRankGroups(result, objs[1] as Dictionary<string, object>, null);
        }
        else
        {
            OnRankGroups(result, null, Utility.ConvertToString(objs[1], string.Empty));
        }
    }

    /// <summary>
    /// Same shape again, for the global ranking.
    /// </summary>
    private void Socket_RankGlobal(string value)
    {
        object[] objs = ReadArray(value);
        if (objs == null || OnRankGlobal == null)
        {
            return;
        }
        int result = Utility.ConvertToInt32(objs[0], 0);
        if (result == 1)
        {
            OnRankGlobal(result, objs[1] as Dictionary<string, object>, null);
        }
        else
        {
            OnRankGlobal(result, null, Utility.ConvertToString(objs[1], string.Empty));
        }
    }

    /// <summary>
    /// The server's offset at [2] is lowered by one before it reaches listeners, so 1 arrives as 0.
    /// The rows come from [3].
    /// </summary>
    private void Socket_OnGetRankList(string value)
    {
        object[] objs = ReadArray(value);
        if (objs == null || OnGetRankList == null)
        {
            return;
        }
        bool success = Utility.ConvertToInt32(objs[0], 0) == 1;
        if (success)
        {
            string eventId = Utility.ConvertToString(objs[1], string.Empty);
            int offset = Utility.ConvertToInt32(objs[2], 0) - 1;
            OnGetRankList(true, eventId, offset, objs[3] as object[], null);
        }
        else
        {
            OnGetRankList(false, null, 0, null, Utility.ConvertToString(objs[1], string.Empty));
        }
    }

    /// <summary>
    /// The raw payload text is stored without parsing, on the same SessionInfo object this class
    /// holds as mSessionInfo.
    /// </summary>
    private void Socket_MiniRankShow(string value)
    {
        Instance.SessionInfo.MiniRankShow = value;
        if (OnMiniRankShow != null)
        {
            OnMiniRankShow(value);
        }
    }

    /// <summary>
    /// One reply raises two events. OnInviteReceive gets the numeric code with the error as its
    /// only message. OnInputInviteCodeResult gets the success flag with the same error. The error
    /// is read from [1] only on failure.
    /// </summary>
    private void Socket_OnInputInviteCodeResult(string value)
    {
        object[] objs = ReadArray(value);
        if (objs == null)
        {
            return;
        }
        bool success = Utility.ConvertToInt32(objs[0], 0) == 1;
        string errMsg = success ? string.Empty : Utility.ConvertToString(objs[1], string.Empty);
        if (OnInviteReceive != null)
        {
            OnInviteReceive(Utility.ConvertToInt32(objs[0], 0), errMsg);
        }
        if (OnInputInviteCodeResult == null)
        {
            return;
        }
        OnInputInviteCodeResult(success, errMsg);
    }

    /// <summary>
    /// Success builds FriendRoomInfo from [1]. Result 0 passes the optional message. Other codes
    /// raise nothing.
    /// </summary>
    private void Socket_FriendRoomOpen(string value)
    {
        if (OnFriendRoomOpen == null)
        {
            return;
        }
        object[] objs = ReadArray(value);
        if (objs == null)
        {
            return;
        }
        int result = Utility.ConvertToInt32(objs[0], 0);
        if (result == 1)
        {
            OnFriendRoomOpen(result, new FriendRoomInfo(objs[1]), null);
        }
        else if (result == 0)
        {
            string errMsg = objs.Length > 1 ? Utility.ConvertToString(objs[1], string.Empty) : string.Empty;
            OnFriendRoomOpen(result, null, errMsg);
        }
    }

    /// <summary>
    /// Both strings are optional and passed on as they stand, empty when absent, whatever the code.
    /// </summary>
    private void Socket_FriendRoomJoin(string value)
    {
        if (OnFriendRoomJoin == null)
        {
            return;
        }
        object[] objs = ReadArray(value);
        if (objs == null)
        {
            return;
        }
        int result = Utility.ConvertToInt32(objs[0], 0);
        string first = objs.Length > 1 ? Utility.ConvertToString(objs[1], string.Empty) : string.Empty;
        string second = objs.Length > 2 ? Utility.ConvertToString(objs[2], string.Empty) : string.Empty;
        OnFriendRoomJoin(result, first, second);
    }

    /// <summary>
    /// The reply is [result] or [result, message], and the message is empty when absent.
    /// </summary>
    private void Socket_FriendRoomMode(string value)
    {
        if (OnFriendRoomMode == null)
        {
            return;
        }
        object[] objs = ReadArray(value);
        if (objs == null)
        {
            return;
        }
        int result = Utility.ConvertToInt32(objs[0], 0);
        string message = objs.Length > 1 ? Utility.ConvertToString(objs[1], string.Empty) : string.Empty;
        OnFriendRoomMode(result, message);
    }

    /// <summary>
    /// Only the code at [0] is passed on.
    /// </summary>
    private void Socket_FriendRoomLeave(string value)
    {
        if (OnFriendRoomLeave == null)
        {
            return;
        }
        object[] objs = ReadArray(value);
        if (objs == null)
        {
            return;
        }
        OnFriendRoomLeave(Utility.ConvertToInt32(objs[0], 0));
    }

    /// <summary>
    /// Code 0 carries an error at [1], and code 1 passes an empty string. Other codes raise
    /// nothing.
    /// </summary>
    private void Socket_FriendRoomSide(string value)
    {
        if (OnFriendRoomSide == null)
        {
            return;
        }
        object[] objs = ReadArray(value);
        if (objs == null)
        {
            return;
        }
        int result = Utility.ConvertToInt32(objs[0], 0);
        if (result == 0)
        {
            OnFriendRoomSide(result, Utility.ConvertToString(objs[1], string.Empty));
        }
        else if (result == 1)
        {
            OnFriendRoomSide(result, string.Empty);
        }
    }

    /// <summary>
    /// The room data is read from [1], and a reply without it raises nothing.
    /// </summary>
    private void Socket_FriendRoomInfo(string value)
    {
        if (OnFriendRoomInfo == null)
        {
            return;
        }
        object[] objs = ReadArray(value);
        if (objs.Length > 1)
        {
            OnFriendRoomInfo(new FriendRoomInfo(objs[1]));
        }
    }

    /// <summary>
    /// The reply maps each account to its sub-weapon ids. When the player's own account is present,
    /// its ids become the recent sub-weapons and OnSetGun2Designate fires as if a designation had
    /// succeeded. OnFriendRoomInfoGun2 then sees the whole map.
    /// </summary>
    private void Socket_FriendRoomInfoGun2(string value)
    {
        object[] objs = ReadArray(value);
        if (objs == null || objs.Length < 2)
        {
            return;
        }
        Dictionary<string, object> gunInfo = objs[1] as Dictionary<string, object>;
        if (gunInfo == null)
        {
            return;
        }
        if (gunInfo.ContainsKey(mSessionInfo.Account))
        {
            string[] gunIds = gunInfo[mSessionInfo.Account] as string[];
            mSessionInfo.SetRecentGun2(gunIds);
            if (OnSetGun2Designate != null)
            {
                OnSetGun2Designate(true, gunIds, null);
            }
        }
        if (OnFriendRoomInfoGun2 != null)
        {
            OnFriendRoomInfoGun2(gunInfo);
        }
    }

    /// <summary>
    /// Only [0], as text, is passed on.
    /// </summary>
    private void Socket_FriendRoomToLobby(string value)
    {
        if (OnFriendRoomToLobby == null)
        {
            return;
        }
        object[] objs = ReadArray(value);
        OnFriendRoomToLobby(Utility.ConvertToString(objs[0], string.Empty));
    }

    /// <summary>
    /// The parsed array, possibly null, is handed to IapManagerUGUI without further checks.
    /// </summary>
    private void Socket_AndroidPayItems(string value)
    {
        IapManagerUGUI.ReceiveStoreListForAndroid(ReadArray(value));
    }

    private void Socket_AndroidBillDone(string value)
    {
        IapManagerUGUI.AnalyticBillDoneForAndroid(ReadArray(value));
    }

    /// <summary>
    /// Parsed with the static JsonReader.Deserialize and copied into a list. A payload that is not
    /// an array raises nothing.
    /// </summary>
    private void Socket_AndroidCheckIab(string value)
    {
        object[] objs = JsonReader.Deserialize(value, typeof(object[])) as object[];
        if (objs != null)
        {
            IapManagerUGUI.AnalyzeGoogleIabResult(new List<object>(objs));
        }
    }

    /// <summary>
    /// Forwarded only while an IosPaymentProcess instance exists and the list is non-empty.
    /// </summary>
    private void Socket_IosPayItems(string value)
    {
        object[] objs = ReadArray(value);
        if (objs.Length > 0 && IosPaymentProcess.Instance != null)
        {
            IosPaymentProcess.Instance.ReceiveStoreList(objs);
        }
    }

    /// <summary>
    /// The raw payload text goes to IosPaymentProcess unparsed, and the same holds for
    /// ios_bill_done.
    /// </summary>
    private void Socket_IosBillPre(string value)
    {
        IosPaymentProcess.IosBillPre(value);
    }

    private void Socket_IosBillDone(string value)
    {
        IosPaymentProcess.IosBillDone(value);
    }

    private void Socket_IosBillFail(string value)
    {
    }

    /// <summary>
    /// The reply is [result, [ids]], with the ids copied into a new list. PreSellDriver fires only
    /// on success, and OnSellDriver fires for every result with the success flag.
    /// </summary>
    private void Socket_SellDriver(string value)
    {
        object[] objs = ReadArray(value);
        if (objs == null)
        {
            return;
        }
        bool success = Utility.ConvertToInt32(objs[0], 0) == 1;
        string[] ids = objs[1] as string[];
        List<string> driverIds = new List<string>();
        for (int i = 0; i < ids.Length; i++)
        {
            driverIds.Add(ids[i]);
        }
        if (success && PreSellDriver != null)
        {
            PreSellDriver(driverIds);
        }
        if (OnSellDriver != null)
        {
            OnSellDriver(success, driverIds);
        }
    }

    /// <summary>
    /// [1] goes out twice: as an object array, null when it is text, and as a string. Listeners use
    /// whichever fits the result.
    /// </summary>
    private void Socket_GetLotteryActivityOpen(string value)
    {
        object[] objs = ReadArray(value);
        if (objs == null)
        {
            return;
        }
        int result = Utility.ConvertToInt32(objs[0], 0);
        if (OnLotteryActivityOpen != null)
        {
            OnLotteryActivityOpen(result, objs[1] as object[], Utility.ConvertToString(objs[1], string.Empty));
        }
    }

    /// <summary>
    /// Result 1 builds one DriverData per entry of [1] and passes the remaining count from [2].
    /// Results 0 and 2 pass the message at [1] with a count of -1, and other codes raise nothing.
    /// </summary>
    private void Socket_GetDriverLottery(string value)
    {
        object[] objs = ReadArray(value);
        if (objs == null || objs.Length < 2)
        {
            return;
        }
        int result = Utility.ConvertToInt32(objs[0], 0);
        if (result == 0)
        {
            if (OnDriverLottery != null)
            {
                OnDriverLottery(result, null, -1, Utility.ConvertToString(objs[1], string.Empty));
            }
        }
        else if (result == 1)
        {
            List<object> items = new List<object>(objs[1] as object[]);
            DriverData[] drivers = new DriverData[items.Count];
            for (int i = 0; i < items.Count; i++)
            {
                // Each entry is a one-pair object {driver id: new flag}. FirstOrDefault takes that
                // pair, so any extra pairs in an entry are ignored, and only a flag of 1 marks the
                // driver as new.
                Dictionary<string, object> item = Utility.GetDictionaryValue<object>(items, i, new Dictionary<string, object>());
                KeyValuePair<string, object> entry = item.FirstOrDefault();
                DriverData driver = new DriverData
                {
                    Id = entry.Key,
                    IsNew = Utility.ConvertToInt32(entry.Value, 0) == 1
                };
                DriverElement element;
                // Ids missing from the downloaded driver table keep only Id and IsNew. Their
                // title, localized name and rank stay at their defaults.
                if (GameDataDownloader.DriverData.TryGetValue(driver.Id, out element))
                {
                    driver.Title = element.Title;
                    driver.Name = Localization2.instance.Get(element.Id);
                    driver.Rating = element.Rank;
                }
                drivers[i] = driver;
            }
            int remain = Utility.ConvertToInt32(objs[2], 0);
            if (OnDriverLottery != null)
            {
                OnDriverLottery(result, drivers, remain, string.Empty);
            }
        }
        else if (result == 2)
        {
            string message = Utility.ConvertToString(objs[1], string.Empty);
            if (OnDriverLottery != null)
            {
                OnDriverLottery(result, null, -1, message);
            }
        }
    }

    /// <summary>
    /// The payload arrives compressed. Success needs [1] to be an object; otherwise result 1 raises
    /// nothing at all.
    /// </summary>
    private void Socket_GetDriverAllInfo(string value)
    {
        value = CommandUtility.Decompress(value);
        object[] objs = ReadArray(value);
        if (objs == null || objs.Length < 2)
        {
            return;
        }
        int result = Utility.ConvertToInt32(objs[0], 0);
        if (result == 0)
        {
            if (OnGetDriverAllInfo != null)
            {
                OnGetDriverAllInfo(result, null, Utility.ConvertToString(objs[1], string.Empty));
            }
        }
        else if (result == 1)
        {
            Dictionary<string, object> info = objs[1] as Dictionary<string, object>;
            if (info != null)
            {
                if (PreGetDriverAllInfo != null)
                {
                    PreGetDriverAllInfo(info);
                }
                if (OnGetDriverAllInfo != null)
                {
                    OnGetDriverAllInfo(result, info, null);
                }
            }
        }
    }

    /// <summary>
    /// Result 0 passes the message at [1]. Result 1 passes the tank id at [1] and the driver ids at
    /// [2] to Pre, then to On.
    /// </summary>
    private void Socket_SetDriverDesignate(string value)
    {
        object[] objs = ReadArray(value);
        if (objs == null || objs.Length < 2)
        {
            return;
        }
        int result = Utility.ConvertToInt32(objs[0], 0);
        if (result == 0)
        {
            if (OnSetDriverDesignate != null)
            {
                OnSetDriverDesignate(result, null, null, Utility.ConvertToString(objs[1], string.Empty));
            }
        }
        else if (result == 1)
        {
            string tankId = Utility.ConvertToString(objs[1], string.Empty);
            // A missing [2], or one that is not a string array, becomes an empty list rather than
            // null.
            List<string> driverIds = new List<string>(objs[2] as string[] ?? new string[0]);
            if (PreSetDriverDesignate != null)
            {
                PreSetDriverDesignate(tankId, driverIds);
            }
            if (OnSetDriverDesignate != null)
            {
                OnSetDriverDesignate(result, tankId, driverIds, null);
            }
        }
    }

    /// <summary>
    /// Any nonzero result counts as success. [1] is the driver info handed to
    /// PreSetGrowLevelDriver, and OnGrowLevelDriver listeners get the code with no message.
    /// </summary>
    private void Socket_GrowLevelDriver(string value)
    {
        object[] objs = ReadArray(value);
        if (objs == null || objs.Length < 2)
        {
            return;
        }
        int result = Utility.ConvertToInt32(objs[0], 0);
        if (result == 0)
        {
            if (OnGrowLevelDriver != null)
            {
                OnGrowLevelDriver(result, Utility.ConvertToString(objs[1], string.Empty));
            }
        }
        else
        {
            Dictionary<string, object> info = objs[1] as Dictionary<string, object>;
            if (PreSetGrowLevelDriver != null)
            {
                PreSetGrowLevelDriver(info);
            }
            if (OnGrowLevelDriver != null)
            {
                OnGrowLevelDriver(result, null);
            }
        }
    }

    /// <summary>
    /// [1] is read twice: as the new space count and as text. On success the count updates
    /// SessionInfo. Example: [1, 40] raises (1, 40, "40").
    /// </summary>
    private void Socket_BuyDriverSpace(string value)
    {
        object[] objs = ReadArray(value);
        if (objs == null)
        {
            return;
        }
        int result = Utility.ConvertToInt32(objs[0], 0);
        int space = Utility.ConvertToInt32(objs[1], 0);
        string message = Utility.ConvertToString(objs[1], string.Empty);
        if (result == 1)
        {
            mSessionInfo.UpdateDriverSpace(space);
        }
        if (OnBuyDriverSpace != null)
        {
            OnBuyDriverSpace(result, space, message);
        }
    }

    /// <summary>
    /// The lock state is true only when an optional [2] is 1. A two-entry reply reports it as
    /// false.
    /// </summary>
    private void Socket_LockDriver(string value)
    {
        object[] objs = ReadArray(value);
        if (objs == null)
        {
            return;
        }
        int result = Utility.ConvertToInt32(objs[0], 0);
        string driverId = Utility.ConvertToString(objs[1], string.Empty);
        bool locked = objs.Length > 2 && Utility.ConvertToInt32(objs[2], 0) == 1;
        if (OnLockDriver != null)
        {
            OnLockDriver(result, driverId, locked);
        }
    }

    /// <summary>
    /// Result 0 passes the error at [1]. Any other result reuses PreSetGrowLevelDriver with the
    /// driver info at [2], then raises PreDriverCombine with the ids at [1], then OnDriverCombine
    /// with the optional rate at [3], which is 0 when absent.
    /// </summary>
    private void Socket_DriverCombine(string value)
    {
        object[] objs = ReadArray(value);
        if (objs == null)
        {
            return;
        }
        int result = Utility.ConvertToInt32(objs[0], 0);
        if (result == 0)
        {
            string errMsg = Utility.ConvertToString(objs[1], string.Empty);
            if (OnDriverCombine != null)
            {
                OnDriverCombine(result, null, errMsg, 0f);
            }
            return;
        }

        string[] ids = objs[1] as string[];
        List<string> driverIds = new List<string>();
        for (int i = 0; i < ids.Length; i++)
        {
            driverIds.Add(ids[i]);
        }
        Dictionary<string, object> info = objs[2] as Dictionary<string, object>;
        float rate = 0f;
        if (objs.Length > 3)
        {
            rate = Utility.ConvertToFloat(objs[3], 0f);
        }
        if (PreSetGrowLevelDriver != null)
        {
            PreSetGrowLevelDriver(info);
        }
        if (PreDriverCombine != null)
        {
            PreDriverCombine(driverIds);
        }
        if (OnDriverCombine != null)
        {
            OnDriverCombine(result, driverIds, null, rate);
        }
    }

    /// <summary>
    /// Any nonzero result counts as success, and the ids at [1] are copied into a list.
    /// </summary>
    private void Socket_GetOwnDriverID(string value)
    {
        object[] objs = ReadArray(value);
        if (objs == null)
        {
            return;
        }
        int result = Utility.ConvertToInt32(objs[0], 0);
        if (result == 0)
        {
            string errMsg = Utility.ConvertToString(objs[1], string.Empty);
            if (OnGetOwnDriverID != null)
            {
                OnGetOwnDriverID(result, null, errMsg);
            }
        }
        else
        {
            List<string> driverIds = new List<string>(objs[1] as string[]);
            if (OnGetOwnDriverID != null)
            {
                OnGetOwnDriverID(result, driverIds, null);
            }
        }
    }

    /// <summary>
    /// Result 0 passes the optional message. Every other code passes [1] untouched as the legion
    /// data.
    /// </summary>
    private void Socket_GetLegionInfo(string value)
    {
        if (OnGetLegionInfo == null)
        {
            return;
        }
        object[] objs = ReadArray(value);
        if (objs == null)
        {
            return;
        }
        int result = Utility.ConvertToInt32(objs[0], 0);
        if (result == 0)
        {
            OnGetLegionInfo(result, objs.Length > 1 ? Utility.ConvertToString(objs[1], string.Empty) : string.Empty, null);
        }
        else
        {
            OnGetLegionInfo(result, null, objs[1]);
        }
    }

    /// <summary>
    /// Needs two entries. Success passes [1] as data, and failure passes it as text.
    /// </summary>
    private void Socket_CreateLegion(string value)
    {
        if (OnCreateLegion == null)
        {
            return;
        }
        object[] objs = ReadArray(value);
        if (objs == null || objs.Length < 2)
        {
            return;
        }
        int result = Utility.ConvertToInt32(objs[0], 0);
        if (result == 1)
        {
            OnCreateLegion(result, objs[1], null);
        }
        else
        {
            OnCreateLegion(result, null, Utility.ConvertToString(objs[1], string.Empty));
        }
    }

    /// <summary>
    /// Success passes the name at [1] and the tag at [2]. Failure passes only the message at [1].
    /// </summary>
    private void Socket_EditLegionNameAndTag(string value)
    {
        if (OnEditLegionNameAndTag == null)
        {
            return;
        }
        object[] objs = ReadArray(value);
        if (objs == null || objs.Length < 2)
        {
            return;
        }
        int result = Utility.ConvertToInt32(objs[0], 0);
        if (result == 1)
        {
            OnEditLegionNameAndTag(result, Utility.ConvertToString(objs[1], string.Empty), Utility.ConvertToString(objs[2], string.Empty), null);
        }
        else
        {
            OnEditLegionNameAndTag(result, null, null, Utility.ConvertToString(objs[1], string.Empty));
        }
    }

    /// <summary>
    /// Success passes the type at [1], defaulting to 1, and the info text at [2]. Failure passes
    /// type 1 with the message at [1].
    /// </summary>
    private void Socket_EditLegionTypeAndInfo(string value)
    {
        if (OnEditLegionTypeAndInfo == null)
        {
            return;
        }
        object[] objs = ReadArray(value);
        if (objs == null || objs.Length < 2)
        {
            return;
        }
        int result = Utility.ConvertToInt32(objs[0], 0);
        if (result == 1)
        {
            OnEditLegionTypeAndInfo(result, Utility.ConvertToInt32(objs[1], 1), Utility.ConvertToString(objs[2], string.Empty), null);
        }
        else
        {
            OnEditLegionTypeAndInfo(result, 1, null, Utility.ConvertToString(objs[1], string.Empty));
        }
    }

    /// <summary>
    /// Needs three entries: the result, the action and the account. The error at [3] is optional
    /// and null when absent.
    /// </summary>
    private void Socket_ApplyLegion(string value)
    {
        if (OnApplyLegion == null)
        {
            return;
        }
        object[] objs = ReadArray(value);
        if (objs == null || objs.Length < 3)
        {
            return;
        }
        int result = Utility.ConvertToInt32(objs[0], 0);
        int action = Utility.ConvertToInt32(objs[1], 0);
        string account = Utility.ConvertToString(objs[2], string.Empty);
        string errMsg = objs.Length > 3 ? Utility.ConvertToString(objs[3], null) : null;
        OnApplyLegion(result, action, account, errMsg);
    }

    /// <summary>
    /// Success carries, in order, the keyword [1], offset [2], total [3] and rows [4]. Failure
    /// passes only the message at [1].
    /// </summary>
    private void Socket_SearchLegion(string value)
    {
        if (OnSearchLegion == null)
        {
            return;
        }
        object[] objs = ReadArray(value);
        if (objs == null || objs.Length < 2)
        {
            return;
        }
        int result = Utility.ConvertToInt32(objs[0], 0);
        if (result == 1)
        {
            OnSearchLegion(result, Utility.ConvertToString(objs[1], string.Empty), Utility.ConvertToInt32(objs[2], 0), Utility.ConvertToInt32(objs[3], 0), objs[4] as object[], null);
        }
        else
        {
            OnSearchLegion(result, null, 0, 0, null, Utility.ConvertToString(objs[1], string.Empty));
        }
    }

    /// <summary>
    /// Success passes the integer at [1], defaulting to 1, and the rows at [2]. Failure passes 1
    /// and the message at [1].
    /// </summary>
    private void Socket_RecommendLegion(string value)
    {
        if (OnRecommendLegion == null)
        {
            return;
        }
        object[] objs = ReadArray(value);
        if (objs == null || objs.Length < 2)
        {
            return;
        }
        int result = Utility.ConvertToInt32(objs[0], 0);
        if (result == 1)
        {
            OnRecommendLegion(result, Utility.ConvertToInt32(objs[1], 1), objs[2] as object[], null);
        }
        else
        {
            OnRecommendLegion(result, 1, null, Utility.ConvertToString(objs[1], string.Empty));
        }
    }

    /// <summary>
    /// Success passes [1] as the legion data; failure passes it as text.
    /// </summary>
    private void Socket_GetLegionById(string value)
    {
        if (OnGetLegionById == null)
        {
            return;
        }
        object[] objs = ReadArray(value);
        if (objs == null || objs.Length < 2)
        {
            return;
        }
        int result = Utility.ConvertToInt32(objs[0], 0);
        if (result == 1)
        {
            OnGetLegionById(result, objs[1], null);
        }
        else
        {
            OnGetLegionById(result, null, Utility.ConvertToString(objs[1], string.Empty));
        }
    }

    /// <summary>
    /// The message at [1] is optional and null when absent.
    /// </summary>
    private void Socket_CancelLegionApply(string value)
    {
        if (OnCancelLegionApply == null)
        {
            return;
        }
        object[] objs = ReadArray(value);
        if (objs == null || objs.Length < 1)
        {
            return;
        }
        OnCancelLegionApply(Utility.ConvertToInt32(objs[0], 0), objs.Length > 1 ? Utility.ConvertToString(objs[1], null) : null);
    }

    /// <summary>
    /// Success passes the account at [1] and the position at [2], defaulting to 3. Failure passes
    /// position 0 with the message at [1].
    /// </summary>
    private void Socket_LegionPersonnelChanges(string value)
    {
        if (OnLegionPersonnelChanges == null)
        {
            return;
        }
        object[] objs = ReadArray(value);
        if (objs == null || objs.Length < 2)
        {
            return;
        }
        int result = Utility.ConvertToInt32(objs[0], 0);
        if (result == 1)
        {
            OnLegionPersonnelChanges(result, Utility.ConvertToString(objs[1], string.Empty), Utility.ConvertToInt32(objs[2], 3), null);
        }
        else
        {
            OnLegionPersonnelChanges(result, null, 0, Utility.ConvertToString(objs[1], string.Empty));
        }
    }

    /// <summary>
    /// Only result 1 raises the event, passing [1] untouched. The explain and show-message handlers
    /// below work the same way.
    /// </summary>
    private void Socket_LegionRankContent(string value)
    {
        if (OnLegionRankContent == null)
        {
            return;
        }
        object[] objs = ReadArray(value);
        if (objs != null && Utility.ConvertToInt32(objs[0], 0) == 1)
        {
            OnLegionRankContent(objs[1]);
        }
    }

    private void Socket_LegionRankExplainContent(string value)
    {
        if (OnLegionRankExplain == null)
        {
            return;
        }
        object[] objs = ReadArray(value);
        if (objs != null && Utility.ConvertToInt32(objs[0], 0) == 1)
        {
            OnLegionRankExplain(objs[1]);
        }
    }

    private void Socket_LegionRankShowMessage(string value)
    {
        if (OnLegionRankShowMessage == null)
        {
            return;
        }
        object[] objs = ReadArray(value);
        if (objs != null && Utility.ConvertToInt32(objs[0], 0) == 1)
        {
            OnLegionRankShowMessage(objs[1]);
        }
    }

    /// <summary>
    /// Payload is [channel, message, content]. World (0) and legion (1) messages carry content at
    /// index 2; an error (-1) has none, its ChatVO is built with null content and never buffered.
    /// </summary>
    private void Socket_Channel(string value)
    {
        // hasContent is true for any channel of 0 or higher, so such a reply must carry [2].
        object[] objs = ReadArray(value);
        if (objs == null)
        {
            return;
        }
        int channel = Utility.ConvertToInt32(objs[0], 0);
        bool hasContent = channel >= 0;
        string message = Utility.ConvertToString(objs[1], string.Empty);
        ChatVO chat = hasContent ? new ChatVO(channel, message, objs[2]) : new ChatVO(channel, message, null);

        // Only the world and legion channels are buffered in per-channel lists. Other channel
        // values skip every list here.
        switch (chat.ChatChannel)
        {
            case Channel.World:
                // Team invites from other players set the invite notification and go to
                // InviteChatList. The player's own invites go to neither world list.
                if (chat.ChatCmdKey == ChatVO.CmdKey.TeamInvite)
                {
                    if (chat.NickName != SessionInfo.Nickname)
                    {
                        Instance.SessionInfo.InviteChatNotification = true;
                        AddChannelList(ref InviteChatList, chat);
                    }
                }
                else
                {
                    AddChannelList(ref WorldChatList, chat);
                }
                break;
            case Channel.Legion:
                // The legion notification is set for others' team invites and for any apply, leave
                // or join line, the player's own included. The line is handed to LegionChatList in
                // every case, though AddChannelList drops the player's own command lines.
                if ((chat.NickName != SessionInfo.Nickname && chat.ChatCmdKey == ChatVO.CmdKey.TeamInvite)
                    || chat.ChatCmdKey == ChatVO.CmdKey.Apply
                    || chat.ChatCmdKey == ChatVO.CmdKey.Leave
                    || chat.ChatCmdKey == ChatVO.CmdKey.Join)
                {
                    Instance.SessionInfo.LegionChatNotification = true;
                }
                AddChannelList(ref LegionChatList, chat);
                break;
        }

        // With a listener the message goes only to it. Without one, messages with content are kept
        // in ChatList for a later reader.
        if (OnChannelInfo != null)
        {
            OnChannelInfo(chat);
        }
        else if (hasContent)
        {
            mChatlist.Add(chat);
        }
    }

    /// <summary>
    /// [1] or [0, error]: the answer to an invite or block sent by name from a chat line.
    /// </summary>
    private void Socket_InviteFriendByName(string value)
    {
        RaiseResultMessage(value, OnInviteFriendByName);
    }

    private void Socket_AddIgnoreByName(string value)
    {
        RaiseResultMessage(value, OnAddIgnoreByName);
    }

    /// <summary>
    /// Command lines (team invite, apply, join, leave) from the player are ignored. A newer command
    /// line from a nickname replaces that nickname's earlier command line, so each sender keeps at
    /// most one.
    /// </summary>
    private void AddChannelList(ref List<ChatVO> list, ChatVO vo)
    {
        if (list == null)
        {
            return;
        }
        if (vo.ChatCmdKey == ChatVO.CmdKey.TeamInvite || vo.ChatCmdKey == ChatVO.CmdKey.Apply
            || vo.ChatCmdKey == ChatVO.CmdKey.Join || vo.ChatCmdKey == ChatVO.CmdKey.Leave)
        {
            if (vo.NickName == Instance.SessionInfo.Nickname)
            {
                return;
            }
            ChatVO previous = list.Find(c =>
                (c.ChatCmdKey == ChatVO.CmdKey.TeamInvite || c.ChatCmdKey == ChatVO.CmdKey.Apply
                 || c.ChatCmdKey == ChatVO.CmdKey.Join || c.ChatCmdKey == ChatVO.CmdKey.Leave)
                && c.NickName == vo.NickName);
            if (previous != null)
            {
                list.Remove(previous);
            }
        }
        // Entries are appended while there are 50 or fewer, so the count stops at 51. After that,
        // each new entry overwrites index 0, which after each sort holds the smallest Time, and
        // the list is sorted by Time again.
        if (list.Count > 50)
        {
            list[0] = vo;
            list.Sort((x, y) => x.Time.CompareTo(y.Time));
        }
        else
        {
            list.Add(vo);
        }
    }

    /// <summary>
    /// Result 0 carries only an error, result 1 only a message, and result 2 a message at [1] plus
    /// an error at [2]. Other codes pass two empty strings.
    /// </summary>
    private void Socket_CheckLegionApply(string value)
    {
        if (OnCheckLegionApply == null)
        {
            return;
        }
        object[] objs = ReadArray(value);
        if (objs == null)
        {
            return;
        }
        int result = Utility.ConvertToInt32(objs[0], 0);
        string message = string.Empty;
        string errMsg = string.Empty;
        switch (result)
        {
            case 0:
                errMsg = Utility.ConvertToString(objs[1], string.Empty);
                break;
            case 1:
                message = Utility.ConvertToString(objs[1], string.Empty);
                break;
            case 2:
                message = Utility.ConvertToString(objs[1], string.Empty);
                errMsg = Utility.ConvertToString(objs[2], string.Empty);
                break;
        }
        OnCheckLegionApply(result, message, errMsg);
    }

    /// <summary>
    /// The text at [1] is optional and empty when absent.
    /// </summary>
    private void Socket_BattleInvite(string value)
    {
        if (OnBattleInvite == null)
        {
            return;
        }
        object[] objs = ReadArray(value);
        if (objs == null)
        {
            return;
        }
        OnBattleInvite(Utility.ConvertToInt32(objs[0], 0), Utility.ConvertToString(objs.Length > 1 ? objs[1] : string.Empty, string.Empty));
    }

    /// <summary>
    /// A null payload becomes an empty list, so OnLobbyBannerResult fires for every reply.
    /// </summary>
    private void Socket_LobbyBanner(string value)
    {
        object[] objs = ReadArray(value);
        List<object> banners = objs != null ? objs.ToList() : new List<object>();
        if (OnLobbyBannerResult != null)
        {
            OnLobbyBannerResult(banners);
        }
    }

    /// <summary>
    /// The prompts come from [0]. When no listener exists yet, they are kept in Job.PromptData
    /// instead; when a listener exists, Job.PromptData is left untouched.
    /// </summary>
    private void Socket_ShowLobbyPrompt(string value)
    {
        object[] objs = ReadArray(value);
        if (objs.Length == 0)
        {
            return;
        }
        List<Prompt> prompts = Prompt.Parse(objs[0] as object[]);
        if (OnShowLobbyPrompt != null)
        {
            OnShowLobbyPrompt(prompts);
        }
        else
        {
            Job.PromptData = prompts;
        }
    }

    /// <summary>
    /// Unlike show_lobby_prompt, the whole array is parsed as the prompt list.
    /// </summary>
    private void Socket_UpdateLobbyPrompt(string value)
    {
        object[] objs = ReadArray(value);
        List<Prompt> prompts = Prompt.Parse(objs);
        if (OnUpdateLobbyPrompt != null)
        {
            OnUpdateLobbyPrompt(prompts);
        }
    }

    /// <summary>
    /// The whole array, as a list, becomes the RecruitData.
    /// </summary>
    private void Socket_UpdateRecruitInfo(string value)
    {
        object[] objs = ReadArray(value);
        if (objs.Length == 0)
        {
            return;
        }
        if (OnUpdateRecruitData != null)
        {
            OnUpdateRecruitData(new RecruitData(objs.ToList()));
        }
    }

    /// <summary>
    /// A first element that does not convert counts as done, because the default is 1. When not
    /// done, the questionnaire id comes from [1] and the message from [2].
    /// </summary>
    private void Socket_CheckUsualQuestionare(string value)
    {
        object[] objs = ReadArray(value);
        bool done = Utility.ConvertToInt32(objs[0], 1) == 1;
        if (done)
        {
            if (OnCheckUsualQuestionare != null)
            {
                OnCheckUsualQuestionare(true, 0, string.Empty);
            }
        }
        else
        {
            int questionareId = Utility.ConvertToInt32(objs[1], 0);
            string message = Utility.ConvertToString(objs[2], string.Empty);
            if (OnCheckUsualQuestionare != null)
            {
                OnCheckUsualQuestionare(false, questionareId, message);
            }
        }
    }

    /// <summary>
    /// The same default of 1 treats an unreadable result as success, and only failure reads the
    /// error at [1].
    /// </summary>
    private void Socket_UpdateUsualQuestionare(string value)
    {
        object[] objs = ReadArray(value);
        if (objs.Length == 0)
        {
            return;
        }
        bool success = Utility.ConvertToInt32(objs[0], 1) == 1;
        string errMsg = string.Empty;
        if (!success)
        {
            errMsg = Utility.ConvertToString(objs[1], string.Empty);
        }
        if (OnUpdateUsualQuestionare != null)
        {
            OnUpdateUsualQuestionare(success, errMsg);
        }
    }

    /// <summary>
    /// Exactly one entry is expected: the site text. Any other length raises nothing.
    /// </summary>
    private void Socket_UsualQuestionareWebsite(string value)
    {
        object[] objs = ReadArray(value);
        if (objs.Length != 1)
        {
            return;
        }
        string website = Utility.ConvertToString(objs[0], string.Empty);
        if (OnUsualQuestionareWebsite != null)
        {
            OnUsualQuestionareWebsite(website);
        }
    }

    /// <summary>
    /// Codes 0 and 2 carry a message at [1], and other codes pass an empty one.
    /// </summary>
    private void Socket_CheckDriverFull(string value)
    {
        object[] objs = ReadArray(value);
        if (objs == null)
        {
            return;
        }
        int result = Utility.ConvertToInt32(objs[0], 0);
        string message = string.Empty;
        if (result == 0 || result == 2)
        {
            message = Utility.ConvertToString(objs[1], string.Empty);
        }
        if (OnDriverFullCheck != null)
        {
            OnDriverFullCheck(result, message);
        }
    }

    /// <summary>
    /// Exactly one entry is expected, read as an object. It is null when the entry is something
    /// else.
    /// </summary>
    private void Socket_CmdLockLv(string value)
    {
        object[] objs = ReadArray(value);
        if (objs == null || objs.Length != 1)
        {
            return;
        }
        if (OnCmdLockLv != null)
        {
            OnCmdLockLv(objs[0] as Dictionary<string, object>);
        }
    }

    /// <summary>
    /// Each notification flag is set to whether its key appears in [1], so any key the list leaves
    /// out is cleared. Example: ["x", ["mail"]] turns on only MailboxNotification, and a reply
    /// without [1] clears all seven flags.
    /// </summary>
    private void Socket_ExclamationPrompt(string value)
    {
        object[] objs = ReadArray(value);
        if (objs == null)
        {
            return;
        }
        string[] prompts = null;
        if (objs.Length > 1)
        {
            prompts = objs[1] as string[];
        }
        if (prompts == null)
        {
            prompts = new string[0];
        }
        if (mSessionInfo != null)
        {
            mSessionInfo.AchievementNotification = Array.Exists(prompts, m => m == "achievement_mission");
            mSessionInfo.ActivityNotification = Array.Exists(prompts, m => m == "activity_mission");
            mSessionInfo.RandomMissionNotification = Array.Exists(prompts, m => m == "day_mission");
            mSessionInfo.LegionNotification = Array.Exists(prompts, m => m == "legion_mission");
            mSessionInfo.FriendInviteNotification = Array.Exists(prompts, m => m == "friend_invite");
            mSessionInfo.MailboxNotification = Array.Exists(prompts, m => m == "mail");
            mSessionInfo.DefenseReportNotification = Array.Exists(prompts, m => m == "loot_defense_report");
        }
        if (OnExclamationPrompt != null)
        {
            OnExclamationPrompt(prompts);
        }
    }

    /// <summary>
    /// IndexExistCheck lets a short reply count its missing flags as false. The petty event fires
    /// before the newbie event, which receives both flags.
    /// </summary>
    private void Socket_GiftpackInfo(string value)
    {
        object[] objs = ReadArray(value);
        if (objs == null)
        {
            return;
        }
        bool pettyGiftpack = false;
        bool newbieGiftpack = false;
        if (Utility.IndexExistCheck(objs, 0))
        {
            newbieGiftpack = Utility.ConvertToInt32(objs[0], 0) == 1;
        }
        if (Utility.IndexExistCheck(objs, 1))
        {
            pettyGiftpack = Utility.ConvertToInt32(objs[1], 0) == 1;
        }
        if (OnNewbiePettyGiftpack != null)
        {
            OnNewbiePettyGiftpack(pettyGiftpack);
        }
        if (OnNewbieGiftpack != null)
        {
            OnNewbieGiftpack(newbieGiftpack, pettyGiftpack);
        }
    }

    /// <summary>
    /// Missing elements leave the result at 0 and the message empty.
    /// </summary>
    private void Socket_CoinGiftPack(string value)
    {
        object[] objs = ReadArray(value);
        if (objs == null)
        {
            return;
        }
        int result = 0;
        string message = string.Empty;
        if (Utility.IndexExistCheck(objs, 0))
        {
            result = Utility.ConvertToInt32(objs[0], 0);
        }
        if (Utility.IndexExistCheck(objs, 1))
        {
            message = Utility.ConvertToString(objs[1], string.Empty);
        }
        if (OnCoinGiftpack != null)
        {
            OnCoinGiftpack(result, message);
        }
    }

    /// <summary>
    /// The whole non-empty array is passed on as a list.
    /// </summary>
    private void Socket_StoreHouseInfo(string value)
    {
        object[] objs = ReadArray(value);
        if (objs == null || objs.Length == 0)
        {
            return;
        }
        if (OnStoreHouseInfo != null)
        {
            OnStoreHouseInfo(new List<object>(objs));
        }
    }

    /// <summary>
    /// Needs two entries. Success reads the item id at [1] and the count at [2] and raises Pre,
    /// then On. Failure passes the message at [1].
    /// </summary>
    private void Socket_StoreHouseSellItem(string value)
    {
        object[] objs = ReadArray(value);
        if (objs == null || objs.Length < 2)
        {
            return;
        }
        int result = Utility.ConvertToInt32(objs[0], 0);
        if (result == 1)
        {
            string itemId = Utility.ConvertToString(objs[1], string.Empty);
            int count = Utility.ConvertToInt32(objs[2], 0);
            if (PreUpdateOnSellItem != null)
            {
                PreUpdateOnSellItem(itemId, count, null);
            }
            if (OnStoreHouseSellItem != null)
            {
                OnStoreHouseSellItem(result, itemId, count, null);
            }
        }
        else
        {
            string errMsg = Utility.ConvertToString(objs[1], string.Empty);
            if (OnStoreHouseSellItem != null)
            {
                OnStoreHouseSellItem(result, null, 0, errMsg);
            }
        }
    }

    private void Socket_UseItem(string value)
    {
        ReadArray(value);
    }

    /// <summary>
    /// Exactly four entries are expected, and any other length raises nothing.
    /// </summary>
    private void Socket_StoreHouseGetItem(string value)
    {
        object[] objs = ReadArray(value);
        if (objs == null || objs.Length != 4)
        {
            return;
        }
        if (OnStoreHouseGetItem != null)
        {
            OnStoreHouseGetItem(new List<object>(objs));
        }
    }

    /// <summary>
    /// Any non-null array is passed on as a list, even an empty one.
    /// </summary>
    private void Socket_StoreHouseCheckExpire(string value)
    {
        object[] objs = ReadArray(value);
        if (objs == null)
        {
            return;
        }
        if (OnStoreHouseCheckExpire != null)
        {
            OnStoreHouseCheckExpire(new List<object>(objs));
        }
    }

    /// <summary>
    /// Exactly two entries are expected. A first value of 0 is reported as expired and any other
    /// value as usable, with [1] as the message.
    /// </summary>
    private void Socket_ItemCheckCanUse(string value)
    {
        object[] objs = ReadArray(value);
        if (objs == null || objs.Length != 2)
        {
            return;
        }
        if (OnItemCheckExpire != null)
        {
            bool expired = Utility.ConvertToInt32(objs[0], 0) == 0;
            string message = Utility.ConvertToString(objs[1], string.Empty);
            OnItemCheckExpire(expired, message);
        }
    }

    /// <summary>
    /// Only [0], the step number, is passed on.
    /// </summary>
    private void Socket_GetTeachStep(string value)
    {
        object[] objs = ReadArray(value);
        if (objs == null)
        {
            return;
        }
        int step = Utility.ConvertToInt32(objs[0], 0);
        if (OnTeachStep != null)
        {
            OnTeachStep(step);
        }
    }

    private void Socket_FinishTeachStep(string value)
    {
        ReadArray(value);
    }

    /// <summary>
    /// Exactly two entries are expected. Listeners always get an array, which is empty on failure
    /// or when [1] is not an array of objects.
    /// </summary>
    private void Socket_NewRoleLvGiftInfo(string value)
    {
        object[] objs = ReadArray(value);
        if (objs == null || objs.Length != 2)
        {
            return;
        }
        int result = Utility.ConvertToInt32(objs[0], 0);
        if (OnNewRoleLvGiftInfo == null)
        {
            return;
        }
        if (result == 1)
        {
            OnNewRoleLvGiftInfo(objs[1] as Dictionary<string, object>[] ?? new Dictionary<string, object>[0]);
        }
        else
        {
            OnNewRoleLvGiftInfo(new Dictionary<string, object>[0]);
        }
    }

    /// <summary>
    /// Success passes no message, and failure passes [1].
    /// </summary>
    private void Socket_NewRoleLvGiftGet(string value)
    {
        object[] objs = ReadArray(value);
        if (objs == null || OnNewRoleLvGiftGet == null)
        {
            return;
        }
        bool success = Utility.ConvertToInt32(objs[0], 0) == 1;
        if (success)
        {
            OnNewRoleLvGiftGet(true, null);
        }
        else
        {
            OnNewRoleLvGiftGet(false, Utility.ConvertToString(objs[1], string.Empty));
        }
    }

    /// <summary>
    /// Non-1 results give an empty dictionary. Result 1 passes [1] as a dictionary, which is null
    /// when it is not one.
    /// </summary>
    public void Socket_NewRoleLoginGiftInfo(string value)
    {
        object[] objs = ReadArray(value);
        if (objs == null)
        {
            return;
        }
        int result = Utility.ConvertToInt32(objs[0], 0);
        if (OnNewRoleLoginRewardInfo == null)
        {
            return;
        }
        if (result == 1)
        {
            OnNewRoleLoginRewardInfo(objs[1] as Dictionary<string, object>);
        }
        else
        {
            OnNewRoleLoginRewardInfo(new Dictionary<string, object>());
        }
    }

    /// <summary>
    /// Same shape as new_role_lv_gift_get: success passes no message, and failure passes [1].
    /// </summary>
    public void Socket_NewRoleLoginRewardGet(string value)
    {
        object[] objs = ReadArray(value);
        if (objs == null || OnNewRoleLoginRewardGet == null)
        {
            return;
        }
        bool success = Utility.ConvertToInt32(objs[0], 0) == 1;
        if (success)
        {
            OnNewRoleLoginRewardGet(true, null);
        }
        else
        {
            OnNewRoleLoginRewardGet(false, Utility.ConvertToString(objs[1], string.Empty));
        }
    }

    /// <summary>
    /// The expiry value is stored in SessionInfo before listeners hear it.
    /// </summary>
    public void Socket_CurrentVipExpire(string value)
    {
        object[] objs = ReadArray(value);
        if (objs == null || objs.Length == 0)
        {
            return;
        }
        int expire = Utility.ConvertToInt32(objs[0], 0);
        if (mSessionInfo != null)
        {
            mSessionInfo.SetVipExpire(expire);
        }
        if (OnCurrentVipExpire != null)
        {
            OnCurrentVipExpire(expire);
        }
    }

    /// <summary>
    /// Needs result 1 and [1] as a string array of at least two values. Both values are converted
    /// to ints and stored as SessionInfo's minimum upgrade costs. Otherwise nothing changes and no
    /// event fires.
    /// </summary>
    public void Socket_NextStrengthenPrompt(string value)
    {
        object[] objs = ReadArray(value);
        if (objs == null || objs.Length == 0)
        {
            return;
        }
        if (Utility.ConvertToInt32(objs[0], 0) != 1)
        {
            return;
        }
        string[] costs = objs[1] as string[];
        if (costs != null && costs.Length > 1)
        {
            int first = Utility.ConvertToInt32(costs[0], 0);
            int second = Utility.ConvertToInt32(costs[1], 0);
            mSessionInfo.SetUpgradeMinCost(first, second);
            if (OnNextStrengthenPrompt != null)
            {
                OnNextStrengthenPrompt();
            }
        }
    }

    /// <summary>
    /// Only success raises the event, and a failed reply is silent.
    /// </summary>
    public void Socket_ExpBattleInfo(string value)
    {
        object[] objs = ReadArray(value);
        if (objs == null || objs.Length == 0)
        {
            return;
        }
        bool success = Utility.ConvertToInt32(objs[0], 0) == 1;
        if (success && OnExpBattleInfo != null)
        {
            OnExpBattleInfo(true, objs[1] as Dictionary<string, object>);
        }
    }

    /// <summary>
    /// [0] is passed as a string array, which is null when it has another type.
    /// </summary>
    public void Socket_LobbyBattleOpen(string value)
    {
        object[] objs = ReadArray(value);
        if (objs == null || objs.Length == 0)
        {
            return;
        }
        if (objs[0] != null && OnLobbyBattleOpen != null)
        {
            OnLobbyBattleOpen(objs[0] as string[]);
        }
    }

    #region Community, guest binding, loot game

    // Community list replies are [1, [entries]] or [0, "message"]; a failure hands out null, which
    // keeps CommunityData's list.
    private static List<object> ReadResultList(string value)
    {
        // A success whose [1] is missing gives an empty list, not null.
        object[] objs = ReadArray(value);
        return Utility.GetIntValue(objs, 0, 0) == 1 ? Utility.GetListValue(objs, 1, new List<object>()) : null;
    }

    /// <summary>
    /// Both events receive the same list object, so changes a Pre subscriber makes are visible to
    /// the On subscribers. The other three list handlers below work the same way.
    /// </summary>
    private void Socket_FriendList(string value)
    {
        List<object> list = ReadResultList(value);
        if (PreFriendList != null)
        {
            PreFriendList(list);
        }
        if (OnFriendList != null)
        {
            OnFriendList(list);
        }
    }

    private void Socket_InviteFriendList(string value)
    {
        List<object> list = ReadResultList(value);
        if (PreInviteFriendList != null)
        {
            PreInviteFriendList(list);
        }
        if (OnInviteFriendList != null)
        {
            OnInviteFriendList(list);
        }
    }

    private void Socket_IgnoreList(string value)
    {
        List<object> list = ReadResultList(value);
        if (PreIgnoreList != null)
        {
            PreIgnoreList(list);
        }
        if (OnIgnoreList != null)
        {
            OnIgnoreList(list);
        }
    }

    private void Socket_MailList(string value)
    {
        List<object> list = ReadResultList(value);
        if (PreMailList != null)
        {
            PreMailList(list);
        }
        if (OnMailList != null)
        {
            OnMailList(list);
        }
    }

    // Replies about one player or mail: [1, "id"] or [0, "id", "message"]. The Pre event runs only
    // on success.
    private static void RaiseIdResult(string value, System.Action<string> pre, System.Action<int, string, string> on)
    {
        // Example: [1, "p1"] raises pre("p1") then on(1, "p1", ""), while [0, "p1", "full"] skips
        // pre and raises on(0, "p1", "full").
        object[] objs = ReadArray(value);
        if (objs == null || objs.Length == 0)
        {
            return;
        }
        int result = Utility.GetIntValue(objs, 0, 0);
        string id = Utility.GetStringValue(objs, 1, string.Empty);
        if (result == 1 && pre != null)
        {
            pre(id);
        }
        if (on != null)
        {
            on(result, id, Utility.GetStringValue(objs, 2, string.Empty));
        }
    }

    private void Socket_AcceptInviteFriend(string value)
    {
        RaiseIdResult(value, PreAcceptInviteFriend, OnAcceptInviteFriend);
    }

    private void Socket_RejectInviteFriend(string value)
    {
        RaiseIdResult(value, PreRejectInviteFriend, OnRejectInviteFriend);
    }

    private void Socket_DeleteFriend(string value)
    {
        RaiseIdResult(value, PreDeleteFriend, OnDeleteFriend);
    }

    private void Socket_DeleteIgnore(string value)
    {
        RaiseIdResult(value, PreDeleteIgnore, OnDeleteIgnore);
    }

    private void Socket_DeleteMail(string value)
    {
        RaiseIdResult(value, PreDeleteMail, OnDeleteMail);
    }

    // Replies of [result, "message"]: the message is the error text, or for set_msg the stored text.
    private static void RaiseResultMessage(string value, System.Action<int, string> on)
    {
        // Example: [0, "busy"] raises (0, "busy"), and [1] raises (1, "").
        object[] objs = ReadArray(value);
        if (objs == null || objs.Length == 0 || on == null)
        {
            return;
        }
        on(Utility.GetIntValue(objs, 0, 0), Utility.GetStringValue(objs, 1, string.Empty));
    }

    private void Socket_InviteFriend(string value)
    {
        RaiseResultMessage(value, OnInviteFriend);
    }

    private void Socket_AddIgnore(string value)
    {
        RaiseResultMessage(value, OnAddIgnore);
    }

    private void Socket_NewMail(string value)
    {
        RaiseResultMessage(value, OnNewMail);
    }

    private void Socket_LegionNewMail(string value)
    {
        RaiseResultMessage(value, OnLegionNewMail);
    }

    private void Socket_SetMsg(string value)
    {
        // The stored text becomes the player's message before the page hears of it.
        object[] objs = ReadArray(value);
        // The payload is parsed here and again in RaiseResultMessage. The win message changes only
        // on result 1, and only when SessionInfo exists.
        if (mSessionInfo != null && Utility.GetIntValue(objs, 0, 0) == 1)
        {
            mSessionInfo.SetWinMsg(Utility.GetStringValue(objs, 1, string.Empty));
        }
        RaiseResultMessage(value, OnSetMsg);
    }

    /// <summary>
    /// [1, {player}] or [1, {}] when nobody has that name. A failure also reaches the page as an
    /// empty dictionary, which it shows as "no player found".
    /// </summary>
    private void Socket_SearchPlayer(string value)
    {
        // Any result other than 1, or an unreadable reply, reaches the page as an empty
        // dictionary.
        object[] objs = ReadArray(value);
        if (OnSearchPlayer != null)
        {
            OnSearchPlayer(Utility.GetIntValue(objs, 0, 0) == 1 ? Utility.GetDictionaryValue(objs, 1, new Dictionary<string, object>()) : new Dictionary<string, object>());
        }
    }

    // Replies of [1, {data}] or [0, "message"].
    private static void RaiseResultDictionary(string value, System.Action<int, Dictionary<string, object>, string> on)
    {
        // A success whose [1] is missing or not an object hands listeners an empty dictionary.
        // Failure hands null plus the message.
        object[] objs = ReadArray(value);
        if (objs == null || objs.Length == 0 || on == null)
        {
            return;
        }
        int result = Utility.GetIntValue(objs, 0, 0);
        if (result == 1)
        {
            on(result, Utility.GetDictionaryValue(objs, 1, new Dictionary<string, object>()), string.Empty);
        }
        else
        {
            on(result, null, Utility.GetStringValue(objs, 1, string.Empty));
        }
    }

    private void Socket_MailContent(string value)
    {
        RaiseResultDictionary(value, OnMailContent);
    }

    private void Socket_LootGameStatus(string value)
    {
        RaiseResultDictionary(value, OnLootGameStatus);
    }

    private void Socket_LootPlayerDetail(string value)
    {
        RaiseResultDictionary(value, OnLootPlayerDetail);
    }

    /// <summary>[1, {"google": id, "facebook": id, "vk": id}] (an empty id is not linked) or [0, "message"].</summary>
    private void Socket_DoGuestIdInfo(string value)
    {
        object[] objs = ReadArray(value);
        if (objs == null || objs.Length == 0 || OnDoGuestIdInfo == null)
        {
            return;
        }
        // ids is null on failure. The message slot is empty on success and [1] on failure.
        int result = Utility.GetIntValue(objs, 0, 0);
        Dictionary<string, object> ids = result == 1 ? Utility.GetDictionaryValue(objs, 1) : null;
        OnDoGuestIdInfo(result, ids.GetStringValue("google", string.Empty), ids.GetStringValue("facebook", string.Empty),
            ids.GetStringValue("vk", string.Empty), result == 1 ? string.Empty : Utility.GetStringValue(objs, 1, string.Empty));
    }

    // [1, "type", "user id"] or [0, "type", "message"].
    private static void RaiseGuestIdResult(string value, System.Action<int, string, string, string> on)
    {
        // The third element is split by the result. Example: [1, "google", "u1"] raises (1,
        // "google", "u1", ""), while [0, "google", "err"] raises (0, "google", "", "err").
        object[] objs = ReadArray(value);
        if (objs == null || objs.Length == 0 || on == null)
        {
            return;
        }
        int result = Utility.GetIntValue(objs, 0, 0);
        string third = Utility.GetStringValue(objs, 2, string.Empty);
        on(result, Utility.GetStringValue(objs, 1, string.Empty), result == 1 ? third : string.Empty, result == 1 ? string.Empty : third);
    }

    private void Socket_DoGuestIdBind(string value)
    {
        RaiseGuestIdResult(value, OnDoGuestIdBind);
    }

    private void Socket_DoGuestIdSwitch(string value)
    {
        RaiseGuestIdResult(value, OnDoGuestIdSwitch);
    }

    /// <summary>[1, "type"] or [0, "type", "message"].</summary>
    private void Socket_DoGuestIdUnbind(string value)
    {
        // All three values are passed as they stand, with [2] empty on success.
        object[] objs = ReadArray(value);
        if (objs == null || objs.Length == 0 || OnDoGuestIdUnbind == null)
        {
            return;
        }
        OnDoGuestIdUnbind(Utility.GetIntValue(objs, 0, 0), Utility.GetStringValue(objs, 1, string.Empty), Utility.GetStringValue(objs, 2, string.Empty));
    }

    // Replies of [1, "id"] or [0, "message"]: the id or the message in one string.
    private void Socket_LootDriver(string value)
    {
        // Listeners tell the id from the message by the result.
        object[] objs = ReadArray(value);
        if (objs == null || objs.Length == 0 || OnLootDriver == null)
        {
            return;
        }
        OnLootDriver(Utility.GetIntValue(objs, 0, 0), Utility.GetStringValue(objs, 1, string.Empty));
    }

    // Replies of [1, type, [entries]] or [0, "message"].
    private static void RaiseTypedList(string value, System.Action<int, int, List<object>, string> on)
    {
        // Example: [1, 2, [a, b]] raises (1, 2, [a, b], ""), and [0, "busy"] raises (0, 0, null,
        // "busy").
        object[] objs = ReadArray(value);
        if (objs == null || objs.Length == 0 || on == null)
        {
            return;
        }
        int result = Utility.GetIntValue(objs, 0, 0);
        if (result == 1)
        {
            on(result, Utility.GetIntValue(objs, 1, 0), Utility.GetListValue(objs, 2, new List<object>()), string.Empty);
        }
        else
        {
            on(result, 0, null, Utility.GetStringValue(objs, 1, string.Empty));
        }
    }

    private void Socket_LootEnemyList(string value)
    {
        RaiseTypedList(value, OnLootEnemyList);
    }

    private void Socket_LootFriendList(string value)
    {
        RaiseTypedList(value, OnLootFriendList);
    }

    private void Socket_LootLog(string value)
    {
        RaiseTypedList(value, OnLootLog);
    }
    /// <summary>[1, crystal, [items]] or [0, "message"].</summary>
    private void Socket_LootStoreInfo(string value)
    {
        RaiseTypedList(value, OnLootStoreInfo);
    }

    /// <summary>[1, "friend muid" ("" = the system defender), defence seconds, "tank id"] or [0, "message"].</summary>
    private void Socket_LootDefFriend(string value)
    {
        // The four values are read by position whatever the result, so a failure reaches listeners
        // with its message in the second slot and 0 and empty after it.
        object[] objs = ReadArray(value);
        if (objs == null || objs.Length == 0 || OnLootDefFriend == null)
        {
            return;
        }
        OnLootDefFriend(Utility.GetIntValue(objs, 0, 0), Utility.GetStringValue(objs, 1, string.Empty),
            Utility.GetIntValue(objs, 2, 0), Utility.GetStringValue(objs, 3, string.Empty));
    }

    /// <summary>[1, current AP] or [0, "message"].</summary>
    private void Socket_LootBuyAP(string value)
    {
        // Example: [1, 7] raises (1, 7, ""), and [0, "no"] raises (0, 0, "no").
        object[] objs = ReadArray(value);
        if (objs == null || objs.Length == 0 || OnLootBuyAP == null)
        {
            return;
        }
        int result = Utility.GetIntValue(objs, 0, 0);
        OnLootBuyAP(result, result == 1 ? Utility.GetIntValue(objs, 1, 0) : 0, result == 1 ? string.Empty : Utility.GetStringValue(objs, 1, string.Empty));
    }

    // Replies of [1, "id"] or [0, "message"], raised as (result, id, message).
    private static void RaiseIdOrMessage(string value, System.Action<int, string, string> on)
    {
        // Example: [1, "r9"] raises (1, "r9", ""), and [0, "gone"] raises (0, "", "gone").
        object[] objs = ReadArray(value);
        if (objs == null || objs.Length == 0 || on == null)
        {
            return;
        }
        int result = Utility.GetIntValue(objs, 0, 0);
        string text = Utility.GetStringValue(objs, 1, string.Empty);
        on(result, result == 1 ? text : string.Empty, result == 1 ? string.Empty : text);
    }

    private void Socket_LootBuyFriendCD(string value)
    {
        RaiseIdOrMessage(value, OnLootBuyFriendCD);
    }

    private void Socket_LootLogDel(string value)
    {
        RaiseIdOrMessage(value, OnLootLogDel);
    }

    /// <summary>[1, report type] or [0, "message"].</summary>
    private void Socket_LootLogClear(string value)
    {
        // Example: [1, 2] raises (1, 2, ""), and [0, "err"] raises (0, 0, "err").
        object[] objs = ReadArray(value);
        if (objs == null || objs.Length == 0 || OnLootLogClear == null)
        {
            return;
        }
        int result = Utility.GetIntValue(objs, 0, 0);
        OnLootLogClear(result, result == 1 ? Utility.GetIntValue(objs, 1, 0) : 0, result == 1 ? string.Empty : Utility.GetStringValue(objs, 1, string.Empty));
    }

    /// <summary>[1, [rows], seconds until the next update (0 = none)] or [0, "message"].</summary>
    private void Socket_LootRank(string value)
    {
        // Success passes the rows at [1] and the seconds at [2]. Failure passes null, 0 and the
        // message at [1].
        object[] objs = ReadArray(value);
        if (objs == null || objs.Length == 0 || OnGetLootGameRank == null)
        {
            return;
        }
        int result = Utility.GetIntValue(objs, 0, 0);
        if (result == 1)
        {
            OnGetLootGameRank(result, Utility.GetListValue(objs, 1, new List<object>()), Utility.GetIntValue(objs, 2, 0), string.Empty);
        }
        else
        {
            OnGetLootGameRank(result, null, 0, Utility.GetStringValue(objs, 1, string.Empty));
        }
    }

    /// <summary>[1, {gift type: gifts}, rank reward seconds, percent reward seconds]; a failure raises nothing.</summary>
    private void Socket_LootGift(string value)
    {
        // Missing elements give an empty gift map and zero seconds.
        object[] objs = ReadArray(value);
        if (Utility.GetIntValue(objs, 0, 0) == 1 && OnGetLootGameGift != null)
        {
            OnGetLootGameGift(Utility.GetDictionaryValue(objs, 1, new Dictionary<string, object>()), Utility.GetIntValue(objs, 2, 0), Utility.GetIntValue(objs, 3, 0));
        }
    }

    /// <summary>
    /// [1, start seconds, end seconds (both from now), score, rank, "range", percent] or
    /// [0, "message"].
    /// </summary>
    private void Socket_LootLastScore(string value)
    {
        // Success reads seven positions, and missing ones become 0 or empty. Failure passes zeros
        // and the message at [1].
        object[] objs = ReadArray(value);
        if (objs == null || objs.Length == 0 || OnLootGameLastScore == null)
        {
            return;
        }
        if (Utility.GetIntValue(objs, 0, 0) == 1)
        {
            OnLootGameLastScore(true, Utility.GetIntValue(objs, 1, 0), Utility.GetIntValue(objs, 2, 0), Utility.GetIntValue(objs, 3, 0),
                Utility.GetIntValue(objs, 4, 0), Utility.GetStringValue(objs, 5, string.Empty), Utility.GetIntValue(objs, 6, 0), string.Empty);
        }
        else
        {
            OnLootGameLastScore(false, 0, 0, 0, 0, string.Empty, 0, Utility.GetStringValue(objs, 1, string.Empty));
        }
    }

    /// <summary>[1, "item id", crystals left] or [0, "message", crystals left].</summary>
    private void Socket_LootExchangeItem(string value)
    {
        // The crystals left at [2] are passed in both cases. Example: [0, "short", 12] raises (0,
        // "", 12, "short").
        object[] objs = ReadArray(value);
        if (objs == null || objs.Length == 0 || OnLootExchangeItem == null)
        {
            return;
        }
        int result = Utility.GetIntValue(objs, 0, 0);
        string text = Utility.GetStringValue(objs, 1, string.Empty);
        OnLootExchangeItem(result, result == 1 ? text : string.Empty, Utility.GetIntValue(objs, 2, 0), result == 1 ? string.Empty : text);
    }

    /// <summary>[1, ["driver id", ...]]; a failure raises nothing.</summary>
    private void Socket_LotteryContent(string value)
    {
        // Each entry of [1] is converted with ConvertToString, so listeners get a list of strings.
        // A missing [1] gives an empty list.
        object[] objs = ReadArray(value);
        if (Utility.GetIntValue(objs, 0, 0) == 1 && OnLotteryContent != null)
        {
            OnLotteryContent(Utility.GetListValue(objs, 1, new List<object>()).ConvertAll(o => Utility.ConvertToString(o, string.Empty)));
        }
    }

    #endregion
}
