// Stand-in for Unity: Dropdown (options, chosen value, caption; the list itself is never opened).
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.UI
{
	public class Dropdown : Selectable
	{
		[Serializable]
		public class OptionData
		{
			public OptionData() {}
			public OptionData(string text) { this.text = text; }
			public string text { get; set; }
		}

		[Serializable]
		public class DropdownEvent : UnityEvent<int> {}

		[SerializeField]
		Text m_CaptionText;
		List<OptionData> m_Options = new List<OptionData>();
		int m_Value;

		public Text captionText { get { return m_CaptionText; } set { m_CaptionText = value; RefreshShownValue(); } }
		public List<OptionData> options { get { return m_Options; } set { m_Options = value; RefreshShownValue(); } }
		public DropdownEvent onValueChanged { get; set; } = new DropdownEvent();

		public int value
		{
			get { return m_Value; }
			set
			{
				if (m_Options.Count == 0 || value == m_Value) return;
				m_Value = Mathf.Clamp(value, 0, m_Options.Count - 1);
				RefreshShownValue();
				onValueChanged.Invoke(m_Value);
			}
		}

		protected override void Start() { base.Start(); RefreshShownValue(); }

		/// <summary>The caption shows the chosen option's text.</summary>
		public void RefreshShownValue()
		{
			if (m_CaptionText == null) return;
			m_CaptionText.text = m_Options.Count > 0 ? m_Options[Mathf.Clamp(m_Value, 0, m_Options.Count - 1)].text ?? string.Empty : string.Empty;
		}
	}
}
