/*
 * Converts server friend entries into friend records. Parse filters a raw reply list down to
 * string-keyed dictionaries and builds one record per dictionary, reading fixed keys. A missing
 * key becomes an empty string or 0, and CommunityData stores the result as its friend list.
 */
using System.Collections.Generic;
using Ixvirex;
using Ixvirex.Tank;

public class FriendData
{
    public string UID;
    public string Nickname;
    public string Country;
    public string LegionName;
    public string Message;
    public string EquipTank;
    public int LastPlay;
    public int Status;
    public int Level;
    public int BestScore;

    public FriendData(string uid, string nickname, string country, string legionName, string msg, string tank, int lastPlay, int status, int level, int score)
    {
        UID = uid;
        Nickname = nickname;
        Country = country;
        LegionName = legionName;
        Message = msg;
        EquipTank = tank;
        LastPlay = lastPlay;
        Status = status;
        Level = level;
        BestScore = score;
    }

    public FriendData(Dictionary<string, object> dict)
    {
        UID = dict.GetStringValue("muid", string.Empty);
        Nickname = dict.GetStringValue("name", string.Empty);
        Country = dict.GetStringValue("flag", string.Empty);
        LegionName = dict.GetStringValue("legion_name", string.Empty);
        Message = dict.GetStringValue("msg", string.Empty);
        EquipTank = dict.GetStringValue("tank", string.Empty);
        // LastPlay, Status, Level and BestScore keep the raw integers from the reply. A missing
        // key reads as 0, which cannot be told apart from a real 0.
        LastPlay = dict.GetIntValue("last_play", 0);
        Status = dict.GetIntValue("status", 0);
        Level = dict.GetIntValue("level", 0);
        BestScore = dict.GetIntValue("best_score", 0);
    }

    /// <summary>
    /// Null input logs an error and returns an empty list rather than null. A string or null entry
    /// is skipped, so a three-entry reply with one non-dictionary entry yields two friends.
    /// </summary>
    public static List<FriendData> Parse(List<object> objsList)
    {
        List<FriendData> dataList = new List<FriendData>();
        if (objsList != null)
        {
            for (int index = 0; index < objsList.Count; ++index)
            {
                // friend as Dictionary<string, object>
                var f = objsList[index] as Dictionary<string, object>;
                if (f != null)
                    dataList.Add(new FriendData(f));
            }
        }
        else
            DebugHelper.LogError("friend as Dictionary<string, object> is null");

        return dataList;
    }
}
