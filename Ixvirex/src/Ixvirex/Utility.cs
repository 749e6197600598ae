using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using JsonFx.Json;
using UnityEngine;

namespace Ixvirex
{
	/// <summary>
	/// Shared helpers. Values read from the server's JSON arrive as JsonFx gives them: objects as
	/// Dictionary&lt;string, object&gt;, arrays as object[] (or List&lt;object&gt;), numbers as boxed
	/// Int32, Int64 or Double, so every conversion takes any boxed number or numeric string and
	/// falls back to the given default when the value is missing or does not convert.
	/// </summary>
	public static class Utility
	{
		private static readonly DateTime UNIX_EPOCH = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

		#region Active
		public static void SetActive(GameObject go, bool active)
		{
			// The activeSelf check skips the call when the object is already in the requested
			// state.
			if (go != null && go.activeSelf != active)
				go.SetActive(active);
		}

		public static void SetActive(this Component component, bool active)
		{
			if (component != null)
				SetActive(component.gameObject, active);
		}
		#endregion

		#region Conversions
		public static int ConvertToInt32(this object value, int defaultValue = 0)
		{
			double number;
			// Fractions are truncated toward zero. So "3.9" gives 3 and -2.5 gives -2, while 3e10
			// is outside the int range and returns defaultValue.
			return ToDouble(value, out number) && number >= int.MinValue && number <= int.MaxValue ? (int)number : defaultValue;
		}

		public static short ConvertToInt16(this object value, short defaultValue = 0)
		{
			double number;
			return ToDouble(value, out number) && number >= short.MinValue && number <= short.MaxValue ? (short)number : defaultValue;
		}

		public static ushort ConvertToUInt16(this object value, ushort defaultValue = 0)
		{
			double number;
			// Negative values or values above the maximum return the default. For example, -1 and
			// 70000 both give defaultValue.
			return ToDouble(value, out number) && number >= 0 && number <= ushort.MaxValue ? (ushort)number : defaultValue;
		}

		public static uint ConvertToUInt32(this object value, uint defaultValue = 0)
		{
			double number;
			return ToDouble(value, out number) && number >= 0 && number <= uint.MaxValue ? (uint)number : defaultValue;
		}

		public static ulong ConvertToUInt64(this object value, ulong defaultValue = 0)
		{
			if (value is ulong)
				return (ulong)value;
			if (value is long || value is int)
				return Convert.ToInt64(value) >= 0 ? (ulong)Convert.ToInt64(value) : defaultValue;
			ulong result;
			if (value is string && ulong.TryParse((string)value, NumberStyles.Integer, CultureInfo.InvariantCulture, out result))
				return result;
			double number;
			return ToDouble(value, out number) && number >= 0 && number <= ulong.MaxValue ? (ulong)number : defaultValue;
		}

		public static long ConvertToInt64(this object value, long defaultValue = 0)
		{
			// Boxed Int32 and Int64 values return exactly, which avoids precision loss through
			// double for values above 2^53.
			if (value is long || value is int)
				return Convert.ToInt64(value);
			long result;
			if (value is string && long.TryParse((string)value, NumberStyles.Integer, CultureInfo.InvariantCulture, out result))
				return result;
			double number;
			return ToDouble(value, out number) && number >= long.MinValue && number <= long.MaxValue ? (long)number : defaultValue;
		}

		public static float ConvertToFloat(this object value, float defaultValue = 0f)
		{
			double number;
			return ToDouble(value, out number) ? (float)number : defaultValue;
		}

		public static double ConvertToDouble(this object value, double defaultValue = 0d)
		{
			double number;
			return ToDouble(value, out number) ? number : defaultValue;
		}

		public static bool ConvertToBool(this object value, bool defaultValue = false)
		{
			if (value is bool)
				return (bool)value;
			bool result;
			if (value is string && bool.TryParse((string)value, out result))
				return result;
			double number;
			return ToDouble(value, out number) ? number != 0 : defaultValue;
		}

		public static string ConvertToString(this object value, string defaultValue = "")
		{
			if (value == null)
				return defaultValue;
			if (value is string)
				return (string)value;
			IConvertible convertible = value as IConvertible;
			// Formatting uses the invariant culture, so 1.5 always becomes "1.5" whatever the
			// device locale.
			return convertible != null ? convertible.ToString(CultureInfo.InvariantCulture) : value.ToString();
		}

		private static bool ToDouble(object value, out double number)
		{
			number = 0;
			if (value == null)
				return false;
			string text = value as string;
			if (text != null)
				return double.TryParse(text.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out number);
			if (value is bool)
			{
				number = (bool)value ? 1 : 0;
				return true;
			}
			if (value is Enum || value is IConvertible && !(value is DateTime) && !(value is char))
			{
				try
				{
					number = Convert.ToDouble(value, CultureInfo.InvariantCulture);
					return true;
				}
				catch (Exception)
				{
					return false;
				}
			}
			return false;
		}
		#endregion

