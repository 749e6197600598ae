// Replacement for JsonFx: which fields and properties of a class are read and written, and their JSON names.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace JsonFx.Json
{
	/// <summary>
	/// Public instance fields and public instance properties that can be both read and written
	/// (no indexers), each under its [JsonName] or else its own name.
	/// </summary>
	internal static class JsonMembers
	{
		private static readonly Dictionary<Type, List<KeyValuePair<string, MemberInfo>>> sCache = new Dictionary<Type, List<KeyValuePair<string, MemberInfo>>>();

		public static List<KeyValuePair<string, MemberInfo>> Of(Type type)
		{
			lock (sCache)
			{
				List<KeyValuePair<string, MemberInfo>> members;
				if (sCache.TryGetValue(type, out members))
					return members;

				members = new List<KeyValuePair<string, MemberInfo>>();
				foreach (FieldInfo field in type.GetFields(BindingFlags.Public | BindingFlags.Instance))
				{
					if (field.IsInitOnly)
						continue;
					members.Add(new KeyValuePair<string, MemberInfo>(NameOf(field), field));
				}
				foreach (PropertyInfo property in type.GetProperties(BindingFlags.Public | BindingFlags.Instance))
				{
					if (!property.CanRead || !property.CanWrite || property.GetIndexParameters().Length > 0)
						continue;
					members.Add(new KeyValuePair<string, MemberInfo>(NameOf(property), property));
				}
				sCache[type] = members;
				return members;
			}
		}

		public static Type TypeOf(MemberInfo member)
		{
			FieldInfo field = member as FieldInfo;
			return field != null ? field.FieldType : ((PropertyInfo)member).PropertyType;
		}

		public static object GetValue(MemberInfo member, object target)
		{
			FieldInfo field = member as FieldInfo;
			return field != null ? field.GetValue(target) : ((PropertyInfo)member).GetValue(target, null);
		}

		public static void SetValue(MemberInfo member, object target, object value)
		{
			FieldInfo field = member as FieldInfo;
			if (field != null)
				field.SetValue(target, value);
			else
				((PropertyInfo)member).SetValue(target, value, null);
		}

		private static string NameOf(MemberInfo member)
		{
			JsonNameAttribute name = (JsonNameAttribute)Attribute.GetCustomAttribute(member, typeof(JsonNameAttribute));
			return name != null && !string.IsNullOrEmpty(name.Name) ? name.Name : member.Name;
		}
	}
}
