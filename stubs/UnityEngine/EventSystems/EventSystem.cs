// Stand-in for Unity: EventSystem, the input modules and the raycasters (which find no hits: nothing is drawn).
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
	public class EventSystem : UIBehaviour
	{
		static readonly List<EventSystem> s_Systems = new List<EventSystem>();

		/// <summary>The first enabled event system, as in Unity; null when none is enabled.</summary>
		public static EventSystem current
		{
			get { return s_Systems.Count > 0 ? s_Systems[0] : null; }
			set
			{
				if (value == null) return;
				s_Systems.Remove(value);
				s_Systems.Insert(0, value);
			}
		}

		public bool sendNavigationEvents = true;
		GameObject m_CurrentSelected;
		bool m_SelectionGuard;

		public GameObject currentSelectedGameObject { get { return m_CurrentSelected; } }

		/// <summary>The first enabled input module on this object.</summary>
		public BaseInputModule currentInputModule
		{
			get
			{
				foreach (var module in GetComponents<BaseInputModule>())
					if (module.IsActive()) return module;
				return null;
			}
		}

		/// <summary>Sends deselect to the old selection and select to the new one.</summary>
		public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
		{
			if (m_SelectionGuard || selected == m_CurrentSelected) return;
			m_SelectionGuard = true;
			ExecuteEvents.Execute(m_CurrentSelected, pointer, ExecuteEvents.deselectHandler);
			m_CurrentSelected = selected;
			ExecuteEvents.Execute(m_CurrentSelected, pointer, ExecuteEvents.selectHandler);
			m_SelectionGuard = false;
		}

		public void SetSelectedGameObject(GameObject selected) { SetSelectedGameObject(selected, new BaseEventData(this)); }

		/// <summary>No pointer is over the blank screen.</summary>
		public bool IsPointerOverGameObject() { return false; }
		public bool IsPointerOverGameObject(int pointerId) { return false; }

		protected override void OnEnable() { base.OnEnable(); s_Systems.Add(this); }
		protected override void OnDisable() { s_Systems.Remove(this); base.OnDisable(); }
	}

	public abstract class BaseInputModule : UIBehaviour
	{
		/// <summary>Whether this module sends a press on the object on to it: the player stand-in's pointer reaches the scene through the
		/// event system's current module, as Unity's does. Unity's own modules let every press through.</summary>
		public virtual bool LetsPressThrough(GameObject pressed) { return true; }
	}

	public class StandaloneInputModule : BaseInputModule {}

	public class TouchInputModule : BaseInputModule
	{
		public bool allowActivationOnStandalone { get; set; }
	}

	public abstract class BaseRaycaster : UIBehaviour
	{
		public abstract void Raycast(PointerEventData eventData, System.Collections.Generic.List<RaycastResult> resultAppendList);
		public abstract Camera eventCamera { get; }
	}

	public class PhysicsRaycaster : BaseRaycaster
	{
		public LayerMask eventMask { get; set; }
		public override Camera eventCamera { get { return GetComponent<Camera>(); } }
		public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList) {}
	}
}