		#region Dictionary values
		private static object GetValue<TKey, TValue>(IDictionary<TKey, TValue> dict, TKey key)
		{
			TValue value;
			// The null check matters because Dictionary's TryGetValue throws on a null key. For
			// value-type keys the check is always true.
			return dict != null && key != null && dict.TryGetValue(key, out value) ? (object)value : null;
		}

		public static int GetIntValue<TKey, TValue>(this IDictionary<TKey, TValue> dict, TKey key, int defaultValue = 0)
		{
			return ConvertToInt32(GetValue(dict, key), defaultValue);
		}

		public static long GetLongValue<TKey, TValue>(this IDictionary<TKey, TValue> dict, TKey key, long defaultValue = 0)
		{
			return ConvertToInt64(GetValue(dict, key), defaultValue);
		}

		public static float GetFloatValue<TKey, TValue>(this IDictionary<TKey, TValue> dict, TKey key, float defaultValue = 0f)
		{
			return ConvertToFloat(GetValue(dict, key), defaultValue);
		}

		public static double GetDoubleValue<TKey, TValue>(this IDictionary<TKey, TValue> dict, TKey key, double defaultValue = 0d)
		{
			return ConvertToDouble(GetValue(dict, key), defaultValue);
		}

		public static string GetStringValue<TKey, TValue>(this IDictionary<TKey, TValue> dict, TKey key, string defaultValue = "")
		{
			return ConvertToString(GetValue(dict, key), defaultValue);
		}

		public static List<object> GetListValue<TKey, TValue>(this IDictionary<TKey, TValue> dict, TKey key, List<object> defaultValue = null)
		{
			return ToObjectList(GetValue(dict, key), defaultValue);
		}

		public static Dictionary<string, object> GetDictionaryValue<TKey, TValue>(this IDictionary<TKey, TValue> dict, TKey key, Dictionary<string, object> defaultValue = null)
		{
			// Only an exact Dictionary<string, object> matches. Any other dictionary type returns
			// defaultValue.
			return GetValue(dict, key) as Dictionary<string, object> ?? defaultValue;
		}
		#endregion

		#region List values
		private static object GetValue<T>(IList<T> list, int index)
		{
			return IndexExistCheck(list, index) ? (object)list[index] : null;
		}

		public static bool IndexExistCheck<T>(IList<T> list, int index)
		{
			return list != null && index >= 0 && index < list.Count;
		}

		public static int GetIntValue<T>(this IList<T> list, int index, int defaultValue = 0)
		{
			return ConvertToInt32(GetValue(list, index), defaultValue);
		}

		public static float GetFloatValue<T>(this IList<T> list, int index, float defaultValue = 0f)
		{
			return ConvertToFloat(GetValue(list, index), defaultValue);
		}

		public static string GetStringValue<T>(this IList<T> list, int index, string defaultValue = "")
		{
			return ConvertToString(GetValue(list, index), defaultValue);
		}

		public static List<object> GetListValue<T>(this IList<T> list, int index, List<object> defaultValue = null)
		{
			return ToObjectList(GetValue(list, index), defaultValue);
		}

		public static Dictionary<string, object> GetDictionaryValue<T>(this IList<T> list, int index, Dictionary<string, object> defaultValue = null)
		{
			return GetValue(list, index) as Dictionary<string, object> ?? defaultValue;
		}

		/// <summary>JSON arrays come as object[]; they are handed out as a new List.</summary>
		private static List<object> ToObjectList(object value, List<object> defaultValue)
		{
			// An existing List<object> is returned as the same instance, so changes to it reach
			// the source data. Any other sequence is copied into a new list.
			List<object> list = value as List<object>;
			if (list != null)
				return list;
			IEnumerable items = value as IEnumerable;
			// Strings and dictionaries are excluded even though both are enumerable. Otherwise a
			// string would become a list of chars and an object would become a list of key-value
			// pairs.
			if (items == null || value is string || value is IDictionary)
				return defaultValue;
			list = new List<object>();
			foreach (object item in items)
				list.Add(item);
			return list;
		}

		public static void AddRangeList<T>(this List<T> list, IEnumerable<T> items)
		{
			if (list != null && items != null)
				list.AddRange(items);
		}

		public static void Shuffle<T>(IList<T> list)
		{
			for (int i = list.Count - 1; i > 0; i--)
			{
				// This is a Fisher–Yates shuffle. The int overload of Random.Range excludes its
				// maximum, so i + 1 lets position i keep its own item.
				int j = UnityEngine.Random.Range(0, i + 1);
				T temp = list[i];
				list[i] = list[j];
				list[j] = temp;
			}
		}
		#endregion

