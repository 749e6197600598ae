/*
 * Parses one legion's details and member list from a string-keyed dictionary reply. Update copies
 * each field, rebuilds Members and sorts them by position, then by name. The object constructor
 * and Convert both go through Update, so IsReady tells whether a dictionary was actually parsed.
 */
using System.Collections.Generic;
using Ixvirex;

public class LegionData
{
    public string Id;
    public string Name;
    public string Tag;
    public string Info;
    public int Score;
    public int Max;

    public int Number;
    public float Time;
    public LegionType Type;
    public List<LegionMemberData> Members;
    public int Rank;
    public string Level;
    public bool IsReady;

    /// <summary>The player's standing, as get_legion_info's nonzero reply codes give it (LegionStatus's values).</summary>
    public enum PlayerLegeionStatus { NotInLegion = LegionStatus.NoLegion, InLegion = LegionStatus.InLegion, WaitForVerifing = LegionStatus.WaitForVerifing }
    public LegionData()
    {
      IsReady = false;
    }
    public LegionData(object value)
    {
        Update(value);
    }

    public void AddMembers(List<object> objs)
    {
        foreach(object obj in objs)
        {
            Members.Add(new LegionMemberData(obj));
        }
    }

    public void Update(object value)
    {
        // Any non-dictionary input leaves every field as it was, including IsReady.
        Dictionary<string, object> data = value as Dictionary<string, object>;
        if (data != null)
        {
          IsReady = true;
          Id = data.GetStringValue("id", string.Empty);
          Name = data.GetStringValue("name", string.Empty);
          Tag = data.GetStringValue("tag", string.Empty);
          Info = data.GetStringValue("info", string.Empty);
          Score = data.GetIntValue("score", 0);
          Max = data.GetIntValue("max", 0);
          Number = data.GetIntValue("num", 0);
          // Turns a relative seconds value into a point on the realtimeSinceStartup clock: at
          // 120.5 s since startup with time 30, Time becomes 150.5.
          Time = UnityEngine.Time.realtimeSinceStartup + data.GetIntValue("time", 0);
          Type = (LegionType)data.GetIntValue("type", 0);
          Level = data.GetStringValue("level", string.Empty);
          Rank = data.GetIntValue("rank", 0);
          // A fresh list on each call, so members from an earlier Update are dropped rather than
          // merged.
          Members = new List<LegionMemberData>();
          List<object> members = data.GetListValue("member", null);
          if (members!=null)AddMembers(members);
          SortMembers();

        }
    }

    public void SortMembers()
    {
        Members.Sort(new System.Comparison<LegionMemberData>(SortByPosition));
    }

    private int SortByPosition(LegionMemberData lhs, LegionMemberData rhs)
    {
        // Orders by numeric position ascending, so None (0) comes before Leader (1), then
        // CoLeader, then Member.
        int compare = ((int)lhs.Position).CompareTo((int)rhs.Position);
        if (compare != 0)
        {
            return compare;
        }

        // Members with the same position fall back to a culture-sensitive name comparison, e.g.
        // two Members named Al and Bo sort Al first.
        return lhs.Name.CompareTo(rhs.Name);
    }

    public string GetTypeString()
    {
        switch (Type)
        {
            case LegionType.FreeJoin:
                return dfGuiTools.GetLang("lgn022");
            case LegionType.RequireVerify:
                return dfGuiTools.GetLang("lgn021");
            case LegionType.Closed:
                return dfGuiTools.GetLang("lgn023");
            default:
                return string.Empty;
        }
    }

    public static List<LegionData> Convert(object[] datas)
    {
        List<LegionData> legions = new List<LegionData>();
        // A null array yields an empty list rather than null.
        if (datas == null)
        {
            return legions;
        }
        foreach (object data in datas)
        {
            legions.Add(new LegionData(data));
        }
        return legions;
    }
}
