// Replacement for JsonFx: the exceptions thrown when JSON cannot be read or written.
using System;

namespace JsonFx.Json
{
	public class JsonSerializationException : Exception
	{
		public JsonSerializationException(string message) : base(message)
		{
		}
	}

	public class JsonDeserializationException : JsonSerializationException
	{
		private readonly int mIndex;

		/// <summary>
		/// index is the position in the input where reading failed, -1 when unknown.
		/// </summary>
		public JsonDeserializationException(string message, int index) : base(message)
		{
			mIndex = index;
		}

		public int Index { get { return mIndex; } }
	}
}
