/*
 * Holds one match participant built from a loosely typed dictionary with short keys, and turns it
 * back into dictionaries for different receivers. The constructor falls back to defaults for
 * missing keys, reads the tank and its crew from the same tank entry, and builds one sub-weapon
 * per gun2s entry. ToOthers and ToMe share the long-key fields from ToClient and differ only in
 * the tank view they embed. SerializeToClient writes the short keys the constructor reads.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using JsonFx.Json;

public class PlayerInfo2
{
    private string mAccount;
    private string mNickname;
    private string mPic;
    private string mCountry;
    private string mLegionShortName;
    private int mLevel;
    private int mTeam;
    private int mRob;
    private bool mIsAI;
    private string mAiAct;
    private string mClientVersion;

    private TankInfo3 mTankInfo;
    private List<SubWeaponInfo2> mSubWeapons;
    private List<Driver> mDrivers;

    internal PlayerInfo2(Dictionary<string, object> dict, bool isAI)
    {
        List<object> subWeapons = new List<object>();
        mAccount = Ixvirex.Utility.GetStringValue(dict, "userid", string.Empty);
        mNickname = Ixvirex.Utility.GetStringValue(dict, "nick", string.Empty);
        mPic = Ixvirex.Utility.GetStringValue(dict, "pic", string.Empty);
        mCountry = Ixvirex.Utility.GetStringValue(dict, "flag", string.Empty);
        mLevel = Ixvirex.Utility.GetIntValue(dict, "lv", 0);
        mRob = Ixvirex.Utility.GetIntValue(dict, "rob", 0);
        // Team defaults to -1, while the other numbers default to 0.
        mTeam = Ixvirex.Utility.GetIntValue(dict, "team", -1);
        mLegionShortName = Ixvirex.Utility.GetStringValue(dict, "legion_tag", string.Empty);
        // A missing tank entry is replaced by an empty dictionary before TankInfo3 parses it.
        mTankInfo = new TankInfo3((Dictionary<string, object>)Ixvirex.Utility.GetDictionaryValue(dict, "tank", new Dictionary<string, object>()));
        // The crew rides in the tank entry, as in a garage tank's "driver_info".
        mDrivers = Driver.Parse(Ixvirex.Utility.GetListValue((Dictionary<string, object>)Ixvirex.Utility.GetDictionaryValue(dict, "tank", new Dictionary<string, object>()), "driver_info", null));
        // The empty list made above is the default, so a missing gun2s leaves no sub-weapons. An
        // entry that is not a dictionary becomes null through the as cast.
        subWeapons = Ixvirex.Utility.GetListValue(dict, "gun2s", subWeapons);
        mSubWeapons = new List<SubWeaponInfo2>();
        for (int i = 0; i < subWeapons.Count; ++i)
        {
            mSubWeapons.Add(new SubWeaponInfo2(subWeapons[i] as Dictionary<string, object>));
        }
        mIsAI = isAI;
        mAiAct = Ixvirex.Utility.GetStringValue(dict, "ai_act", string.Empty);
        // The version is fixed here and not read from the dictionary.
        mClientVersion = "2.0";
    }

    public string Account
    {
        get { return mAccount; }
    }

    public string Nickname
    {
        get { return mNickname; }
    }

    public string Pic
    {
        get { return mPic; }
    }

    public string Country
    {
        get { return mCountry; }
    }

    public string LegionShortName
    {
        get { return mLegionShortName; }
    }

    public int Level
    {
        get { return mLevel; }
    }

    public int Rob
    {
        get { return mRob; }
    }

    public int Team
    {
        get { return mTeam; }
    }

    public TankInfo3 TankInfo
    {
        get { return mTankInfo; }
    }

    public List<Driver> Drivers
    {
        get { return mDrivers; }
    }

    public SubWeaponInfo2[] SubWeapons
    {
        // ToArray copies the list, so callers cannot add or remove this player's sub-weapons,
        // though the elements are shared.
        get { return mSubWeapons.ToArray(); }
    }

    internal bool IsAI
    {
        get { return mIsAI; }
    }

    internal string AiAct
    {
        get { return mAiAct; }
    }

    internal string ClientVersion
    {
        get { return mClientVersion; }
    }

    public SubWeaponInfo2 GetSubWeapon(string id, bool need_fallback = true)
    {
        SubWeaponInfo2 result = null;

        // An empty list yields null. With fallback on, the first sub-weapon is returned unless an
        // exact, case-sensitive id match exists: for ids A and B, asking for C gives A and asking
        // for B gives B. With fallback off, only an exact match is returned.
        if (mSubWeapons.Count > 0)
        {
            if (need_fallback)
            {
                result = mSubWeapons[0]; //fallback
            }
            for (int i = 0; i < mSubWeapons.Count; ++i)
            {
                if (string.Equals(id, mSubWeapons[i].Id))
                {
                    result = mSubWeapons[i];
                    break;
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Uses long key names such as nickname, country and level instead of the constructor's nick,
    /// flag and lv.
    /// </summary>
    private Dictionary<string, object> ToClient()
    {
        Dictionary<string, object> dict = new Dictionary<string, object>();
        dict.Add("userid", mAccount);
        dict.Add("nickname", mNickname);
        dict.Add("country", mCountry);
        dict.Add("pic", mPic);
        dict.Add("level", mLevel);
        dict.Add("team", mTeam);
        dict.Add("rob", mRob);
        dict.Add("legion_tag", mLegionShortName);
        return dict;
    }

    public Dictionary<string, object> ToOthers()
    {
        // ToClient never adds a tank key, so this Add does not hit a duplicate.
        Dictionary<string, object> dict = ToClient();
        dict.Add("tank", mTankInfo.ToOthers());
        return dict;
    }

    public Dictionary<string, object> ToMe()
    {
        Dictionary<string, object> dict = ToClient();
        dict.Add("tank", mTankInfo.ToMe());
        return dict;
    }

    public Dictionary<string, object> SerializeToClient()
    {
        Dictionary<string, object> dict = new Dictionary<string, object>();
        List<object> l = new List<object>();
        System.Text.StringBuilder sb = new System.Text.StringBuilder();
        JsonWriter w = new JsonWriter(sb);
        dict.Add("userid", mAccount);
        dict.Add("nick", mNickname);
        dict.Add("pic", mPic);
        dict.Add("flag", mCountry);
        dict.Add("lv", mLevel);
        dict.Add("team", mTeam);
        dict.Add("rob", mRob);
        dict.Add("legion_tag", mLegionShortName);
        dict.Add("tank", mTankInfo.SerializeToClient());
        // Sub-weapons go in a list under gun2s, the key the constructor reads them from.
        for (int i = 0; i < mSubWeapons.Count; ++i)
        {
            l.Add(mSubWeapons[i].SerializeToClient());
        }
        dict.Add("gun2s", l);
        return dict;
    }
}
