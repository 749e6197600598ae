/*
 * Parses a battle result, given as a Dictionary<string, object> of loosely typed values, into
 * per-player counters, money, experience and ranking data exposed through read-only properties.
 * The constructor reads each scalar key with a fallback of 0. It reads each array or nested
 * dictionary only when the key is present, so an absent key leaves its fields at their initial
 * values. Level-up rewards are packed into a LevelUpData, and the experience history into a
 * two-column matrix from which the starting level is derived. Input that is not such a dictionary
 * gives zeroed stats and an empty matrix.
 */
using System;
using System.Collections.Generic;
using Ixvirex;

public class UserGameStat
{
    /// <summary>
    /// Reward data for a level-up. The default instance is kept when the result has no lv_up_reward
    /// key.
    /// </summary>
    public class LevelUpData
    {
        public int GoldNum = 0;
        public int ItemType = 0;
        public int ItemNum = 0;
        public int Lv = 1;
        public bool IsShowMagnetFullMsg = true;
    }
    private int mKillCount = 0;
    private int mFirstBloodPointCount = 0;
    private int mRevengeCount = 0;
    private int mSpKillCount = 0;
    private int mAssistCount = 0;
    private int mDead = 0;
    private int mScore = 0;
    private int mGMoney = 0;
    private int mGRoBMoney = 0;
    private int mGBonusMoney = 0;
    private int mGExpModeBonusMoney = 0;
    private int mGFuel = 0;
    private int mHaveRob = 0;

    private int mGold = 0;
    private int mExpGain = 0;
    private int mExpBonus = 0;
    private int mExpModeBonus = 0;
    private int mLegionExpBonus = 0;
    private int mOldLevel = 0;
    private int mCurrentExp = 0;
    private int mCurrentLevel = 0;
    private bool mIsMaxLevel = false;

    /// <summary>
    /// One row per level passed through in the battle, holding the two numbers of each exp_info
    /// history pair. It stays null when exp_info is absent, while Clear sets it to an empty 0×2
    /// array.
    /// </summary>
    private int[,] mExp = null;

    private int mRobScore = 0;
    private bool mIsBestScore = false;

    private bool mIsRankRecord = false;
    private int mGlobalScore = 0;
    private int mSelf7Score = 0;
    private int mHighScore = 0;
    private bool mIsNewHighScore = false;
    private int mNowDurability = 0;

    public LevelUpData LevelUpdata = new LevelUpData();

