/*
 * Holds the player's account, progress and owned tanks. Refresh rebuilds every field from a server
 * dictionary, or resets them through Clear when given anything else. Serialize writes the fields
 * back. GetOwnTank and OwnTanks read the tank map that Refresh fills, keyed by each TankInfo's
 * Tid.
 */
using System.Collections.Generic;

using Ixvirex;

public class PlayerInfo
{
    /// <summary>
    /// Rebuilt from scratch on each Refresh, so tanks missing from the new data disappear.
    /// </summary>
    readonly Dictionary<int, TankInfo> mOwnTanks = new Dictionary<int, TankInfo>();

    private string mAccount;

    public string Account
    {
        get { return mAccount; }
    }

    private string mNickname;

    public string Nickname
    {
        get { return mNickname; }
    }

    private ulong mLevel;

    public ulong Level
    {
        get { return mLevel; }
    }

    private ulong mExp;

    public ulong Exp
    {
        get { return mExp; }
    }

    private int mTeam;

    public int Team
    {
        get { return mTeam; }
    }

    private string mCountry;

    private string mPicUri;
    
    public string Pic
    {
        get { return mPicUri; }
    }

    private string mBeginnerLevel;

    public string BeginnerLevel
    {
        get { return mBeginnerLevel; }
    }

    public string Country { get { return mCountry; } }

    public List<TankInfo> OwnTanks
    {
        // Returns a fresh copy on each call, so edits to the list do not reach the map.
        get { return new List<TankInfo>(mOwnTanks.Values); }
    }

    public TankInfo GetOwnTank(int tid)
    {
        TankInfo info = null;
        // An unknown tid gives null rather than throwing.
        if (mOwnTanks.TryGetValue(tid, out info))
        {
            return info;
        }
        return null;
    }

    public PlayerInfo()
    {
        Clear();
    }

    public PlayerInfo(object obj)
    {
        Refresh(obj);
    }

    public void Refresh(object obj)
    {
        Dictionary<string, object> dict = obj as Dictionary<string, object>;
        if (dict != null)
        {
            object val;
            mAccount = dict.TryGetValue("userid", out val) ? Utility.ConvertToString(val, string.Empty) : string.Empty;
            mNickname = dict.TryGetValue("nick", out val) ? Utility.ConvertToString(val, string.Empty) : string.Empty;
            // Level and experience are unsigned 64-bit values, 0 when missing.
            mLevel = dict.TryGetValue("lv", out val) ? Utility.ConvertToUInt64(val, 0) : 0;
            mExp = dict.TryGetValue("exp", out val) ? Utility.ConvertToUInt64(val, 0) : 0;
            // Team defaults to -1 when missing, the same value Clear uses.
            mTeam = dict.TryGetValue("team", out val) ? Utility.ConvertToInt32(val, -1) : -1;
            mPicUri = dict.TryGetValue("pic", out val) ? Utility.ConvertToString(val, string.Empty) : string.Empty;
            mBeginnerLevel = dict.TryGetValue("new_status", out val) ? Utility.ConvertToString(val, string.Empty) : string.Empty;
            mCountry = dict.TryGetValue("flag", out val) ? Utility.ConvertToString(val, string.Empty) : string.Empty;
            TankInfo ti = null;
            // tanks must be an array of dictionaries; any other type leaves the map empty. A
            // repeated Tid makes Dictionary.Add throw.
            var objs = (dict.TryGetValue("tanks", out val) ? val : null) as Dictionary<string, object>[];
            mOwnTanks.Clear();
            if (objs != null)
            {
                for (int i = 0; i < objs.Length; ++i)
                {
                    ti = new TankInfo(objs[i]);
                    mOwnTanks.Add(ti.Tid, ti);
                }
            }
        }
        else
        {
            Clear();
        }
    }

    public Dictionary<string, object> Serialize()
    {
        Dictionary<string, object> dict = new Dictionary<string, object>();
        dict.Add("userid", mAccount);
        dict.Add("nick", mNickname);
        dict.Add("lv", mLevel);
        dict.Add("exp", mExp);
        dict.Add("team", mTeam);
        dict.Add("pic", mPicUri);
        dict.Add("new_status", mBeginnerLevel);
        dict.Add("flag", mCountry);
        // Each tank is serialized by its own TankInfo.Serialize and the results are collected into
        // a list under "tanks".
        List<Dictionary<string, object>> tankSet = new List<Dictionary<string, object>>();
        var objs = mOwnTanks.Values;
        foreach (var ti in objs)
        {
            tankSet.Add(ti.Serialize());
        }
        dict.Add("tanks", tankSet);
        return dict;
    }

    /// <summary>
    /// Sets the team directly without touching other fields. A later Refresh overwrites it.
    /// </summary>
    public void SetTeam(int i) { mTeam = i; }

    private void Clear()
    {
        mAccount = string.Empty;
        mNickname = string.Empty;
        mLevel = 0;
        mExp = 0;
        mTeam = -1;
        mPicUri = string.Empty;
        mBeginnerLevel = string.Empty;
        mOwnTanks.Clear();
    }
}
