/*
 * JsonFx converter that writes a Vector3 as an object with keys x, y and z, passing each float
 * through CastFloatToBase64, and reads it back through CastFloatFromBase64. Only Vector3 is
 * accepted; any other type throws.
 */
using System;
using System.Collections.Generic;
using JsonFx.Json;
using UnityEngine;

public class Float3Converter : JsonConverter {
    public Float3Converter () 
    {
    }

    public override bool CanConvert (Type t)
    {
        return t == typeof (Vector3);
    }

    public override Dictionary<string, object> WriteJson (Type type, object value)
    {
        if (type == typeof (Vector3)) {
            return CastVector3ToDictionary ((Vector3)value);
        } else {
            throw new JsonSerializationException ("Can not do WriteJson with type \"" + type + "\".");
        }
    }

    public override object ReadJson (Type type, Dictionary<string, object> value)
    {
        if (type == typeof (Vector3)) {
            return CastVector3FromDictionary (value);
        } else {
            throw new JsonDeserializationException ("Can not do ReadJson with type \"" + type + "\".", -1);
        }
    }

    public static Vector3 CastVector3FromDictionary (Dictionary<string, object> value)
    {
        Vector3 result = Vector3.zero;
        // Any failure, such as a missing "z" key or a value CastFloatFromBase64 rejects, resets
        // the whole vector to Vector3.zero rather than keeping the parsed x and y.
        try {
            result = new Vector3 (
                    CastFloatFromBase64 (Convert.ToString (value ["x"])),
                    CastFloatFromBase64 (Convert.ToString (value ["y"])),
                    CastFloatFromBase64 (Convert.ToString (value ["z"])));
        } catch (Exception) {
            result = Vector3.zero;
        }
        return result;
    }

    public static Dictionary<string, object> CastVector3ToDictionary (Vector3 value)
    {
        // These keys must match the ones CastVector3FromDictionary reads, or round trips come back
        // as zero.
        Dictionary<string, object> result = new Dictionary<string, object> ();

        result.Add ("x", CastFloatToBase64 (value.x));
        result.Add ("y", CastFloatToBase64 (value.y));
        result.Add ("z", CastFloatToBase64 (value.z));

        return result;
    }
}
