// Stand-in for Unity: AnimationCurve and Keyframe (evaluated by straight lines between keys).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	[Serializable]
	public struct Keyframe
	{
		public float time;
		public float value;
		public float inTangent;
		public float outTangent;

		public Keyframe(float time, float value) { this.time = time; this.value = value; inTangent = 0f; outTangent = 0f; }
		public Keyframe(float time, float value, float inTangent, float outTangent)
		{
			this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent;
		}
	}

	[Serializable]
	public class AnimationCurve
	{
		readonly List<Keyframe> keyList = new List<Keyframe>();

		public AnimationCurve() { }
		public AnimationCurve(params Keyframe[] keys) { foreach (Keyframe key in keys) AddKey(key); }

		public Keyframe[] keys
		{
			get { return keyList.ToArray(); }
			set { keyList.Clear(); foreach (Keyframe key in value) AddKey(key); }
		}
		public int length { get { return keyList.Count; } }
		public Keyframe this[int index] { get { return keyList[index]; } }

		public int AddKey(float time, float value) { return AddKey(new Keyframe(time, value)); }
		public int AddKey(Keyframe key)
		{
			for (int i = 0; i < keyList.Count; i++)
			{
				if (keyList[i].time == key.time) return -1;
				if (keyList[i].time > key.time) { keyList.Insert(i, key); return i; }
			}
			keyList.Add(key);
			return keyList.Count - 1;
		}

		public float Evaluate(float time)
		{
			if (keyList.Count == 0) return 0f;
			if (time <= keyList[0].time) return keyList[0].value;
			for (int i = 1; i < keyList.Count; i++)
			{
				Keyframe from = keyList[i - 1], to = keyList[i];
				if (time <= to.time) return Mathf.LerpUnclamped(from.value, to.value, (time - from.time) / (to.time - from.time));
			}
			return keyList[keyList.Count - 1].value;
		}

		public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
		{
			float tangent = (valueEnd - valueStart) / (timeEnd - timeStart);
			return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, tangent), new Keyframe(timeEnd, valueEnd, tangent, 0f));
		}
		public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd)
		{
			// The tangents stay 0, but Evaluate ignores tangents, so this gives the same straight
			// line as Linear, while Unity's ease-in-out curve is S-shaped.
			return new AnimationCurve(new Keyframe(timeStart, valueStart), new Keyframe(timeEnd, valueEnd));
		}
	}
}
