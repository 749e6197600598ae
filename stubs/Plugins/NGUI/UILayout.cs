// Replacement for NGUI: panels and layout (UIPanel, UIDrawCall, UIGrid, UIAnchor, UIRoot, UICamera, UIDraggablePanel, UICenterOnChild, SpringPanel).
using System.Collections.Generic;
using UnityEngine;

public class UIDrawCall : MonoBehaviour
{
	public enum Clipping { None, HardClip, AlphaClip, SoftClip }
}

/// <summary>Holds the widgets below it; clipRange is the clipped area (center x, y, width, height).</summary>
public class UIPanel : MonoBehaviour
{
	public Vector4 clipRange;
	public UIDrawCall.Clipping clipping;

	public Transform cachedTransform
	{
		get { return transform; }
	}
}

/// <summary>Lays its active children out in cells, in rows (Horizontal) or columns (Vertical).</summary>
public class UIGrid : MonoBehaviour
{
	public enum Arrangement { Horizontal, Vertical }

	public Arrangement arrangement = Arrangement.Horizontal;
	public int maxPerLine;
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	public bool sorted;
	public bool hideInactive = true;
	public bool repositionNow;

	private void Start()
	{
		Reposition();
	}

	private void Update()
	{
		if (repositionNow)
		{
			repositionNow = false;
			Reposition();
		}
	}

	public void Reposition()
	{
		var children = new List<Transform>();
		for (int i = 0; i < transform.childCount; i++)
		{
			Transform child = transform.GetChild(i);
			if (child.gameObject.activeSelf || !hideInactive)
				children.Add(child);
		}
		if (sorted)
			children.Sort((a, b) => string.CompareOrdinal(a.name, b.name));
		int x = 0, y = 0;
		foreach (Transform child in children)
		{
			float depth = child.localPosition.z;
			child.localPosition = arrangement == Arrangement.Horizontal
				? new Vector3(cellWidth * x, -cellHeight * y, depth)
				: new Vector3(cellWidth * y, -cellHeight * x, depth);
			if (++x >= maxPerLine && maxPerLine > 0)
			{
				x = 0;
				++y;
			}
		}
	}
}

public class UIAnchor : MonoBehaviour
{
	public enum Side { BottomLeft, Left, TopLeft, Top, TopRight, Right, BottomRight, Bottom, Center }

	public Camera uiCamera;
	public Side side = Side.Center;
	public Vector2 pixelOffset;
}

public class UIRoot : MonoBehaviour
{
	public static List<UIRoot> list = new List<UIRoot>();

	/// <summary>Screen pixels per UI unit; the root is pixel-perfect.</summary>
	public float pixelSizeAdjustment
	{
		get { return 1f; }
	}

	private void OnEnable()
	{
		list.Add(this);
	}

	private void OnDisable()
	{
		list.Remove(this);
	}
}

public class UICamera : MonoBehaviour
{
	public Camera cachedCamera
	{
		get { return GetComponent<Camera>(); }
	}
}

/// <summary>A clipped panel whose content is dragged; the drag amount is 0..1 along each axis.</summary>
public class UIDraggablePanel : MonoBehaviour
{
	public Vector3 scale = new Vector3(1f, 0f, 0f);
	public Vector2 dragAmount;

	public bool shouldMoveVertically
	{
		get { return scale.y != 0f; }
	}

	public void SetDragAmount(float x, float y, bool updateScrollbars)
	{
		dragAmount = new Vector2(Mathf.Clamp01(x), Mathf.Clamp01(y));
	}

	public void ResetPosition()
	{
		SetDragAmount(0f, 0f, false);
	}
}

public class UICenterOnChild : MonoBehaviour
{
}

/// <summary>Springs an object's local position to a target, then calls onFinished.</summary>
public class SpringPanel : MonoBehaviour
{
	public delegate void OnFinished();

	public Vector3 target;
	public float strength = 10f;
	public OnFinished onFinished;

	public static SpringPanel Begin(GameObject go, Vector3 pos, float strength)
	{
		SpringPanel spring = go.GetComponent<SpringPanel>();
		if (spring == null)
			spring = go.AddComponent<SpringPanel>();
		spring.target = pos;
		spring.strength = strength;
		spring.onFinished = null;
		spring.enabled = true;
		return spring;
	}

	private void Update()
	{
		Vector3 position = Vector3.Lerp(transform.localPosition, target, Mathf.Clamp01(strength * Time.deltaTime));
		if ((position - target).sqrMagnitude < 0.01f)
		{
			position = target;
			enabled = false;
		}
		transform.localPosition = position;
		if (!enabled && onFinished != null)
			onFinished();
	}
}
