// Replacement for JsonFx: JsonReader, reading JSON text (parsed by Newtonsoft.Json) into objects.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using Newtonsoft.Json.Linq;

namespace JsonFx.Json
{
	/// <summary>
	/// Untyped, a JSON object reads as Dictionary&lt;string, object&gt;, an array as object[] (or as
	/// an array of its items' type when they all have one, such as string[]), an
	/// integer as int when it fits (else long, else decimal), any other number as double, true and
	/// false as bool. Typed, the value is coerced to the type asked for: arrays and lists of it,
	/// dictionaries, enums from names or numbers, and classes whose public fields and properties
	/// are filled by name or [JsonName]. A converter in the settings that accepts a type is given
	/// that type's JSON object. Empty input reads as null; malformed input throws
	/// JsonDeserializationException; a value of the wrong shape for the type asked reads as null.
	/// </summary>
	public class JsonReader
	{
		private readonly string mInput;
		private readonly JsonReaderSettings mSettings;

		public JsonReader(string input) : this(input, new JsonReaderSettings())
		{
		}

		public JsonReader(string input, JsonReaderSettings settings)
		{
			mInput = input;
			mSettings = settings ?? new JsonReaderSettings();
		}

		public object Deserialize()
		{
			return Deserialize((Type)null);
		}

		public T Deserialize<T>()
		{
			object value = Deserialize(typeof(T));
			return value is T ? (T)value : default(T);
		}

		public object Deserialize(Type type)
		{
			if (string.IsNullOrEmpty(mInput) || mInput.Trim().Length == 0)
				return null;

			JToken token;
			try
			{
				var reader = new Newtonsoft.Json.JsonTextReader(new StringReader(mInput));
				reader.DateParseHandling = Newtonsoft.Json.DateParseHandling.None;
				reader.FloatParseHandling = Newtonsoft.Json.FloatParseHandling.Double;
				token = JToken.ReadFrom(reader);
			}
			catch (Newtonsoft.Json.JsonReaderException e)
			{
				throw new JsonDeserializationException(e.Message, e.LinePosition);
			}
			return Coerce(ToObject(token), type);
		}

		public static object Deserialize(string value)
		{
			return new JsonReader(value).Deserialize();
		}

		public static object Deserialize(string value, Type type)
		{
			return new JsonReader(value).Deserialize(type);
		}

		public static T Deserialize<T>(string value)
		{
			return new JsonReader(value).Deserialize<T>();
		}

		#region untyped

		private static object ToObject(JToken token)
		{
			switch (token.Type)
			{
			case JTokenType.Object:
				var dict = new Dictionary<string, object>();
				foreach (JProperty property in ((JObject)token).Properties())
					dict[property.Name] = ToObject(property.Value);
				return dict;
			case JTokenType.Array:
				var array = (JArray)token;
				var list = new object[array.Count];
				for (int i = 0; i < list.Length; i++)
					list[i] = ToObject(array[i]);
				// An array whose items are all of one type reads as an array of that type (string[], int[], ...).
				Type itemType = list.Length > 0 && list[0] != null ? list[0].GetType() : null;
				foreach (object item in list)
					if (item == null || item.GetType() != itemType)
						return list;
				if (itemType == null || itemType == typeof(object))
					return list;
				Array typed = Array.CreateInstance(itemType, list.Length);
				Array.Copy(list, typed, list.Length);
				return typed;
			case JTokenType.Integer:
				object number = ((JValue)token).Value;
				if (number is long)
				{
					long l = (long)number;
					if (l >= int.MinValue && l <= int.MaxValue)
						return (int)l;
					return l;
				}
				return decimal.Parse(number.ToString(), CultureInfo.InvariantCulture);
			case JTokenType.Float:
				return Convert.ToDouble(((JValue)token).Value, CultureInfo.InvariantCulture);
			case JTokenType.Null:
			case JTokenType.Undefined:
				return null;
			default:
				return ((JValue)token).Value;
			}
		}

		#endregion

		#region typed

		private object Coerce(object value, Type type)
		{
			if (type == null || type == typeof(object))
				return value;

			JsonConverter converter = mSettings.GetConverter(type);
			if (converter != null)
				return converter.ReadJson(type, value as Dictionary<string, object>);

			if (value == null)
				return type.IsValueType ? Activator.CreateInstance(type) : null;

			Type underlying = Nullable.GetUnderlyingType(type);
			if (underlying != null)
				return Coerce(value, underlying);

			if (type.IsEnum)
			{
				if (value is string)
					return Enum.Parse(type, (string)value, true);
				return Enum.ToObject(type, Convert.ChangeType(value, Enum.GetUnderlyingType(type), CultureInfo.InvariantCulture));
			}

			if (type == typeof(string))
				return value is string ? value : Convert.ToString(value, CultureInfo.InvariantCulture);

			if (type.IsPrimitive || type == typeof(decimal))
			{
				try
				{
					return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
				}
				catch (Exception e)
				{
					if (e is FormatException || e is InvalidCastException || e is OverflowException)
						throw new JsonDeserializationException("Can not convert \"" + value + "\" to " + type + ".", -1);
					throw;
				}
			}

			object[] items = value as object[];
			if (items == null && value is Array typedItems)
			{
				items = new object[typedItems.Length];
				Array.Copy(typedItems, items, items.Length);
			}
			if (type.IsArray)
			{
				if (items == null)
					return null;
				Type element = type.GetElementType();
				Array array = Array.CreateInstance(element, items.Length);
				for (int i = 0; i < items.Length; i++)
					array.SetValue(Coerce(items[i], element), i);
				return array;
			}

			if (type.IsInstanceOfType(value))
				return value;

			Dictionary<string, object> dict = value as Dictionary<string, object>;
			if (type.IsGenericType)
			{
				Type[] args = type.GetGenericArguments();
				Type definition = type.GetGenericTypeDefinition();
				if (items != null && args.Length == 1 && type.IsAssignableFrom(typeof(List<>).MakeGenericType(args)))
				{
					IList list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(args));
					for (int i = 0; i < items.Length; i++)
						list.Add(Coerce(items[i], args[0]));
					return list;
				}
				if (dict != null && args.Length == 2 && type.IsAssignableFrom(typeof(Dictionary<,>).MakeGenericType(args)))
				{
					IDictionary result = (IDictionary)Activator.CreateInstance(typeof(Dictionary<,>).MakeGenericType(args));
					foreach (KeyValuePair<string, object> pair in dict)
						result[Coerce(pair.Key, args[0])] = Coerce(pair.Value, args[1]);
					return result;
				}
				if (definition == typeof(List<>) || definition == typeof(Dictionary<,>))
					return null;
			}

			if (dict == null || type.IsInterface || type.IsAbstract)
				return null;

			object target = Activator.CreateInstance(type, true);
			foreach (KeyValuePair<string, MemberInfo> member in JsonMembers.Of(type))
			{
				object item;
				if (dict.TryGetValue(member.Key, out item))
					JsonMembers.SetValue(member.Value, target, Coerce(item, JsonMembers.TypeOf(member.Value)));
			}
			return target;
		}

		#endregion
	}
}
