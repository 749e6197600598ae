/*
 * Lets JsonFx read and write PlayerInfo by handing the work to PlayerInfo's own Serialize method
 * and its dictionary constructor.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using JsonFx.Json;


public class PlayerInfoConverter : JsonConverter
{
    public override bool CanConvert(Type t)
    {
        return t == typeof(PlayerInfo);
    }

    /// <summary>
    /// Throws for any other type or a null value; the result of Serialize is cast to a string-keyed
    /// dictionary.
    /// </summary>
    public override Dictionary<string, object> WriteJson(Type type, object value)
    {
        // fill data
        if (type == typeof(PlayerInfo))
        {
            var playerInfo = value as PlayerInfo;
            if (playerInfo != null)
            {
                return (Dictionary<string, object>)playerInfo.Serialize();
            }
        }
        throw new JsonSerializationException("Can not do WriteJson with type \"" + type + "\".");
    }

    /// <summary>
    /// Builds a new PlayerInfo from the parsed dictionary; any other type throws.
    /// </summary>
    public override object ReadJson(Type type, Dictionary<string, object> value)
    {
        if (type == typeof(PlayerInfo))
        {
            return new PlayerInfo(value);
        }
        else
        {
            throw new JsonDeserializationException("Can not do ReadJson with type \"" + type + "\".", -1);
        }
    }
}
