/*
 * Converts Beam values to and from JSON, referring to the beam's tank by its guid rather than
 * embedding the tank.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using JsonFx.Json;


public class BeamConverter : JsonConverter
{
    public override bool CanConvert(Type t)
    {
        return t == typeof(Beam);
    }

    /// <summary>
    /// Writes {"id": tank guid, "t": BeamTime}; any other type yields an empty dictionary.
    /// </summary>
    public override Dictionary<string, object> WriteJson(Type type, object value)
    {
        // get value
        object objValue = Convert.ChangeType(value, type);

        // fill data
        var data = new Dictionary<string, object>();
        if (type == typeof(Beam))
        {
            var beam = (Beam)objValue;
            data.Add("id", beam.BeamTank.guid);
            data.Add("t", beam.BeamTime);
        }

        return data;
    }

    /// <summary>
    /// Finds the tank through ManagedObject.Get and returns null when no Tank has that guid.
    /// </summary>
    public override object ReadJson(Type type, Dictionary<string, object> value)
    {
        if (type == typeof(Beam))
        {
			var target = ManagedObject.Get(Convert.ToString(value["id"])) as Tank;
			if(target)
                return new Beam(target, Convert.ToSingle(value["t"]));
            return null;
        }
        else
        {
            throw new JsonDeserializationException("Can not do ReadJson with type \"" + type + "\".", -1);
        }
    }
}
