// Replacement for JsonFx: JsonWriter, writing objects as JSON text (through Newtonsoft.Json's writer).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;

namespace JsonFx.Json
{
	/// <summary>
	/// Writes null, strings, numbers, bools, enums (by name), dictionaries as objects, any other
	/// sequence as an array, and other objects as objects of their public fields and read-write
	/// properties (under [JsonName] when given). A converter in the settings that accepts a value's
	/// type writes that value as the dictionary it returns.
	/// </summary>
	public class JsonWriter
	{
		private const int MAX_DEPTH = 100;

		private readonly StringBuilder mOutput;
		private readonly JsonWriterSettings mSettings;

		public JsonWriter(StringBuilder output) : this(output, new JsonWriterSettings())
		{
		}

		public JsonWriter(StringBuilder output, JsonWriterSettings settings)
		{
			mOutput = output;
			mSettings = settings ?? new JsonWriterSettings();
		}

		public void Write(object value)
		{
			using (var text = new StringWriter(mOutput))
			{
				var writer = new Newtonsoft.Json.JsonTextWriter(text);
				writer.Formatting = mSettings.PrettyPrint ? Newtonsoft.Json.Formatting.Indented : Newtonsoft.Json.Formatting.None;
				WriteValue(writer, value, 0);
				writer.Flush();
			}
		}

		public static string Serialize(object value)
		{
			var output = new StringBuilder();
			new JsonWriter(output).Write(value);
			return output.ToString();
		}

		private void WriteValue(Newtonsoft.Json.JsonWriter writer, object value, int depth)
		{
			if (depth > MAX_DEPTH)
				throw new JsonSerializationException("The object graph is deeper than " + MAX_DEPTH + ".");

			if (value == null)
			{
				writer.WriteNull();
				return;
			}

			Type type = value.GetType();
			JsonConverter converter = mSettings.GetConverter(type);
			if (converter != null)
			{
				WriteValue(writer, converter.WriteJson(type, value), depth + 1);
				return;
			}

			if (type.IsEnum)
			{
				writer.WriteValue(value.ToString());
				return;
			}

			if (value is string || type.IsPrimitive || value is decimal || value is DateTime || value is Guid)
			{
				writer.WriteValue(value);
				return;
			}

			IDictionary dict = value as IDictionary;
			if (dict != null)
			{
				writer.WriteStartObject();
				foreach (DictionaryEntry entry in dict)
				{
					writer.WritePropertyName(Convert.ToString(entry.Key, System.Globalization.CultureInfo.InvariantCulture));
					WriteValue(writer, entry.Value, depth + 1);
				}
				writer.WriteEndObject();
				return;
			}

			IEnumerable items = value as IEnumerable;
			if (items != null)
			{
				writer.WriteStartArray();
				foreach (object item in items)
					WriteValue(writer, item, depth + 1);
				writer.WriteEndArray();
				return;
			}

			writer.WriteStartObject();
			foreach (KeyValuePair<string, MemberInfo> member in JsonMembers.Of(type))
			{
				writer.WritePropertyName(member.Key);
				WriteValue(writer, JsonMembers.GetValue(member.Value, value), depth + 1);
			}
			writer.WriteEndObject();
		}
	}
}
