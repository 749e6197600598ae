// Replacement for JsonFx: JsonConverter, the base of the game's converters for one type each.
using System;
using System.Collections.Generic;

namespace JsonFx.Json
{
	/// <summary>
	/// A converter added to the reader or writer settings turns the types it accepts into a JSON
	/// object (a dictionary) and back.
	/// </summary>
	public abstract class JsonConverter
	{
		public abstract bool CanConvert(Type t);

		public abstract Dictionary<string, object> WriteJson(Type type, object value);

		public abstract object ReadJson(Type type, Dictionary<string, object> value);

		/// <summary>
		/// The float converters (Float3Converter, Float4Converter) send each float as the base64
		/// text of its four bytes, so the value crosses the wire exactly.
		/// </summary>
		protected static string CastFloatToBase64(float value)
		{
			return Convert.ToBase64String(BitConverter.GetBytes(value));
		}

		protected static float CastFloatFromBase64(string value)
		{
			return BitConverter.ToSingle(Convert.FromBase64String(value), 0);
		}
	}
}