		#region Time
		public static int GetUnixTime(this DateTime time)
		{
			// Local times are first converted to UTC, and fractional seconds are truncated. For
			// example, 1970-01-01 00:00:10.9 UTC gives 10.
			return (int)(time.ToUniversalTime() - UNIX_EPOCH).TotalSeconds;
		}

		/// <summary>Seconds since 1970 as a UTC time.</summary>
		public static DateTime GetDateTime(this int unixTime)
		{
			// For example, 86400 gives 1970-01-02 00:00 UTC.
			return UNIX_EPOCH.AddSeconds(unixTime);
		}
		#endregion

		#region Json
		/// <summary>The value as UTF-8 JSON bytes, as sent in RPCs.</summary>
		public static byte[] ToJson(object value)
		{
			return Encoding.UTF8.GetBytes(ToJsonString(value));
		}

		public static string ToJsonString(object value)
		{
			return JsonWriter.Serialize(value);
		}

		public static Dictionary<string, object> ToDictionary(this Stream stream)
		{
			// JSON whose top level is not an object returns null here.
			return ReadJson(stream) as Dictionary<string, object>;
		}

		public static List<object> ToList(this Stream stream)
		{
			return ToObjectList(ReadJson(stream), null);
		}

		private static object ReadJson(Stream stream)
		{
			// Disposing the StreamReader also closes the stream, so the caller cannot read the
			// stream again after ToDictionary or ToList.
			using (StreamReader reader = new StreamReader(stream, Encoding.UTF8))
				return new JsonReader(reader.ReadToEnd()).Deserialize();
		}
		#endregion

		#region Vectors as JSON lists
		/// <summary>[x, y, z], the list ToVector3 reads back.</summary>
		public static float[] ToArray(this Vector3 v)
		{
			return new float[] { v.x, v.y, v.z };
		}

		/// <summary>[x, y, z, w], the list ToQuaternion reads back.</summary>
		public static float[] ToArray(this Quaternion q)
		{
			return new float[] { q.x, q.y, q.z, q.w };
		}

		/// <summary>Missing or unreadable entries are 0.</summary>
		public static Vector3 ToVector3<T>(this IList<T> list)
		{
			return new Vector3(list.GetFloatValue(0), list.GetFloatValue(1), list.GetFloatValue(2));
		}

		/// <summary>An empty list gives the identity rotation; other missing entries are 0.</summary>
		public static Quaternion ToQuaternion<T>(this IList<T> list)
		{
			return list.Count == 0 ? Quaternion.identity : new Quaternion(list.GetFloatValue(0), list.GetFloatValue(1), list.GetFloatValue(2), list.GetFloatValue(3));
		}
		#endregion

		/// <summary>
		/// Rotation along the arc from <paramref name="from"/> to <paramref name="to"/>, continued past
		/// the end for t over 1 (extrapolation of network snapshots).
		/// </summary>
		public static Quaternion Sexrp(Quaternion from, Quaternion to, float t)
		{
			double dot = from.x * to.x + from.y * to.y + from.z * to.z + from.w * to.w;
			float sign = 1f;
			// q and -q describe the same rotation. Negating the dot product and the weight on `to`
			// makes the interpolation take the shorter arc.
			if (dot < 0)
			{
				dot = -dot;
				sign = -1f;
			}
			double a, b;
			// When the angle is nearly zero, sin(theta) approaches zero and the division would
			// blow up. Plain linear weights are used instead, and the normalisation below fixes
			// the resulting length.
			if (dot > 0.9999)
			{
				a = 1 - t;
				b = t;
			}
			else
			{
				double theta = Math.Acos(dot);
				double sin = Math.Sin(theta);
				// For t above 1, (1 - t) is negative and the path continues beyond `to`. At t = 2
				// the weights become -1 and 2cos(theta).
				a = Math.Sin((1 - t) * theta) / sin;
				b = Math.Sin(t * theta) / sin;
			}
			b *= sign;
			float x = (float)(a * from.x + b * to.x), y = (float)(a * from.y + b * to.y), z = (float)(a * from.z + b * to.z), w = (float)(a * from.w + b * to.w);
			// Dividing by the length returns a unit quaternion, even after the linear branch or
			// float rounding.
			float length = Mathf.Sqrt(x * x + y * y + z * z + w * w);
			return new Quaternion(x / length, y / length, z / length, w / length);
		}
	}

	/// <summary>
	/// The extension method gives every object a ToJson that returns text. Utility.ToJson returns
	/// UTF-8 bytes of that same text.
	/// </summary>
	public static class JsonExtension
	{
		/// <summary>The value as JSON text.</summary>
		public static string ToJson(this object value)
		{
			return Utility.ToJsonString(value);
		}
	}
}
