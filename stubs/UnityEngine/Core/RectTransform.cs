// Stand-in for Unity: RectTransform (anchors, pivot, size and the rect they give, as plain state) and RectTransformUtility.
namespace UnityEngine
{
	public sealed class RectTransform : Transform
	{
		public enum Axis { Horizontal = 0, Vertical = 1 }

		Vector2 anchorMinField = new Vector2(0.5f, 0.5f);
		Vector2 anchorMaxField = new Vector2(0.5f, 0.5f);
		Vector2 pivotField = new Vector2(0.5f, 0.5f);
		Vector2 sizeDeltaField = new Vector2(100f, 100f);

		// The size of the parent's rect; a root holding a Canvas spans the screen.
		Vector2 ParentSize()
		{
			RectTransform parentRect = parent as RectTransform;
			if (parentRect != null) return parentRect.rect.size;
			return Vector2.zero;
		}

		// Where the anchors put anchoredPosition's origin, in the parent's local space.
		Vector2 AnchorReference()
		{
			RectTransform parentRect = parent as RectTransform;
			if (parentRect == null) return Vector2.zero;
			Rect r = parentRect.rect;
			return new Vector2(r.x + r.width * Mathf.Lerp(anchorMinField.x, anchorMaxField.x, pivotField.x),
				r.y + r.height * Mathf.Lerp(anchorMinField.y, anchorMaxField.y, pivotField.y));
		}

		public Vector2 anchoredPosition
		{
			// The stub stores localPosition and derives anchoredPosition from it. When the
			// parent's rect changes size, the child stays where it is and its anchoredPosition
			// shifts; Unity keeps anchoredPosition and moves the child instead.
			get { Vector3 p = localPosition; return new Vector2(p.x, p.y) - AnchorReference(); }
			set { Vector2 p = value + AnchorReference(); localPosition = new Vector3(p.x, p.y, localPosition.z); }
		}

		public Vector3 anchoredPosition3D
		{
			get { Vector2 p = anchoredPosition; return new Vector3(p.x, p.y, localPosition.z); }
			set { anchoredPosition = new Vector2(value.x, value.y); localPosition = new Vector3(localPosition.x, localPosition.y, value.z); }
		}

		public Vector2 anchorMin { get { return anchorMinField; } set { Vector2 kept = anchoredPosition; anchorMinField = value; anchoredPosition = kept; } }
		public Vector2 anchorMax { get { return anchorMaxField; } set { Vector2 kept = anchoredPosition; anchorMaxField = value; anchoredPosition = kept; } }
		public Vector2 pivot { get { return pivotField; } set { Vector2 kept = anchoredPosition; pivotField = value; anchoredPosition = kept; } }
		public Vector2 sizeDelta { get { return sizeDeltaField; } set { sizeDeltaField = value; hasChanged = true; } }

		public Rect rect
		{
			get
			{
				Vector2 size;
				// Any root holding a Canvas takes the screen size here, even a world-space one; in
				// Unity only screen-space canvases follow the screen.
				if (parent == null && GetComponent<Canvas>() != null) size = new Vector2(Screen.width, Screen.height);
				else
				{
					Vector2 parentSize = ParentSize();
					size = new Vector2(parentSize.x * (anchorMaxField.x - anchorMinField.x), parentSize.y * (anchorMaxField.y - anchorMinField.y)) + sizeDeltaField;
				}
				return new Rect(-pivotField.x * size.x, -pivotField.y * size.y, size.x, size.y);
			}
		}

		public Vector2 offsetMin
		{
			get { return anchoredPosition - Vector2.Scale(sizeDeltaField, pivotField); }
			set
			{
				Vector2 change = value - offsetMin;
				sizeDelta = sizeDeltaField - change;
				anchoredPosition += Vector2.Scale(change, Vector2.one - pivotField);
			}
		}

		public Vector2 offsetMax
		{
			get { return anchoredPosition + Vector2.Scale(sizeDeltaField, Vector2.one - pivotField); }
			set
			{
				Vector2 change = value - offsetMax;
				sizeDelta = sizeDeltaField + change;
				anchoredPosition += Vector2.Scale(change, pivotField);
			}
		}

		public void SetSizeWithCurrentAnchors(Axis axis, float size)
		{
			Vector2 parentSize = ParentSize();
			int i = (int)axis;
			Vector2 delta = sizeDeltaField;
			delta[i] = size - parentSize[i] * (anchorMaxField[i] - anchorMinField[i]);
			sizeDelta = delta;
		}

		public void GetWorldCorners(Vector3[] fourCornersArray)
		{
			Rect r = rect;
			fourCornersArray[0] = TransformPoint(new Vector3(r.xMin, r.yMin, 0f));
			fourCornersArray[1] = TransformPoint(new Vector3(r.xMin, r.yMax, 0f));
			fourCornersArray[2] = TransformPoint(new Vector3(r.xMax, r.yMax, 0f));
			fourCornersArray[3] = TransformPoint(new Vector3(r.xMax, r.yMin, 0f));
		}
	}

	// With no rendering, screen space is the world space of the UI: a screen point is a world point with z = 0.
	public static class RectTransformUtility
	{
		public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint) { return new Vector2(worldPoint.x, worldPoint.y); }

		public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
		{
			// The camera is ignored and this always returns true; Unity returns false when the
			// point's ray misses the rectangle's plane.
			Vector3 local = rect.InverseTransformPoint(new Vector3(screenPoint.x, screenPoint.y, rect.position.z));
			localPoint = new Vector2(local.x, local.y);
			return true;
		}

	}
}
