// Stand-in for Unity: Selectable and Button (interactable state, pointer and selection events; no transitions drawn).
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler, ISelectHandler, IDeselectHandler
	{
		public enum Transition { None, ColorTint, SpriteSwap, Animation }

		Graphic m_TargetGraphic;
		bool m_Interactable = true;

		public Transition transition { get; set; } = Transition.ColorTint;

		public bool interactable
		{
			get { return m_Interactable; }
			set { m_Interactable = value; }
		}

		/// <summary>As a scene sets it: the Graphic on this object unless another was given.</summary>
		public Graphic targetGraphic
		{
			get { return m_TargetGraphic != null ? m_TargetGraphic : (m_TargetGraphic = GetComponent<Graphic>()); }
			set { m_TargetGraphic = value; }
		}

		/// <summary>A placeholder (blank) button gets a blank Image here, as a scene's button has.</summary>
		public Image image
		{
			get
			{
				var graphic = targetGraphic;
				if (graphic == null) graphic = m_TargetGraphic = GetComponent<Image>();
				return graphic as Image;
			}
			set { m_TargetGraphic = value; }
		}

		/// <summary>Interactable unless a CanvasGroup up the parents (until one ignoring its parents) forbids it.</summary>
		public virtual bool IsInteractable()
		{
			if (!m_Interactable) return false;
			for (var t = transform; t != null; t = t.parent)
				foreach (var group in t.GetComponents<CanvasGroup>())
				{
					if (!group.interactable) return false;
					if (group.ignoreParentGroups) return true;
				}
			return true;
		}

		public virtual void Select()
		{
			if (EventSystem.current != null) EventSystem.current.SetSelectedGameObject(gameObject);
		}

		public virtual void OnPointerDown(PointerEventData eventData)
		{
			if (eventData.button == PointerEventData.InputButton.Left && IsInteractable() && EventSystem.current != null)
				EventSystem.current.SetSelectedGameObject(gameObject, eventData);
		}

		public virtual void OnPointerUp(PointerEventData eventData) {}
		public virtual void OnPointerEnter(PointerEventData eventData) {}
		public virtual void OnPointerExit(PointerEventData eventData) {}
		public virtual void OnSelect(BaseEventData eventData) {}
		public virtual void OnDeselect(BaseEventData eventData) {}
	}

	public class Button : Selectable, IPointerClickHandler, ISubmitHandler
	{
		[Serializable]
		public class ButtonClickedEvent : UnityEvent {}

		ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

		public ButtonClickedEvent onClick
		{
			get { return m_OnClick; }
			set { m_OnClick = value; }
		}

		void Press()
		{
			if (!IsActive() || !IsInteractable()) return;
			m_OnClick.Invoke();
		}

		public virtual void OnPointerClick(PointerEventData eventData)
		{
			if (eventData.button != PointerEventData.InputButton.Left) return;
			Press();
		}

		public virtual void OnSubmit(BaseEventData eventData) { Press(); }
	}
}
