// Replacement for NGUI: NGUITools, NGUIMath and NGUIDebug helpers.
using UnityEngine;

public static class NGUITools
{
	public static void SetActive(GameObject go, bool state)
	{
		if (go != null)
			go.SetActive(state);
	}

	/// <summary>Instantiates the prefab (or a blank object) under the parent, on the parent's layer, at the local origin.</summary>
	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		GameObject go = prefab != null ? (GameObject)Object.Instantiate(prefab) : new GameObject();
		if (parent != null)
		{
			Transform t = go.transform;
			t.parent = parent.transform;
			t.localPosition = Vector3.zero;
			t.localRotation = Quaternion.identity;
			t.localScale = Vector3.one;
			go.layer = parent.layer;
		}
		return go;
	}

	public static T AddWidget<T>(GameObject go) where T : UIWidget
	{
		GameObject child = AddChild(go, null);
		child.name = typeof(T).Name;
		return child.AddComponent<T>();
	}

	public static void SetLayer(GameObject go, int layer)
	{
		go.layer = layer;
		Transform t = go.transform;
		for (int i = 0; i < t.childCount; i++)
			SetLayer(t.GetChild(i).gameObject, layer);
	}

	public static T FindInParents<T>(GameObject go) where T : Component
	{
		return go == null ? null : go.GetComponentInParent<T>();
	}

	public static GameObject GetRoot(GameObject go)
	{
		return go.transform.root.gameObject;
	}
}

public static class NGUIMath
{
	/// <summary>Bounds of the widgets under content, in relativeTo's space: each widget as a point at its position.</summary>
	public static Bounds CalculateRelativeWidgetBounds(Transform relativeTo, Transform content)
	{
		UIWidget[] widgets = content.GetComponentsInChildren<UIWidget>();
		if (widgets.Length == 0)
			return new Bounds(Vector3.zero, Vector3.zero);
		var bounds = new Bounds(relativeTo.InverseTransformPoint(widgets[0].transform.position), Vector3.zero);
		foreach (UIWidget widget in widgets)
			bounds.Encapsulate(relativeTo.InverseTransformPoint(widget.transform.position));
		return bounds;
	}
}

public static class NGUIDebug
{
	public static void Log(string text)
	{
		Debug.Log(text);
	}
}
