// Replacement for JsonFx: JsonReaderSettings and JsonWriterSettings (converters, pretty printing).
using System;
using System.Collections.Generic;

namespace JsonFx.Json
{
	public class JsonReaderSettings
	{
		private readonly List<JsonConverter> mConverters = new List<JsonConverter>();

		public void AddTypeConverter(JsonConverter converter)
		{
			mConverters.Add(converter);
		}

		internal JsonConverter GetConverter(Type type)
		{
			return JsonWriterSettings.FindConverter(mConverters, type);
		}
	}

	public class JsonWriterSettings
	{
		private readonly List<JsonConverter> mConverters = new List<JsonConverter>();

		/// <summary>
		/// Indented output when true; compact by default.
		/// </summary>
		public bool PrettyPrint { get; set; }

		public void AddTypeConverter(JsonConverter converter)
		{
			mConverters.Add(converter);
		}

		internal JsonConverter GetConverter(Type type)
		{
			return FindConverter(mConverters, type);
		}

		internal static JsonConverter FindConverter(List<JsonConverter> converters, Type type)
		{
			for (int i = 0; i < converters.Count; i++)
			{
				if (converters[i].CanConvert(type))
					return converters[i];
			}
			return null;
		}
	}
}
