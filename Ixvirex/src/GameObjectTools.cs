/*
 * Static helpers that parent objects with an optional transform reset, clone objects with a typed
 * Instantiate, and set a layer on an object and all its descendants. The GameObject overloads
 * convert to transforms and call the Transform version.
 */
using UnityEngine;

public static class GameObjectTools
{
	/// <summary>
	/// Puts the child under the parent. With <paramref name="resetTransform"/> its local position and
	/// rotation become zero, with <paramref name="scaleOne"/> its local scale one.
	/// </summary>
	public static Transform AddChild(Transform parent, Transform child, bool resetTransform, bool scaleOne = false)
	{
		// worldPositionStays is the opposite of resetTransform: without a reset the child keeps
		// its world pose, and with one the local values are zeroed right after.
		child.SetParent(parent, !resetTransform);
		if (resetTransform)
		{
			child.localPosition = Vector3.zero;
			child.localRotation = Quaternion.identity;
		}
		if (scaleOne)
			child.localScale = Vector3.one;
		return child;
	}

	public static Transform AddChild(GameObject parent, GameObject child, bool resetTransform, bool scaleOne = false)
	{
		return AddChild(parent.transform, child.transform, resetTransform, scaleOne);
	}

	public static Transform AddChild(GameObject parent, Transform child, bool resetTransform, bool scaleOne = false)
	{
		return AddChild(parent.transform, child, resetTransform, scaleOne);
	}

	public static Transform AddChild(Transform parent, GameObject child, bool resetTransform, bool scaleOne = false)
	{
		return AddChild(parent, child.transform, resetTransform, scaleOne);
	}

	public static T Instantiate<T>(T original) where T : Object
	{
		// Casts the clone back to the original's type so callers need no cast.
		return (T)Object.Instantiate(original);
	}

	public static void SetLayerInChildren(GameObject root, int layer)
	{
		root.layer = layer;
		// Recurses depth-first, so every descendant gets the layer, not only direct children.
		foreach (Transform child in root.transform)
			SetLayerInChildren(child.gameObject, layer);
	}
}
