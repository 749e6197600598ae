// Replacement for DFGUI: dfEasingType and dfEasingFunctions.
using UnityEngine;

/// <summary>
/// Only three easing types here; DFGUI's own dfEasingType lists many more.
/// </summary>
public enum dfEasingType
{
	Linear,
	QuadEaseInOut,
	CircEaseInOut
}

public static class dfEasingFunctions
{
	/// <summary>The eased value between start and end at time (0 to 1).</summary>
	public delegate float EasingFunction(float start, float end, float time);

	public static EasingFunction GetFunction(dfEasingType easeType)
	{
		switch (easeType)
		{
			case dfEasingType.QuadEaseInOut: return QuadEaseInOut;
			case dfEasingType.CircEaseInOut: return CircEaseInOut;
			default: return Linear;
		}
	}

	static float Linear(float start, float end, float time)
	{
		return start + (end - start) * time;
	}

	static float QuadEaseInOut(float start, float end, float time)
	{
		float eased = time < 0.5f ? 2f * time * time : 1f - 2f * (1f - time) * (1f - time);
		return start + (end - start) * eased;
	}

	static float CircEaseInOut(float start, float end, float time)
	{
		float eased = time < 0.5f
			? (1f - Mathf.Sqrt(1f - 4f * time * time)) / 2f
			: (Mathf.Sqrt(1f - (2f * time - 2f) * (2f * time - 2f)) + 1f) / 2f;
		return start + (end - start) * eased;
	}
}
