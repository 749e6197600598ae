// Stand-in for Unity: ScrollRect (content position as normalized position, scrollbars, change events; no dragging or inertia).
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	/// <summary>
	/// The view is this object's rect and the content a child of it (unscaled, unrotated), as the
	/// normalized positions assume.
	/// </summary>
	public class ScrollRect : UIBehaviour, IInitializePotentialDragHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
	{
		public enum MovementType { Unrestricted, Elastic, Clamped }

		[Serializable]
		public class ScrollRectEvent : UnityEvent<Vector2> {}

		[SerializeField]
		RectTransform m_Content;
		Vector2 m_PrevPosition;

		public RectTransform content { get { return m_Content; } set { m_Content = value; } }
		public bool horizontal { get; set; } = true;
		public bool vertical { get; set; } = true;
		public MovementType movementType { get; set; } = MovementType.Elastic;
		public bool inertia { get; set; } = true;
		public Scrollbar horizontalScrollbar { get; set; }
		public Scrollbar verticalScrollbar { get; set; }
		public Vector2 velocity { get; set; }
		public ScrollRectEvent onValueChanged { get; set; } = new ScrollRectEvent();

		public Vector2 normalizedPosition
		{
			get { return new Vector2(horizontalNormalizedPosition, verticalNormalizedPosition); }
			set { SetNormalizedPosition(value.x, 0); SetNormalizedPosition(value.y, 1); }
		}

		public float horizontalNormalizedPosition
		{
			get { return GetNormalizedPosition(0); }
			set { SetNormalizedPosition(value, 0); }
		}

		public float verticalNormalizedPosition
		{
			get { return GetNormalizedPosition(1); }
			set { SetNormalizedPosition(value, 1); }
		}

		RectTransform viewRect { get { return transform as RectTransform; } }

		/// <summary>The content's rect in the view's space.</summary>
		Rect ContentRect()
		{
			var r = m_Content.rect;
			var p = m_Content.localPosition;
			return new Rect(r.x + p.x, r.y + p.y, r.width, r.height);
		}

		/// <summary>0 when the content's start is at the view's start, 1 at its end; content smaller than the view is 0 or 1.</summary>
		float GetNormalizedPosition(int axis)
		{
			if (m_Content == null || viewRect == null) return 0f;
			Rect view = viewRect.rect, c = ContentRect();
			float hidden = c.size[axis] - view.size[axis];
			if (hidden <= 0f) return view.min[axis] > c.min[axis] ? 1f : 0f;
			return (view.min[axis] - c.min[axis]) / hidden;
		}

		void SetNormalizedPosition(float value, int axis)
		{
			if (m_Content == null || viewRect == null) return;
			Rect view = viewRect.rect, c = ContentRect();
			float hidden = c.size[axis] - view.size[axis];
			float newMin = view.min[axis] - value * hidden;
			var localPosition = m_Content.localPosition;
			float newLocal = localPosition[axis] + newMin - c.min[axis];
			if (Mathf.Abs(localPosition[axis] - newLocal) > 0.01f)
			{
				localPosition[axis] = newLocal;
				m_Content.localPosition = localPosition;
			}
			var v = velocity;
			v[axis] = 0f;
			velocity = v;
		}

		public virtual void StopMovement() { velocity = Vector2.zero; }

		public virtual void OnInitializePotentialDrag(PointerEventData eventData) { velocity = Vector2.zero; }
		public virtual void OnBeginDrag(PointerEventData eventData) {}
		public virtual void OnDrag(PointerEventData eventData) {}
		public virtual void OnEndDrag(PointerEventData eventData) {}

		/// <summary>Brings the scrollbars up to date and sends onValueChanged when the content has moved since the last frame.</summary>
		protected virtual void LateUpdate()
		{
			if (m_Content == null || viewRect == null) return;
			Rect view = viewRect.rect, c = ContentRect();
			if (horizontalScrollbar != null)
			{
				horizontalScrollbar.size = c.width > 0f ? Mathf.Clamp01(view.width / c.width) : 1f;
				horizontalScrollbar.value = horizontalNormalizedPosition;
			}
			if (verticalScrollbar != null)
			{
				verticalScrollbar.size = c.height > 0f ? Mathf.Clamp01(view.height / c.height) : 1f;
				verticalScrollbar.value = verticalNormalizedPosition;
			}
			var position = m_Content.anchoredPosition;
			if (position != m_PrevPosition)
			{
				m_PrevPosition = position;
				onValueChanged.Invoke(normalizedPosition);
			}
		}
	}
}
