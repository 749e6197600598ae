/*
 * Builds pending friend invite records from a server reply list. It keeps only dictionary entries
 * and reads each field by a fixed key, using an empty or zero default. CommunityData caches the
 * result and removes entries by UID when an invite is accepted or rejected.
 */
using System.Collections.Generic;
using Ixvirex;
using Ixvirex.Tank;

public class FriendInviteData
{
    public string UID;
    public string Nickname;
    public string Country;
    public string LegionName;
    public string Message;
    public int Level;

    public FriendInviteData(string uid, string nickname, string country, string legionName, string msg, int level)
    {
        UID = uid;
        Nickname = nickname;
        Country = country;
        LegionName = legionName;
        Message = msg;
        Level = level;
    }

    public FriendInviteData(Dictionary<string, object> dict)
    {
        // UID comes from the "muid" key, the same key the friend and blacklist records use, and it
        // is the value that accept and reject match on.
        UID = dict.GetStringValue("muid", string.Empty);
        Nickname = dict.GetStringValue("name", string.Empty);
        Country = dict.GetStringValue("flag", string.Empty);
        LegionName = dict.GetStringValue("legion_name", string.Empty);
        Message = dict.GetStringValue("msg", string.Empty);
        Level = dict.GetIntValue("level", 0);
    }

    public static List<FriendInviteData> Parse(List<object> objsList)
    {
        List<FriendInviteData> dataList = new List<FriendInviteData>();
        if (objsList != null)
        {
            for (int index = 0; index < objsList.Count; ++index)
            {
                // invite as Dictionary<string, object>
                var invite = objsList[index] as Dictionary<string, object>;
                // Non-dictionary entries are dropped without a log; only a null list is logged,
                // and it still returns an empty list.
                if (invite != null)
                    dataList.Add(new FriendInviteData(invite));
            }
        }
        else
            DebugHelper.LogError("friend invite as Dictionary<string, object> is null");

        return dataList;
    }
}
