/*
 * Reads one legion member from a string-keyed dictionary, taking each key in turn with an empty or
 * zero fallback, and turns the member's position into localized text.
 */
using System.Collections.Generic;
using Ixvirex;

public class LegionMemberData
{

    public enum LegionPosition
    {
        None = 0,
        Leader = 1,
        CoLeader = 2,
        Member = 3,
    }
    public string Account;
    public LegionPosition Position;
    public string Flag;
    public int Level;
    public string Name;
    public int Score;

    public int InactiveDays;

    public LegionMemberData(object value)
    {
        Dictionary<string, object> data = value as Dictionary<string, object>;
        Account = data.GetStringValue("account", string.Empty);
        // Values outside 1 to 3 still cast without error and give an empty position string.
        Position = (LegionPosition)data.GetIntValue("position", 0);
        Flag = data.GetStringValue("flag", string.Empty);
        Level = data.GetIntValue("level", 0);
        Name = data.GetStringValue("name", string.Empty);
        Score = data.GetIntValue("score", 0);
        // The last_play value is stored as is, with no conversion.
        InactiveDays = data.GetIntValue("last_play", 0);
    }

    public string GetPositionString()
    {
        switch (Position)
        {
            case LegionPosition.Leader:
                return dfGuiTools.GetLang("lgn037");
            case LegionPosition.CoLeader:
                return dfGuiTools.GetLang("lgn038");
            case LegionPosition.Member:
                return dfGuiTools.GetLang("lgn039");
            // None and any unlisted value show no label.
            default:
                return string.Empty;
        }
    }
}
