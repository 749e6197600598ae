// Stand-in for Unity: BaseEventData, PointerEventData and RaycastResult.
namespace UnityEngine.EventSystems
{
	public class BaseEventData
	{
		readonly EventSystem m_EventSystem;

		public BaseEventData(EventSystem eventSystem) { m_EventSystem = eventSystem; }

		public bool used { get; private set; }
		public void Use() { used = true; }

		public BaseInputModule currentInputModule { get { return m_EventSystem != null ? m_EventSystem.currentInputModule : null; } }
		/// <summary>
		/// Read-only here; in Unity, this property also has a setter that selects the given object
		/// in the event system.
		/// </summary>
		public GameObject selectedObject { get { return m_EventSystem != null ? m_EventSystem.currentSelectedGameObject : null; } }
	}

	public class PointerEventData : BaseEventData
	{
		public enum InputButton { Left = 0, Right = 1, Middle = 2 }

		public PointerEventData(EventSystem eventSystem) : base(eventSystem) {}

		public GameObject pointerEnter { get; set; }
		public GameObject pointerPress { get; set; }
		public GameObject rawPointerPress { get; set; }
		public GameObject pointerDrag { get; set; }
		public RaycastResult pointerCurrentRaycast { get; set; }
		public RaycastResult pointerPressRaycast { get; set; }
		public int pointerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 delta { get; set; }
		public Vector2 pressPosition { get; set; }
		public int clickCount { get; set; }
		public bool dragging { get; set; }
		public InputButton button { get; set; }

		public Camera pressEventCamera { get { return pointerPressRaycast.module == null ? null : pointerPressRaycast.module.eventCamera; } }
	}

	public struct RaycastResult
	{
		public GameObject gameObject;
		public BaseRaycaster module;
		public float distance;
		public float index;
		public int depth;
		public Vector3 worldPosition;
		public Vector2 screenPosition;

		public bool isValid { get { return module != null && module.IsActive(); } }

		public void Clear() { this = default(RaycastResult); }
	}
}
