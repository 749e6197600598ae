// Stand-in for Unity: Slider and Scrollbar (clamped value, change events; a drag moves a Slider left to right, nothing drawn; a typed number sets a Slider's value).
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
	public class Slider : Selectable, EventSystems.ITypeTextHandler, EventSystems.IDragHandler
	{
		[Serializable]
		public class SliderEvent : UnityEvent<float> {}

		float m_MinValue;
		float m_MaxValue = 1f;
		bool m_WholeNumbers;
		float m_Value;
		SliderEvent m_OnValueChanged = new SliderEvent();

		public float minValue { get { return m_MinValue; } set { m_MinValue = value; Set(m_Value); } }
		public float maxValue { get { return m_MaxValue; } set { m_MaxValue = value; Set(m_Value); } }
		public bool wholeNumbers { get { return m_WholeNumbers; } set { m_WholeNumbers = value; Set(m_Value); } }

		public virtual float value
		{
			get { return m_WholeNumbers ? Mathf.Round(m_Value) : m_Value; }
			set { Set(value); }
		}

		public float normalizedValue
		{
			get { return Mathf.Approximately(m_MinValue, m_MaxValue) ? 0f : Mathf.InverseLerp(m_MinValue, m_MaxValue, value); }
			set { this.value = Mathf.Lerp(m_MinValue, m_MaxValue, value); }
		}

		public SliderEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }

		public void OnTypeText(string text) { value = float.Parse(text, System.Globalization.CultureInfo.InvariantCulture); }

		/// <summary>As the pointer moves along the slider: the value moves by the drag's share of its width.</summary>
		public virtual void OnDrag(EventSystems.PointerEventData eventData)
		{
			float width = ((RectTransform)transform).rect.width;
			if (IsInteractable() && width > 0f) normalizedValue += eventData.delta.x / width;
		}

		/// <summary>Clamps to the range (rounded for whole numbers) and sends the change event when the value moves.</summary>
		protected virtual void Set(float input, bool sendCallback = true)
		{
			float newValue = Mathf.Clamp(input, m_MinValue, m_MaxValue);
			if (m_WholeNumbers) newValue = Mathf.Round(newValue);
			if (m_Value == newValue) return;
			m_Value = newValue;
			if (sendCallback) m_OnValueChanged.Invoke(newValue);
		}
	}

	public class Scrollbar : Selectable
	{
		[Serializable]
		public class ScrollEvent : UnityEvent<float> {}

		float m_Value;
		float m_Size = 0.2f;

		public ScrollEvent onValueChanged { get; set; } = new ScrollEvent();

		public float value
		{
			get { return m_Value; }
			set
			{
				float newValue = Mathf.Clamp01(value);
				if (m_Value == newValue) return;
				m_Value = newValue;
				onValueChanged.Invoke(newValue);
			}
		}

		/// <summary>The handle's share of the bar, 0 to 1.</summary>
		public float size { get { return m_Size; } set { m_Size = Mathf.Clamp01(value); } }
	}
}
