/*
 * JsonFx converter for Vector4 and Quaternion that stores each as an x, y, z, w object of
 * CastFloatToBase64 values and decodes them with CastFloatFromBase64. WriteJson and ReadJson
 * dispatch on the declared type, so one four-key layout serves both types. Any other type throws a
 * serialization or deserialization exception.
 */
using System;
using System.Collections.Generic;
using JsonFx.Json;
using UnityEngine;

public class Float4Converter : JsonConverter {
	public Float4Converter()
	{

	}
	
	public override bool CanConvert(Type t)
	{
		return t == typeof(Vector4) || t == typeof(Quaternion);
	}
	
	public override Dictionary<string, object> WriteJson(Type type, object value)
	{
		if (type == typeof(Vector4)) {
            return CastFloat4ToDictionary((Vector4)value);
		}
        else if (type == typeof(Quaternion)) {
            // The cast to Quaternion selects the Quaternion overload of CastFloat4ToDictionary at
            // compile time. Both overloads emit identical keys.
            return CastFloat4ToDictionary((Quaternion)value);
        }
		else {
			throw new JsonSerializationException("Can not do WriteJson with type \"" + type + "\".");
		}
	}
	
	public override object ReadJson(Type type, Dictionary<string, object> value)
	{
		if (type == typeof(Vector4)) 
        {
            return CastVector4FromDictionary(value);
		}
        else if (type == typeof(Quaternion)) 
        {
            // The layouts are identical, so the requested type, not the data, decides whether a
            // Vector4 or a Quaternion comes back.
            return CastQuaternionFromDictionary(value);
        }
        else {
			throw new JsonDeserializationException("Can not do ReadJson with type \"" + type + "\".", -1);
		}
	}

    public static Vector4 CastVector4FromDictionary (Dictionary<string, object> value)
    {
        // A missing key or a bad component yields Vector4.zero for the whole value.
        Vector4 result = Vector4.zero;
        try {
            result = new Vector4(
                CastFloatFromBase64(Convert.ToString(value["x"])),
                CastFloatFromBase64(Convert.ToString(value["y"])),
                CastFloatFromBase64(Convert.ToString(value["z"])),
                CastFloatFromBase64(Convert.ToString(value["w"])));
        } catch (Exception) {
            result = Vector4.zero;
        }
        return result;
    }

    public static Quaternion CastQuaternionFromDictionary (Dictionary<string, object> value)
    {
        // Falls back to identity rather than zero, because an all-zero quaternion is not a usable
        // rotation. A single bad component resets all four.
        Quaternion result = Quaternion.identity;
        try {
            result = new Quaternion(
                CastFloatFromBase64(Convert.ToString(value["x"])),
                CastFloatFromBase64(Convert.ToString(value["y"])),
                CastFloatFromBase64(Convert.ToString(value["z"])),
                CastFloatFromBase64(Convert.ToString(value["w"])));
        } catch (Exception) {
            result = Quaternion.identity;
        }
        return result;
    }
	
	/// <summary>
	/// Writes the same x, y, z, w keys that CastVector4FromDictionary and
	/// CastQuaternionFromDictionary read.
	/// </summary>
	public static Dictionary<string, object> CastFloat4ToDictionary (Vector4 value)
	{
		Dictionary<string, object> result = new Dictionary<string, object> ();  
		
		result.Add ("x", CastFloatToBase64 (value.x));
		result.Add ("y", CastFloatToBase64 (value.y));
		result.Add ("z", CastFloatToBase64 (value.z));
		result.Add ("w", CastFloatToBase64 (value.w));
		
		return result;
	}

    public static Dictionary<string, object> CastFloat4ToDictionary(Quaternion value)
    {
        Dictionary<string, object> result = new Dictionary<string, object>();

        result.Add("x", CastFloatToBase64(value.x));
        result.Add("y", CastFloatToBase64(value.y));
        result.Add("z", CastFloatToBase64(value.z));
        result.Add("w", CastFloatToBase64(value.w));

        return result;
    }
}
