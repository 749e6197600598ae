// Replacement for JsonFx: the JsonName attribute, the name a field or property takes in JSON.
using System;

namespace JsonFx.Json
{
	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = false)]
	public class JsonNameAttribute : Attribute
	{
		private readonly string mName;

		public JsonNameAttribute(string name)
		{
			mName = name;
		}

		public string Name { get { return mName; } }
	}
}
