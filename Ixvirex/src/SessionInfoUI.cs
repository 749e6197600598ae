/*
 * Holds a display snapshot of one player's profile and career figures, filled either by copying
 * from a SessionInfo or by parsing a server profile dictionary directly. Refresh(SessionInfo)
 * mirrors the owner's fields and empties the driver list. Refresh(dict) reads the same keys as the
 * login reply, plus a refresh interval and the designated drivers. RefreshByLootPlayerDetail runs
 * the dictionary path and then blanks a recent tank id that the tank table does not hold.
 */
using System;
using System.Collections.Generic;

using Ixvirex;

/// <summary>
/// One instance serves the signed-in player through SessionInfo.InfoUI, and others can be filled
/// from another player's profile reply.
/// </summary>
public class SessionInfoUI
{
    private string mAccount = null;
    private string mMUId = null;
    private string mNickname = null;
    private string mLegionTag = null;
    private string mPicUrl = null;
    private int mLevel = 0;
    private string mCountry = null;
    private int mPlayTime = 0;
    private int mWin = 0;
    private int mLose = 0;
    private int mDestroyNum = 0;
    private int mFirstBloodNum = 0;
    private int mRevengeNum = 0;
    private int mAssistNum = 0;
    private int mDeathNum = 0;
    private int mTotalScore = 0;
    private int mCurrentExp = 0;
    private int mNextLevelExp = 0;
    private string mRecentTankId = null;
    /// <summary>
    /// After Refresh(SessionInfo) this is the same list object as the session's, not a copy.
    /// </summary>
    private List<string> mRecentGun2Id = null;

    public string Account { get { return mAccount; } }
    public string MUId { get { return mMUId; } }
    public string LegionTag { get { return mLegionTag; } }
    public string Nickname { get { return mNickname; } }
    public string PicUrl { get { return mPicUrl; } }
    public int Level { get { return mLevel; } }
    public string Country { get { return mCountry; } }
    public int PlayTime { get { return mPlayTime; } }
    public int Win { get { return mWin; } }
    public int Lose { get { return mLose; } }
    public int DestroyNum { get { return mDestroyNum; } }
    public int FirstBloodNum { get { return mFirstBloodNum; } }
    public int RevengeNum { get { return mRevengeNum; } }
    public int AssistNum { get { return mAssistNum; } }
    public int DeathNum { get { return mDeathNum; } }
    public int TotalScore { get { return mTotalScore; } }
    public int CurrentExp { get { return mCurrentExp; } }
    public int NextLevelExp { get { return mNextLevelExp; } }

    public string RecentTankId { 
        get { return mRecentTankId; } 
        set { mRecentTankId = value; }
    }
    public List<string> RecentGun2Id { 
        get { return mRecentGun2Id; } 
    }

    public int DestoryTopScore { get { return mDestoryTopScore; } }
    public int MeleeTopScore { get { return mMeleeTopScore; } }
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

    public DateTime InfoUpdateTimer { get { return mInfoUpdateTimer; } }
    /// <summary>
    /// Starts at construction time; only Refresh(SessionInfo) and a reply carrying update_interval
    /// move it.
    /// </summary>
    private DateTime mInfoUpdateTimer = DateTime.Now;

    /// <summary>
    /// Null until the first Refresh, after which it is always a list, possibly empty.
    /// </summary>
    private List<Driver> mDesignateDrivers = null;

    public List<Driver> DesignateDrivers { get { return mDesignateDrivers; } }