    public UserGameStat(object o, GameMode mode)
    {
        // Anything other than a string-keyed dictionary, including null, goes to Clear.
        var result = o as Dictionary<string, object>;
        if (result != null)
        {
            object v;
            // A missing key is passed on as 0 rather than left unread.
            mKillCount = Utility.ConvertToInt32(result.TryGetValue("stat1", out v) ? v : 0, 0);
            mFirstBloodPointCount = Utility.ConvertToInt32(result.TryGetValue("stat2", out v) ? v : 0, 0);
            mRevengeCount = Utility.ConvertToInt32(result.TryGetValue("stat3", out v) ? v : 0, 0);
            mSpKillCount = Utility.ConvertToInt32(result.TryGetValue("stat4", out v) ? v : 0, 0);
            mAssistCount = Utility.ConvertToInt32(result.TryGetValue("stat5", out v) ? v : 0, 0);
            mDead = Utility.ConvertToInt32(result.TryGetValue("dead", out v) ? v : 0, 0);

            mGold = Utility.ConvertToInt32(result.TryGetValue("cash", out v) ? v : 0, 0);
            mGFuel = Utility.ConvertToInt32(result.TryGetValue("fuel", out v) ? v : 0, 0);
            // HaveRob is parsed here, before lv_up_reward, because the level-up block compares it
            // with the session's rob maximum.
            mHaveRob = Utility.ConvertToInt32(result.TryGetValue("have_rob", out v) ? v : 0, 0);

            // Ranking of this battle: whether its score counts toward the rankings, the world and
            // own 7-day totals, the solo best score and whether this battle set it, and the
            // durability (percent) the tank is left with.
            mIsRankRecord = Utility.ConvertToInt32(result.TryGetValue("is_rank_record", out v) ? v : 0, 0) == 1;
            mGlobalScore = Utility.ConvertToInt32(result.TryGetValue("global_score", out v) ? v : 0, 0);
            mSelf7Score = Utility.ConvertToInt32(result.TryGetValue("self_7_score", out v) ? v : 0, 0);
            mHighScore = Utility.ConvertToInt32(result.TryGetValue("high_score", out v) ? v : 0, 0);
            // Like is_rank_record, this flag is true only when the value converts to exactly 1.
            // Any other number, or a missing key, gives false.
            mIsNewHighScore = Utility.ConvertToInt32(result.TryGetValue("is_new_high_score", out v) ? v : 0, 0) == 1;
            mNowDurability = Utility.ConvertToInt32(result.TryGetValue("now_durability", out v) ? v : 0, 0);

            if (result.TryGetValue("score", out v))
            {
                var array = v as object[];
                if (array != null && array.Length > 0)
                {
                    // score holds [base, rob, best flag]. Score adds the first two and RobScore
                    // keeps the second, so [120, 30, 1] gives Score 150, RobScore 30 and
                    // IsBestScore true.
                    mScore = Utility.ConvertToInt32(array[0], 0) + Utility.ConvertToInt32(array[1], 0);
                    mRobScore = Utility.ConvertToInt32(array[1], 0);
                    mIsBestScore = Utility.ConvertToInt32(array[2], 0) == 1;
                }
            }

            //lvup = {item_type:int,now_lv:int, item_num:int}
            if (result.TryGetValue("lv_up_reward", out v))
            {
                var levelUpdata = v as Dictionary<string, object>;
                object item;
                // A missing key leaves its out variable null, and that null is what reaches
                // Utility.ConvertToInt32.
                levelUpdata.TryGetValue("item_type", out item);
                object now_lv;
                levelUpdata.TryGetValue("now_lv", out now_lv);
                object item_num;
                levelUpdata.TryGetValue("item_num", out item_num);
                // Without a client session, maxRob stays 0, so a HaveRob of 0 or more sets
                // IsShowMagnetFullMsg to false.
                int maxRob = 0;
                if (Client.Instance != null && Client.Instance.SessionInfo != null)
                {
                    maxRob = Client.Instance.SessionInfo.RobMax;
                }
                // IsShowMagnetFullMsg is true only while HaveRob is below RobMax: with RobMax 5,
                // have_rob 3 gives true and have_rob 5 gives false.
                LevelUpdata = new LevelUpData { ItemType = Utility.ConvertToInt32(item, 0),
                                                Lv = Utility.ConvertToInt32(now_lv, 0),
                                                GoldNum = Utility.ConvertToInt32(item_num, 0),
                                                IsShowMagnetFullMsg = mHaveRob < maxRob};
            }

            //gmoney = [int] || [int,int] || [int,int,int]
            if (result.TryGetValue("gmoney", out v))
            {
                var array = v as object[];
                if (array != null && array.Length > 0)
                {
                    // Trailing entries are optional and read as 0 when absent, so [50, 10] gives
                    // GMoney 50, GRobMoney 10 and both bonuses 0.
                    mGMoney = Utility.ConvertToInt32(array[0], 0);
                    mGRoBMoney = (array.Length > 1) ? Utility.ConvertToInt32(array[1], 0) : 0;
                    mGBonusMoney = (array.Length > 2) ? Utility.ConvertToInt32(array[2], 0) : 0;
                    mGExpModeBonusMoney = (array.Length > 3) ? Utility.ConvertToInt32(array[3], 0) : 0;
                }
            }

            //legion_bonus = int
            if (result.TryGetValue("legion_bonus", out v))
            {
                var array = v as object[];
                if (array != null && array.Length > 0)
                {
                    // Only the first element is used, and only when the value is an array.
                    mLegionExpBonus = Utility.ConvertToInt32(array[0], 0);
                }
            }

            //exp_info = [gain,bonus,cur_exp,cur_lv,is_max,[lv0,lv1,...],expmode_bonus]
            if (result.TryGetValue("exp_info", out v))
            {
                var array = v as object[];
                if (array != null && array.Length > 0)
                {
                    mExpGain = Utility.ConvertToInt32(array[0], 0);
                    mExpBonus = Utility.ConvertToInt32(array[1], 0);
                    mCurrentExp = Utility.ConvertToInt32(array[2], 0);
                    mCurrentLevel = Utility.ConvertToInt32(array[3], 0);
                    mIsMaxLevel = Utility.ConvertToInt32(array[4], 0) == 1;
                    // The bonus at index 6 is optional and reads as 0 for shorter arrays.
                    mExpModeBonus = (array.Length > 6) ? Utility.ConvertToInt32(array[6], 0) : 0;

                    var oldLevels = array[5] as object[];
                    if (oldLevels != null)
                    {
                        mExp = new int[oldLevels.Length, 2];
                        for (int i = 0; i < oldLevels.Length; i++)
                        {
                            var oldLevel = oldLevels[i] as object[];
                            // Each history entry is a pair. A second value of 0 is replaced by the
                            // first, so [800, 0] is stored as 800 and 800.
                            mExp[i, 0] = Utility.ConvertToInt32(oldLevel[0], 0);
                            mExp[i, 1] = Utility.ConvertToInt32(oldLevel[1], 0);
                            if (mExp[i, 1] == 0)
                            {
                                mExp[i, 1] = mExp[i, 0];
                            }
                        }
                        // The history holds one pair per level touched, current level included. So
                        // 3 pairs at current level 7 give an old level of 5, and a single pair
                        // makes the old level equal the current one.
                        mOldLevel = mCurrentLevel - (oldLevels.Length - 1);
                    }
                    else
                    {
                        // Without a history, the level is treated as unchanged.
                        mExp = new int[0, 2];
                        mOldLevel = mCurrentLevel;
                    }
                }
            }
        }
        else
        {
            Clear();
        }
    }

