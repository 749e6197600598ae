using System.Collections.Generic;
using UnityEngine;

public static class Math3dUtility
{
	/// <summary>The index of the smallest value, or -1 for an empty list.</summary>
	public static int FindIndex(List<float> values)
	{
		int index = -1;
		for (int i = 0; i < values.Count; i++)
		{
			if (index < 0 || values[i] < values[index])
				index = i;
		}
		return index;
	}

	/// <summary>A random point on the XZ plane within the radius.</summary>
	public static Vector3 GetRandomRangeXZForCircle(float radius)
	{
		Vector2 point = Random.insideUnitCircle * radius;
		return new Vector3(point.x, 0f, point.y);
	}

	/// <summary>
	/// The sideways offset of bullet <paramref name="index"/> of <paramref name="count"/>, spaced
	/// <paramref name="spacing"/> apart and centred on the gun.
	/// </summary>
	public static Vector3 CalculateAveOffsetX(int count, int index, float spacing)
	{
		return new Vector3((index - (count - 1) * 0.5f) * spacing, 0f, 0f);
	}

	/// <summary>The yaw of bullet <paramref name="index"/> of <paramref name="count"/>, fanned evenly around forward.</summary>
	public static Quaternion CalculateAveThetaY(int count, int index, float degree)
	{
		return Quaternion.Euler(0f, (index - (count - 1) * 0.5f) * degree, 0f);
	}
}
