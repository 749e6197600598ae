using UnityEngine;
using UnityEngine.UI;

public enum ColorAxis
{
	R,
	G,
	B,
	A
}

/// <summary>Sets one component of a vector, position or colour; tween callbacks use them.</summary>
public static class TweenTools
{
	public enum Component
	{
		X,
		Y,
		Z
	}

	public static Vector3 SetVector3(Vector3 vector, int axis, float value)
	{
		vector[axis] = value;
		return vector;
	}

	public static Vector3 SetVector3(Vector3 vector, Component axis, float value)
	{
		return SetVector3(vector, (int)axis, value);
	}

	public static void SetAnchoredPosition(RectTransform rts, int axis, float value)
	{
		Vector2 position = rts.anchoredPosition;
		position[axis] = value;
		rts.anchoredPosition = position;
	}

	/// <summary>Any axis enum whose first two members are x and y.</summary>
	public static void SetAnchoredPosition(RectTransform rts, System.Enum axis, float value)
	{
		SetAnchoredPosition(rts, System.Convert.ToInt32(axis), value);
	}

	public static void SetColor(Graphic graphic, int channel, float value)
	{
		Color color = graphic.color;
		color[channel] = value;
		graphic.color = color;
	}

	public static void SetColor(Graphic graphic, ColorAxis channel, float value)
	{
		SetColor(graphic, (int)channel, value);
	}
}
