/*
 * Turns a list of loosely typed dictionaries, such as decoded server data, into DailyActMission
 * records for daily activity missions. Parse walks the list, builds one record per dictionary
 * element through the private constructor, and logs and skips anything else. A null list is logged
 * and gives an empty list rather than null. Each field is read by key through Utility with a
 * fallback argument of 0 or an empty string, and the numeric "flag" value is cast to MissionFlag.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Ixvirex.Tank.UI.V3
{
    public class DailyActMission
    {
        public string Id { get; private set; }
        public int Num { get; private set; }
        public int MaxNum { get; private set; }
        public string Gift1Id { get; private set; }
        public string Gift2Id { get; private set; }
        public string Gift3Id { get; private set; }
        public int ActivityGift { get; private set; }
        public MissionFlag Flag { get; private set; }
        public int Percent { get; private set; }
        public int LinkPage { get; private set; }

        /// <summary>
        /// Private, so records are built only through Parse, from an element already checked to be
        /// a non-null dictionary.
        /// </summary>
        private DailyActMission(Dictionary<string, object> dic)
        {
            Id = Utility.GetStringValue(dic, "id", string.Empty);
            Num = Utility.GetIntValue(dic, "num", 0);
            MaxNum = Utility.GetIntValue(dic, "max_num", 0);
            Gift1Id = Utility.GetStringValue(dic, "gift1", string.Empty);
            Gift2Id = Utility.GetStringValue(dic, "gift2", string.Empty);
            Gift3Id = Utility.GetStringValue(dic, "gift3", string.Empty);
            ActivityGift = Utility.GetIntValue(dic, "act_gift", 0);
            LinkPage = Utility.GetIntValue(dic, "link", 0);
            int flag = Utility.GetIntValue(dic, "flag", 0);
            try
            {
                Flag = (MissionFlag)flag;
            }
            catch (Exception ex)
            {
                Flag = MissionFlag.Progress;
                DebugHelper.LogError(string.Format("DailyActMission.Flag parse error, value is {0}, error:{1}, set as {2}", flag, ex.Message, Flag));
            }
            Percent = Utility.GetIntValue(dic, "percent", 0);
        }

        /// <summary>
        /// Returns a new list on every call, possibly empty, so callers can iterate without a null
        /// check.
        /// </summary>
        public static List<DailyActMission> Parse(List<object> objs)
        {
            List<DailyActMission> list = new List<DailyActMission>();
            if (objs != null)
            {
                foreach (var obj in objs)
                {
                    // Elements of any other type, null entries included, fail this cast and are
                    // skipped with a logged error, so the result can be shorter than the input.
                    var item = obj as Dictionary<string, object>;
                    if (item != null)
                    {
                        list.Add(new DailyActMission(item));
                    }
                    else
                    {
                        DebugHelper.LogError("DailyActMission.Parse(), element is not Dictionary<string, object>");
                    }
                }
            }
            else
            {
                DebugHelper.LogError("DailyActMission.Parse(), data is null");
            }
            return list;
        }
    }
}