    /// <summary>
    /// Copies field by field through the session's getters; the two reference fields, the gun2 id
    /// list and the driver list, follow their own rules below.
    /// </summary>
    public void Refresh(SessionInfo s)
    {
        mAccount = s.Account;
        mMUId = s.MUId;
        mNickname = s.Nickname;
        mLegionTag = s.LegionTag;
        mPicUrl = s.PicUrl;
        mLevel = s.Level;
        mCountry = s.Country;
        mPlayTime = s.PlayTime;
        mWin = s.Win;
        mLose = s.Lose;
        mDestroyNum = s.DestroyNum;
        mFirstBloodNum = s.FirstBloodNum;
        mRevengeNum = s.RevengeNum;
        mAssistNum = s.AssistNum;
        mDeathNum = s.DeathNum;
        mTotalScore = s.TotalScore;
        mCurrentExp = s.CurrentExp;
        mNextLevelExp = s.NextLevelExp;

        mRecentTankId = s.RecentTankId;
        // This assigns the reference, so the session and the snapshot share one list until either
        // side replaces it.
        mRecentGun2Id = s.RecentGun2Id;

        mDestoryTopScore = s.DestoryTopScore;
        mMeleeTopScore = s.MeleeyTopScore;
        mRankL1Num = s.RankL1Num;
        mRankL2Num = s.RankL2Num;
        mRankL3Num = s.RankL3Num;
        mRankL4Num = s.RankL4Num;
        mWorldMaxNum = s.WorldMaxNum;
        mInfoUpdateTimer = s.InfoUpdateTimer;

        // The session does not carry designated drivers, so a fresh empty list replaces any
        // drivers parsed earlier.
        mDesignateDrivers = new List<Driver>();
    }
    /// <summary>
    /// Parses another player's profile without touching any SessionInfo; each lookup falls back to
    /// zero or an empty string when its key is missing.
    /// </summary>
    public void Refresh(Dictionary<string, System.Object> dict)
    {

        mMUId = Utility.GetStringValue(dict, "muid", string.Empty);
        mAccount = Utility.GetStringValue(dict, "userid", string.Empty);
        mNickname = Utility.GetStringValue(dict, "nick", string.Empty);
        mCountry = Utility.GetStringValue(dict, "flag", string.Empty);

        mLevel = Utility.GetIntValue(dict, "lv", 0);

        List<System.Object> list = Utility.GetListValue(dict, "input_times", new List<System.Object>());

        list = Utility.GetListValue(dict, "lv_exp_start_end", new List<System.Object>());

        list = Utility.GetListValue(dict, "career_info", new List<System.Object>());

        // Same integer division as the session: a first career entry of 125 gives a PlayTime of 2.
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
        mRecentGun2Id = Utility.GetListValue(dict, "designate_gun2_ids", new List<System.Object>()).ConvertAll(s => { return Utility.ConvertToString(s, string.Empty); }); ;
        list = Utility.GetListValue(dict, "lv_exp_start_end", new List<System.Object>());
        mCurrentExp = Utility.GetIntValue(list, 0, 0);
        mNextLevelExp = Utility.GetIntValue(list, 1, 0);

        // The rank figures keep their earlier values when the list is empty, so an instance reused
        // for several players can show the previous player's ranks.
        list = Utility.GetListValue(dict, "rank_career_info", new List<System.Object>());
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

        // Moved only when the key is present: an update_interval of 600 sets the timer 600 seconds
        // after now, and the fallback of -1 would set it one second in the past.
        if (dict.ContainsKey("update_interval"))
        {
            mInfoUpdateTimer = DateTime.Now.AddSeconds(Utility.GetIntValue(dict, "update_interval", -1));
        }

        // Rebuilt on every call, so drivers from an earlier reply never remain.
        mDesignateDrivers = new List<Driver>();
        if (dict.ContainsKey("designate_driver"))
        {
            list = Utility.GetListValue(dict, "designate_driver", new List<System.Object>());

            for (int i = 0; i < list.Count; i++)
            {
                Dictionary<string, System.Object> subInfo = list[i] as Dictionary<string, System.Object>;

                // Only each entry's id and level come from the reply; the first argument is fixed
                // at "0" and the remaining arguments are zeros, null and false.
                mDesignateDrivers.Add(new Driver("0", Utility.GetStringValue(subInfo, "id", string.Empty)
                    , 0d
                    , Utility.GetIntValue(subInfo, "lv", 0)
                    , 0
                    , 0
                    , 0
                    , 0
                    , 0
                    , null
                    , false));
            }
        }
    }

    /// <summary>
    /// A loot opponent's profile (the loot_player_detail reply, same fields as Refresh); a recent
    /// tank the tank table does not know is not shown.
    /// </summary>
    public void RefreshByLootPlayerDetail(Dictionary<string, System.Object> dict, Dictionary<string, TankDataElement> tankData, TankCalculator calculator)
    {
        // Fills every field through Refresh(dict) first, so the check below sees the recent tank
        // id from this reply.
        Refresh(dict);
        // A null table clears the id as well, so without tank data no recent tank is ever shown.
        if (tankData == null || !tankData.ContainsKey(mRecentTankId))
            mRecentTankId = string.Empty;
    }
}
