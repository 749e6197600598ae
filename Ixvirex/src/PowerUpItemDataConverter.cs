/*
 * Lets JsonFx read and write PowerUpItemData by handing the work to the item's own Serialize
 * method and its dictionary constructor.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using JsonFx.Json;

public class PowerUpItemDataConverter : JsonConverter
{
    public override bool CanConvert(Type t)
    {
        return t == typeof(PowerUpItemData);
    }

    /// <summary>
    /// Throws for any other type or a null value; the result of Serialize is cast to a string-keyed
    /// dictionary.
    /// </summary>
    public override Dictionary<string, object> WriteJson(Type type, object value)
    {
        // fill data
        if (type == typeof(PowerUpItemData))
        {
            var item = value as PowerUpItemData;
            if (item != null)
            {
                return (Dictionary<string, object>)item.Serialize();
            }
        }
        throw new JsonSerializationException("Can not do WriteJson with type \"" + type + "\".");
    }

    /// <summary>
    /// Builds a new PowerUpItemData from the parsed dictionary; any other type throws.
    /// </summary>
    public override object ReadJson(Type type, Dictionary<string, object> value)
    {
        if (type == typeof(PowerUpItemData))
        {
            return new PowerUpItemData(value);
        }
        else
        {
            throw new JsonDeserializationException("Can not do ReadJson with type \"" + type + "\".", -1);
        }
    }
}
