/*
 * A read-only snapshot of an NPC, built once from a server dictionary. A dictionary is parsed by
 * Refresh; anything else resets the fields through Clear.
 */
using UnityEngine;
using System.Collections.Generic;
using Ixvirex;

public class NPCInfo
{
    public NPCInfo(object obj)
    {
        Dictionary<string, object> dict = obj as Dictionary<string, object>;
        if (dict != null)
        {
            Refresh(dict);
        }
        else
        {
            Clear();
        }
    }

    readonly Dictionary<int, TankInfo> mOwnTanks = new Dictionary<int, TankInfo>();

    private string mName;

    public string Name
    {
        get { return mName; }
    }

    private string mPic;

    public string Pic
    {
        get { return mPic; }
    }

    private int mLevel;

    public int Level
    {
        get { return mLevel; }
    }

    private string mRankName;

    public string LevelName
    {
        get { return mRankName; }
    }

    private int mTeam;

    public int Team
    {
        get { return mTeam; }
    }

    public List<TankInfo> OwnTanks
    {
        // Returns a new list on each call, so changing it leaves mOwnTanks untouched.
        get { return new List<TankInfo>(mOwnTanks.Values); }
    }

    private void Refresh(Dictionary<string, object> dict)
    {
        object val;
        // Each field falls back to an empty string or 0 when its key is missing.
        mName = Utility.ConvertToString(((dict.TryGetValue("nick", out val) ? val : string.Empty)), string.Empty);
        mPic = Utility.ConvertToString(((dict.TryGetValue("pic", out val) ? val : string.Empty)), string.Empty);
        mLevel = Utility.ConvertToInt32(((dict.TryGetValue("lv", out val) ? val : 0)), 0);
        mRankName = Utility.ConvertToString(((dict.TryGetValue("lv_name", out val) ? val : string.Empty)), string.Empty);
        // A missing team reads as 0 here, while a non-dictionary input gets -1 from Clear.
        mTeam = Utility.ConvertToInt32(((dict.TryGetValue("team", out val) ? val : 0)), 0);
        TankInfo ti = null;
        // Tanks must arrive as an array of dictionaries; any other type leaves the tank map empty.
        // Two tanks with the same Tid make Dictionary.Add throw.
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

    private void Clear()
    {
        mName = string.Empty;
        mPic = string.Empty;
        mLevel = 0;
        mRankName = string.Empty;
        mTeam = -1;
        mOwnTanks.Clear();
    }
}
