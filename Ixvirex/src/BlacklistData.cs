/*
 * Turns server reply entries into blacklist records. Parse walks a raw reply list, keeps only the
 * entries that are string-keyed dictionaries and passes each one to the dictionary constructor.
 * That constructor reads fixed keys and uses an empty string or zero for any key that is absent.
 */
using System.Collections.Generic;
using Ixvirex;
using Ixvirex.Tank;

public class BlacklistData
{
    public string UID;
    public string Nickname;
    public string Country;
    public string LegionName;
    public int Level;

    public BlacklistData(string uid, string nickname, string country, string legionName, int level)
    {
        UID = uid;
        Nickname = nickname;
        Country = country;
        LegionName = legionName;
        Level = level;
    }

    public BlacklistData(Dictionary<string, object> dict)
    {
        UID = dict.GetStringValue("muid", string.Empty);
        Nickname = dict.GetStringValue("name", string.Empty);
        Country = dict.GetStringValue("flag", string.Empty);
        LegionName = dict.GetStringValue("legion_name", string.Empty);
        Level = dict.GetIntValue("level", 0);
    }

    /// <summary>
    /// Never returns null. A null input logs an error and yields an empty list, and non-dictionary
    /// entries are skipped, so [dict, "x", null, dict] gives two records.
    /// </summary>
    public static List<BlacklistData> Parse(List<object> objsList)
    {
        List<BlacklistData> dataList = new List<BlacklistData>();
        if (objsList != null)
        {
            for (int index = 0; index < objsList.Count; ++index)
            {
                // blacklist as Dictionary<string, object>
                var b = objsList[index] as Dictionary<string, object>;
                if (b != null)
                    dataList.Add(new BlacklistData(b));
            }
        }
        else
            DebugHelper.LogError("blacklist as Dictionary<string, object> is null");

        return dataList;
    }
}
