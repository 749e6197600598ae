/*
 * Holds the signed-in player's session state, parsed from the server's login reply and kept
 * current by smaller updates. Refresh fills the fields from the login dictionary, and the narrower
 * Refresh*, Set* and Update* methods later overwrite one group of fields at a time. Most of them
 * end by calling RefreshUIData, which copies the profile and career fields into the SessionInfoUI
 * snapshot held in InfoUI. That snapshot lags the fields until one of those calls runs. The money,
 * rob, VIP, driver-space, win-message and upgrade-cost setters skip that call, and SessionInfoUI
 * copies none of the values they change.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using Ixvirex;

/// <summary>
/// Fields start at zero, null or construction time and hold server values only after Refresh has
/// run.
/// </summary>
public class SessionInfo
{
    //login return
    private string mMUId = null;
    private string mAccount = null;
    private string mNickname = null;
    private string mLegionTag = null;
    private string mPicUrl = null;
    private string mCountry = null;
    private int mLevel = 0;
    private int mExp = 0;
    private int mExpStart = 0;
    private int mExpEnd = 0;
    private int mCash = 0;
    private int mGMoney = 0;
    private int mVipExpire = 0;
    private string mRecentTankId  = null;
    /// <summary>
    /// Stays null until Refresh or SetRecentGun2 runs; the getter hands out this list object
    /// itself, and SessionInfoUI keeps the same reference after RefreshUIData.
    /// </summary>
    private List<string> mRecentGun2Id = null;
    private int mPlayTime = 0;
    private int mWin = 0;
    private int mLose = 0;
    private int mDestroyNum = 0;
    private int mFirstBloodNum = 0;
    private int mRevengeNum = 0;
    private int mAssistNum = 0;
    private int mDeathNum = 0;
    private int mTotalScore = 0;
    private string mInviteCode = null;
    private int mInviteTimes = 0;
    private int mInviteTimeMax = 0;
    /// <summary>
    /// 0 means no invite code has been entered; IsInvite treats any nonzero value as true and
    /// writes back only 1 or 0.
    /// </summary>
    private int mInviteFlag = 0;
    private bool mEventFlag = false;

    //other
    private StrengthInfo mTankStrengthInfo = null;
    private StrengthInfo mGun2StrengthInfo = null;
    /// <summary>
    /// The login reply falls back to 800 here when strengthen_rate is absent.
    /// </summary>
    private float mStrengthenRate = 0f;
    private bool mBoxFlag = false;

    private int mFuel = 0;
    private int mRob = 0;
    private int mRobMax = 0;
    private int mRobRecoverTime = 0;
    /// <summary>
    /// Both rob timestamps are absolute local times, recomputed from DateTime.Now by Refresh and
    /// RefreshRob.
    /// </summary>
    private DateTime mRobLastUpdate = DateTime.Now;
    private DateTime mRobFullTime = DateTime.Now;

    private int mMilestoneReward = 0;

    private bool mDayMissionComplete = false;
    private bool mRandomMissionNotification = false;
    private bool mAchievementNotification = false;
    private bool mActivityNotification = false;

    /// <summary>
    /// True only when the flag is set and the PlayerPrefs key "DayMissionComplete" reads 0, which
    /// is also its value when unset; storing any nonzero value there hides this hint.
    /// </summary>
    public bool IsDayMissionComplete { get { return mDayMissionComplete && PlayerPrefs.GetInt("DayMissionComplete", 0) == 0; } }
    public bool RandomMissionNotification { get { return mRandomMissionNotification; } set { mRandomMissionNotification = value; } }
    public bool AchievementNotification { get { return mAchievementNotification; } set { mAchievementNotification = value; } }
    public bool ActivityNotification { get { return mActivityNotification; } set { mActivityNotification = value; } }
    
    /// <summary>
    /// Any one of the four sources being true raises the hint.
    /// </summary>
    public bool IsMissionHint { get { return IsDayMissionComplete || RandomMissionNotification || AchievementNotification || ActivityNotification; } } 
    /// <summary>
    /// 0=>未做 1=>已做完未領取 2=>已做完已領取
    /// </summary>
    public int  MilestoneReward { 
        get { return mMilestoneReward; }
        set { mMilestoneReward = value; }
    }
    /// <summary>
    /// Mini 查看 rank 資訊
    /// </summary>
    public string MiniRankShow { get; set; }

    public string Account   { get { return mAccount; }  }
    public string MUId { get { return mMUId; } }
    public string Nickname  { get { return mNickname; } }
    public string PicUrl    { get { return mPicUrl; } }
    public int Level        { get { return mLevel; } }
    public string Country   { get { return mCountry; } }
    public int CurrentExp { get { return mExpStart; } }
    public int NextLevelExp { get { return mExpEnd; } }

    public int GMoney        { get { return mGMoney; } }
    public int Cash          { get { return mCash; } }
    public int VipExpire     { get { return mVipExpire; } }

    public int PlayTime         { get { return mPlayTime; } }
    public int Win              { get { return mWin; } }
    public int Lose             { get { return mLose; } }
    public int DestroyNum       { get { return mDestroyNum; } }
    public int FirstBloodNum    { get { return mFirstBloodNum; } }
    public int RevengeNum       { get { return mRevengeNum; } }
    public int AssistNum        { get { return mAssistNum; } }
    public int DeathNum         { get { return mDeathNum; } }
    public int TotalScore       { get { return mTotalScore; } }

    public string InviteCode        { get { return mInviteCode; } }
    public int InviteTimes          { get { return mInviteTimes; } }
    public int InviteTimeMax        { get { return mInviteTimeMax; } }
    public int InviteFlag           { get { return mInviteFlag; } }
    public bool EventFlag        { get { return mEventFlag; } }

    public StrengthInfo TankStrengthInfo            { get { return mTankStrengthInfo; } }
    public StrengthInfo Gun2StrengthInfo            { get { return mGun2StrengthInfo; } }
    public float StrengthenRate                     { get { return mStrengthenRate; } }
    public bool BoxFlag                             { get { return mBoxFlag; } set { mBoxFlag = value; } }
    
    public int Fuel                 { get { return mFuel; } }
    public int Rob                  { get { return mRob; } }
    public int RobMax               { get { return mRobMax; } }
    public int RobRecoverTime       { get { return mRobRecoverTime; } }
    public DateTime RobLastUpdate       { get { return mRobLastUpdate; } }
    public DateTime RobFullTime         { get { return mRobFullTime; } }

    public string LegionTag         { get { return mLegionTag; } }

    public string RecentTankId { 
        get { return mRecentTankId; } 
        set { mRecentTankId = value; }
    }
    public List<string> RecentGun2Id { 
        get { return mRecentGun2Id; } 
    }

    /// <summary>
    /// These rank figures change only when the login reply carries a non-empty rank_career_info
    /// list; otherwise they keep their earlier values.
    /// </summary>
    public int DestoryTopScore { get { return mDestoryTopScore; } }
    public int MeleeyTopScore { get { return mMeleeTopScore; } }
    public int RankL1Num { get { return mRankL1Num; } }
    public int RankL2Num { get { return mRankL2Num; } }
    public int RankL3Num { get { return mRankL3Num; } }
    public int RankL4Num { get { return mRankL4Num; } }
    public int WorldMaxNum { get { return mWorldMaxNum; } }

    private int mDestoryTopScore = 0;
    private int mMeleeTopScore = 0;
    private int mRankL1Num = 0;
    private int mRankL2Num = 0;
    private int mRankL3Num = 0;
    private int mRankL4Num = 0;
    private int mWorldMaxNum = 0;

    /// <summary>
    /// Nothing in this class reassigns it after construction; SessionInfoUI copies it as it stands.
    /// </summary>
    public DateTime InfoUpdateTimer { get { return mInfoUpdateTimer; } }
    private DateTime mInfoUpdateTimer = DateTime.Now;

    private int mRecruitment = 0;
    private int mDriverScore = 0;
    private int mDriverSpace = 0;
    private int mDriverNumOnLogin = 0;

    public int Recruitment { get { return mRecruitment; } }
    public int DriverScore { get { return mDriverScore; } }
    public int DriverSpace { get { return mDriverSpace; } }
    public int DriverNumOnLogin { get { return mDriverNumOnLogin; } }

    private string mLegionID = null;
    public string LegionID { get { return mLegionID; } }
    private int mLegionPosition = 0;
    public int LegionPosition { get { return mLegionPosition; } }
    public bool LegionNotification = false;

    public bool LegionChatNotification = false;
    public bool InviteChatNotification = false;
    public bool WorldChatNotification = false;

    // Red dots of the community and loot pages, set from the server's exclamation prompts.
    public bool FriendInviteNotification = false;
    public bool MailboxNotification = false;
    public bool DefenseReportNotification = false;

    /// <summary>
    /// Community list limits from the login reply; a full list refuses new entries.
    /// </summary>
    public int MaxFriendNumber { get; private set; }
    public int MaxBlacklistNumber { get; private set; }
    public int MaxMailNumber { get; private set; }

    /// <summary>
    /// The player's own message on the community page; empty when none is set.
    /// </summary>
    public string WinMsg { get { return mWinMsg; } }
    private string mWinMsg = string.Empty;

    /// <summary>
    /// Whether this account has entered a friend's invite code (InviteFlag not 0).
    /// </summary>
    public bool IsInvite { get { return mInviteFlag != 0; } set { mInviteFlag = value ? 1 : 0; } }

    /// <summary>
    /// -1 means SetUpgradeMinCost has not supplied a cost yet, and the two Can... properties stay
    /// false while either cost is -1.
    /// </summary>
    private int mTankUpgradeMinCost = -1;
    private int mSubWeaponUpgradeMinCost = -1;

    public int TacticLevelLimit { get; private set; }
    public int BloodyBattleLevelLimit { get; private set; }


    public bool CanAndHaveCoinToUpgradeTank
    {
        get
        {
            // True only while no tank strengthening is in progress, a cost is known and the gold
            // covers it: with no StrengthInfo, a cost of 500 and GMoney of 600 this gives true,
            // and GMoney of 499 gives false.
            return mTankStrengthInfo == null && mTankUpgradeMinCost != -1 && GMoney >= mTankUpgradeMinCost;
        }
    }

    public bool CanAndHaveCoinToUpgradeSubWeapon
    {
        get
        {
            // Same rule for the sub-weapon, using the gun2 StrengthInfo and the sub-weapon cost.
            return mGun2StrengthInfo == null && mSubWeaponUpgradeMinCost != -1 && GMoney >= mSubWeaponUpgradeMinCost;
        }
    }

    /// <summary>
    /// Created once and refilled in place, so callers can hold on to InfoUI across refreshes.
    /// </summary>
    private SessionInfoUI mInfoUI = new SessionInfoUI();
    public SessionInfoUI InfoUI { get { return mInfoUI; } }

    /// <summary>
    /// Reads the whole login reply in one pass; every key is optional, and each lookup passes its
    /// own fallback value.
    /// </summary>
    public void Refresh(Dictionary<string, System.Object> dict)
    {
        // Text fields fall back to an empty string rather than null.
        mMUId = Utility.GetStringValue(dict, "muid", string.Empty);
        mAccount = Utility.GetStringValue(dict, "userid", string.Empty);
        mNickname = Utility.GetStringValue(dict, "nick", string.Empty);
        mPicUrl = Utility.GetStringValue(dict, "pic", string.Empty);
        mCountry = Utility.GetStringValue(dict, "flag", string.Empty);

        mLevel = Utility.GetIntValue(dict, "lv", 0);
        mExp = Utility.GetIntValue(dict, "exp", 0);
        mCash = Utility.GetIntValue(dict, "cash", 0);
        mGMoney = Utility.GetIntValue(dict, "gmoney", 0);

        mVipExpire = Utility.GetIntValue(dict, "vip_expire", 0);

        mInviteCode  = Utility.GetStringValue(dict, "invite_code", string.Empty);
        // The fallback is 1, so a reply without invite_code_used makes IsInvite true.
        mInviteFlag  = Utility.GetIntValue(dict, "invite_code_used", 1);

        // input_times is a pair of count and maximum; a missing or shorter list leaves the missing
        // entries at 0.
        List<System.Object> list = Utility.GetListValue(dict, "input_times", new List<System.Object>());

        mInviteTimes = Utility.GetIntValue(list, 0, 0);
        mInviteTimeMax = Utility.GetIntValue(list, 1, 0);

        // The fallback is 2, so only an explicit 1 from the server turns the event flag on.
        mEventFlag  = Utility.GetIntValue(dict, "activity_icon_open", 2) == 1 ? true : false;


        // The pair of start and end here is what CurrentExp and NextLevelExp return, not mExp.
        list = Utility.GetListValue(dict, "lv_exp_start_end", new List<System.Object>());

        mExpStart = Utility.GetIntValue(list, 0, 0);
        mExpEnd = Utility.GetIntValue(list, 1, 0);

        list = Utility.GetListValue(dict, "career_info", new List<System.Object>());

        // The first career entry is divided by 60 with integer division, so 3725 becomes 62.
        mPlayTime = Utility.GetIntValue(list, 0, 0) / 60;
        mWin = Utility.GetIntValue(list, 1, 0);
        mLose = Utility.GetIntValue(list, 2, 0);
        mDestroyNum = Utility.GetIntValue(list, 3, 0);
        mFirstBloodNum = Utility.GetIntValue(list, 4, 0);
        mRevengeNum = Utility.GetIntValue(list, 5, 0);
        mAssistNum = Utility.GetIntValue(list, 6, 0);
        mDeathNum = Utility.GetIntValue(list, 7, 0);
        mTotalScore = Utility.GetIntValue(list, 8, 0);

        mRecentTankId = Utility.GetStringValue(dict, "tank_no", string.Empty);
        // Each id is turned into a string; a missing key gives an empty list, not null.
        mRecentGun2Id = Utility.GetListValue(dict, "designate_gun2_ids", new List<System.Object>()).ConvertAll(s => { return Utility.ConvertToString(s,string.Empty); });

        Dictionary<string, System.Object> subDict = Utility.GetDictionaryValue(dict, "strengthen_data", null);
        // Passing true lets a missing tank or gun2 part clear the old info; when strengthen_data
        // itself is absent, RefreshStrengthInfo returns at once and both parts stay as they were.
        RefreshStrengthInfo(subDict, true);

        mStrengthenRate = Utility.GetFloatValue(dict, "strengthen_rate", 800f);
        mBoxFlag = Utility.GetIntValue(dict, "box_flag", 0) == 1;
        Debug.LogWarning("no more box_flag");

        mFuel = Utility.GetIntValue(dict, "fuel", 0);

        mRob = Utility.GetIntValue(dict, "rob", 0);
        // Rob capacity falls back to 50 and the recover time to 150.
        mRobMax = Utility.GetIntValue(dict, "rob_max", 50);
        mRobRecoverTime = Utility.GetIntValue(dict, "rob_recover_time", 150);
        // Both offsets are in seconds relative to now: a rob_full_time of 300 puts mRobFullTime
        // 300 seconds ahead, and a negative offset would put a time in the past.
        mRobLastUpdate = DateTime.Now.AddSeconds(Utility.GetIntValue(dict, "rob_previous_sec", 0));
        mRobFullTime = DateTime.Now.AddSeconds(Utility.GetIntValue(dict, "rob_full_time", 0));


        mMilestoneReward = Utility.GetIntValue(dict, "milestone_reward_flag", 0);

        // The status is handled only when the key is present; the cast yields null if the value is
        // not an object array.
        if (dict.ContainsKey("day_mission_status"))
        {
            RefreshMissionStatus(dict["day_mission_status"] as object[]);
        }

        list = Utility.GetListValue(dict, "rank_career_info", new List<System.Object>());
        // Element 0 is a dictionary holding the two top scores under keys "0" and "1", and
        // elements 1 to 5 are plain counts.
        if (list.Count > 0)
        {
            Dictionary<string, System.Object> info = list[0] as Dictionary<string, System.Object>;
            mDestoryTopScore = Utility.GetIntValue(info, "0", 0);
            mMeleeTopScore = Utility.GetIntValue(info, "1", 0);
            mRankL1Num = Utility.GetIntValue(list, 1, 0);
            mRankL2Num = Utility.GetIntValue(list, 2, 0);
            mRankL3Num = Utility.GetIntValue(list, 3, 0);
            mRankL4Num = Utility.GetIntValue(list, 4, 0);
            mWorldMaxNum = Utility.GetIntValue(list, 5, 0);
        }

        mRecruitment = Utility.GetIntValue(dict, "recruitment", 0);
        mDriverScore = Utility.GetIntValue(dict, "driver_score", 0);
        mDriverSpace = Utility.GetIntValue(dict, "driver_space", 0);
        mDriverNumOnLogin = Utility.GetIntValue(dict, "own_driver_num", 0);
        // Any rank text left over from an earlier session is cleared on every login refresh.
        MiniRankShow = null;

        // The legion id falls back to "0", not to an empty string.
        mLegionID = Utility.GetStringValue(dict, "legion", "0");
        mLegionPosition = Utility.GetIntValue(dict, "legion_position", 0);
        mLegionTag = Utility.GetStringValue(dict, "legion_tag", string.Empty);

        // A missing lv_limit gives an empty dictionary, so the level limits fall back to 4 and 8.
        subDict = Utility.GetDictionaryValue(dict, "lv_limit", new Dictionary<string, object>());
        TacticLevelLimit = Utility.GetIntValue(subDict, "Weakbattle", 4);
        BloodyBattleLevelLimit = Utility.GetIntValue(subDict, "Bloodbattle", 8);

        // Each community list limit falls back to 50.
        MaxFriendNumber = Utility.GetIntValue(dict, "friend_max", 50);
        MaxBlacklistNumber = Utility.GetIntValue(dict, "ignore_max", 50);
        MaxMailNumber = Utility.GetIntValue(dict, "mail_max", 50);
        mWinMsg = Utility.GetStringValue(dict, "win_msg", string.Empty);

        // RefreshStrengthInfo already refreshed the snapshot partway through this method, before
        // most fields were set, so this final call copies the finished values.
        RefreshUIData();
    }

    /// <summary>
    /// Expects at least two elements: a currency type code first and the new amount second. Codes
    /// 1, 2, 6, 7 and 8 overwrite cash, gold, recruitment, driver score and driver space, and any
    /// other code is ignored. The snapshot is not refreshed here.
    /// </summary>
    public void RefreshCurrentMoney(object[] list)
    {
        int type = Utility.ConvertToInt32(list[0], 0);
        int value = Utility.ConvertToInt32(list[1], 0);

        switch (type)
        {
            case 1:
                mCash = value;
                break;
            case 2:
                mGMoney = value;
                break;
            case 6:
                mRecruitment = value; //招募點數
                break;
            case 7:
                mDriverScore = value; //等級評價
                break;
            case 8:
                mDriverSpace = value; //駕駛員欄位
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Element 0 is the new rob count and element 1 the number of seconds until it is full, so [3,
    /// 450] sets Rob to 3 and RobFullTime to 450 seconds from now. The last update time becomes the
    /// moment of the call.
    /// </summary>
    public void RefreshRob(object[] list)
    {
        mRob = Utility.ConvertToInt32(list[0], 0);
        mRobLastUpdate = DateTime.Now;
        mRobFullTime = DateTime.Now.AddSeconds(Utility.ConvertToInt32(list[1], 0));
    }

    public void RefreshMissionStatus(object[] list)
    {
        RefreshUIData(); 
    }

    /// <summary>
    /// A null dictionary returns before anything changes, including the snapshot. A part present in
    /// the dictionary always replaces its info. A missing part is cleared only when
    /// setNullWhenNotFound is true; otherwise the existing info is kept, which suits partial
    /// updates.
    /// </summary>
    public void RefreshStrengthInfo(Dictionary<string, System.Object> dict, bool setNullWhenNotFound)
    {
        if (dict == null) return;

        Dictionary<string, System.Object> subDict = Utility.GetDictionaryValue(dict, "tank", null);
        if (subDict != null)
        {
            mTankStrengthInfo = new StrengthInfo(subDict);
        }
        else if (setNullWhenNotFound) // strengthen delete case
        {
            mTankStrengthInfo = null;
        }

        subDict = Utility.GetDictionaryValue(dict, "gun2", null);
        if (subDict != null)
        {
            mGun2StrengthInfo = new StrengthInfo(subDict);
        }
        else if (setNullWhenNotFound)
        {
            mGun2StrengthInfo = null;
        }

        RefreshUIData();
    }

    public void ClearStrengthenData(int part)
    {
        // Parts 1 to 4 all clear the tank info and part 5 clears the gun2 info; any other value
        // changes nothing but still refreshes the snapshot.
        if (part >= 1 && part <= 4) // Tank
        {
            mTankStrengthInfo = null;
        }
        else if (part == 5) // Gun2
        {
            mGun2StrengthInfo = null;
        }

        RefreshUIData();
    }

    public void SetRecentTank(string tankId)
    {
        mRecentTankId = tankId;
        RefreshUIData();
    }

    public void SetRecentGun2(string[] subId)
    {
        // The array is copied into a new list, so later changes to the caller's array do not reach
        // this session.
        mRecentGun2Id = new List<string>(subId);
        RefreshUIData();
    }

    public void UpdateNameAndCountry(string nickName, string country)
    {
        mNickname = nickName;
        mCountry = country;
        RefreshUIData();
    }

    public void SetWinMsg(string msg)
    {
        // A null message is stored as an empty string, which keeps WinMsg from ever being null
        // after this call; the snapshot is not refreshed.
        mWinMsg = msg ?? string.Empty;
    }

    public void UpdateDriverSpace(int space)
    {
        mDriverSpace = space;
    }

    public void RefreshUIData()
    {
        // Copies the current fields into the shared snapshot; call it after any change the UI
        // should show.
        mInfoUI.Refresh(this);
    }

    public void SetLegionIdPosition(string legionId, string tag, int position)
    {
        mLegionID = legionId;
        mLegionTag = tag;
        mLegionPosition = position;

        // The tag is wrapped in brackets only where they are missing: "ABC" becomes "[ABC]",
        // "[ABC" becomes "[ABC]", and "[ABC]" stays as it is. A null or empty tag is stored
        // unchanged.
        if (!string.IsNullOrEmpty(tag))
        {
            if (!mLegionTag.StartsWith("["))
            {
                mLegionTag = "[" + mLegionTag;
            }
            if (!mLegionTag.EndsWith("]"))
            {
                mLegionTag = mLegionTag + "]";
            }
        }
        RefreshUIData();
    }

    public void SetVipExpire(int unixTimeStamp)
    {
        mVipExpire = unixTimeStamp;
    }

    /// <summary>
    /// Passing -1 for either cost turns the matching Can... property back to false.
    /// </summary>
    public void SetUpgradeMinCost(int tankCost, int subWeaponCost)
    {
        mTankUpgradeMinCost = tankCost;
        mSubWeaponUpgradeMinCost = subWeaponCost;
    }
}