    public int KillCount
    {
        get
        {
            return mKillCount;
        }
    }

    public int FirstBloodPointCount
    {
        get
        {
            return mFirstBloodPointCount;
        }
    }

    public int RevengeCount
    {
        get
        {
            return mRevengeCount;
        }
    }

    public int SpKillCount
    {
        get
        {
            return mSpKillCount;
        }
    }

    public int AssistCount
    {
        get
        {
            return mAssistCount;
        }
    }

    public int Dead
    {
        get
        {
            return mDead;
        }
    }

    public int Score
    {
        get
        {
            return mScore;
        }
    }

    public int RobScore
    {
        get
        {
            return mRobScore;
        }
    }

    public bool IsBestScore
    {
        get
        {
            return mIsBestScore;
        }
    }

    public bool IsRankRecord
    {
        get
        {
            return mIsRankRecord;
        }
    }

    public int Global_Score
    {
        get
        {
            return mGlobalScore;
        }
    }

    public int Self_7_Score
    {
        get
        {
            return mSelf7Score;
        }
    }

    public int HighScore
    {
        get
        {
            return mHighScore;
        }
    }

    public bool IsNewHighScroe
    {
        get
        {
            return mIsNewHighScore;
        }
    }

    public int NowDurability
    {
        get
        {
            return mNowDurability;
        }
    }

    /// <summary>
    /// The older stat screens' names for the stat slots, as ToString labels them: assist, cap
    /// (stat2), dmg (stat3) and base (stat4).
    /// </summary>
    public int AssistKillCount
    {
        get
        {
            return mAssistCount;
        }
    }

    public int CampOccupiedCount
    {
        get
        {
            return mFirstBloodPointCount;
        }
    }

    public int TotalDamage
    {
        get
        {
            return mRevengeCount;
        }
    }

    public int TotalBaseDamage
    {
        get
        {
            return mSpKillCount;
        }
    }

    public int GGold
    {
        get
        {
            return mGold;
        }
    }

    public int GMoney
    {
        get
        {
            return mGMoney;
        }
    }

    public int GRobMoney
    {
        get
        {
            return mGRoBMoney;
        }
    }

    public int GBonusMoney
    {
        get
        {
            return mGBonusMoney;
        }
    }

    public int GExpModeBonusMoney
    {
        get
        {
            return mGExpModeBonusMoney;
        }
    }

    public int GFuel
    {
        get
        {
            return mGFuel;
        }
    }

    public int HaveRob
    {
        get
        {
            return mHaveRob;
        }
    }

    public int ExpGain
    {
        get
        {
            return mExpGain;
        }
    }

    public int OldLevel
    {
        get
        {
            return mOldLevel;
        }
    }

    public int ExpBonus
    {
        get
        {
            return mExpBonus;
        }
    }

    public int ExpModeBonus
    {
        get
        {
            return mExpModeBonus;
        }
    }

    public int LegionExpBonus
    {
        get
        {
            return mLegionExpBonus;
        }
    }

    public int CurrentExp
    {
        get
        {
            return mCurrentExp;
        }
    }

    public int CurrentLevel
    {
        get
        {
            return mCurrentLevel;
        }
    }

    public bool IsMaxLevel
    {
        get
        {
            return mIsMaxLevel;
        }
    }

    /// <summary>
    /// Returns the internal array itself, not a copy, so writes through it change this object's
    /// data. It is null when exp_info was absent.
    /// </summary>
    public int[,] Exp
    {
        get
        {
            return mExp;
        }
    }

    /// <summary>
    /// Resets the listed fields only. It is reached from the constructor, where every field still
    /// holds its initializer, so its lasting effect is an empty 0×2 Exp matrix instead of null.
    /// </summary>
    private void Clear()
    {
        mKillCount = 0;
        mFirstBloodPointCount = 0;
        mRevengeCount = 0;
        mSpKillCount = 0;
        mAssistCount = 0;
        mDead = 0;
        mScore = 0;
        mGMoney = 0;
        mExpGain = 0;
        mCurrentExp = 0;
        mCurrentLevel = 0;
        mIsMaxLevel = false;
        mExp = new int[0, 2];
    }

    /// <summary>
    /// Builds a one-line summary of the counters, score, money, exp and level, using the older stat
    /// labels.
    /// </summary>
    public override string ToString()
    {
        return String.Format("kill: {0}, assist: {1}, cap: {2}, dmg: {3}, base: {4}, score: {5}, G-Money: {6}, expGain: {7}, curExp: {8}, curLv.: {9}",
                             mKillCount,
                             mKillCount,
                             mFirstBloodPointCount,
                             mRevengeCount,
                             mSpKillCount,
                             mScore,
                             mGMoney,
                             mExpGain,
                             mCurrentExp,
                             mCurrentLevel);
    }
}
