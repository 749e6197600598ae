/*
 * Lets JsonFx read and write TeamReport by handing the work to the report's own Serialize method
 * and its dictionary constructor.
 */
using UnityEngine;
using System.Collections.Generic;
using JsonFx.Json;
using System;

public class TeamReportConverter : JsonConverter
{
    public override bool CanConvert(Type t)
    {
        return t == typeof(TeamReport);
    }

    /// <summary>
    /// Returns Serialize's dictionary as is and throws for any other type or a null value.
    /// </summary>
    public override Dictionary<string, object> WriteJson(Type type, object value)
    {
        // fill data
        if (type == typeof(TeamReport))
        {
            var tm = value as TeamReport;
            if (tm != null)
            {
                return tm.Serialize();
            }
        }
        throw new JsonSerializationException("Can not do WriteJson with type \"" + type + "\".");
    }

    /// <summary>
    /// Builds a new TeamReport from the parsed dictionary; any other type throws.
    /// </summary>
    public override object ReadJson(Type type, Dictionary<string, object> value)
    {
        if (type == typeof(TeamReport))
        {
            return new TeamReport(value);
        }
        else
        {
            throw new JsonDeserializationException("Can not do ReadJson with type \"" + type + "\".", -1);
        }
    }
}
