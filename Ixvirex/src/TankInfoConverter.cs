/*
 * Lets JsonFx read and write TankInfo by handing the work to TankInfo's own Serialize method and
 * its dictionary constructor.
 */
using JsonFx.Json;
using System;
using System.Collections.Generic;
using UnityEngine;

public class TankInfoConverter : JsonConverter
{
    public override bool CanConvert(Type t)
    {
        return t == typeof(TankInfo);
    }

    /// <summary>
    /// Throws for any other type or a null value; the result of Serialize is cast to a string-keyed
    /// dictionary.
    /// </summary>
    public override Dictionary<string, object> WriteJson(Type type, object value)
    {
        // fill data
        if (type == typeof(TankInfo))
        {
            var tankInfo = value as TankInfo;
            if (tankInfo != null)
            {
                return (Dictionary<string, object>)tankInfo.Serialize();
            }
        }
        throw new JsonSerializationException("Can not do WriteJson with type \"" + type + "\".");
    }

    /// <summary>
    /// Builds a new TankInfo from the parsed dictionary; any other type throws.
    /// </summary>
    public override object ReadJson(Type type, Dictionary<string, object> value)
    {
        if (type == typeof(TankInfo))
        {
            return new TankInfo(value);
        }
        else
        {
            throw new JsonDeserializationException("Can not do ReadJson with type \"" + type + "\".", -1);
        }
    }
}
