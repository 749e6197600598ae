// Stand-in for Unity: InputField (text, limit, change and end-edit events; typed text arrives through ITypeTextHandler).
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class InputField : Selectable, ITypeTextHandler
	{
		public enum ContentType { Standard, Autocorrected, IntegerNumber, DecimalNumber, Alphanumeric, Name, EmailAddress, Password, Pin, Custom }

		[Serializable]
		public class SubmitEvent : UnityEvent<string> {}

		[Serializable]
		public class OnChangeEvent : UnityEvent<string> {}

		[SerializeField]
		protected Text m_TextComponent;
		protected string m_Text = string.Empty;
		int m_CharacterLimit;

		public ContentType contentType { get; set; }
		public SubmitEvent onEndEdit { get; set; } = new SubmitEvent();
		public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();
		public OnChangeEvent onValueChange { get { return onValueChanged; } set { onValueChanged = value; } }

		public Text textComponent { get { return m_TextComponent; } set { m_TextComponent = value; UpdateLabel(); } }

		/// <summary>0 means no limit; a longer text is cut to the limit.</summary>
		public int characterLimit
		{
			get { return m_CharacterLimit; }
			set { m_CharacterLimit = Math.Max(0, value); if (m_CharacterLimit > 0 && m_Text.Length > m_CharacterLimit) text = m_Text; }
		}

		public string text
		{
			get { return m_Text; }
			set
			{
				value = value ?? string.Empty;
				if (m_CharacterLimit > 0 && value.Length > m_CharacterLimit) value = value.Substring(0, m_CharacterLimit);
				if (m_Text == value) return;
				m_Text = value;
				UpdateLabel();
				onValueChanged.Invoke(m_Text);
			}
		}

		/// <summary>The label shows the text, or stars for a password.</summary>
		void UpdateLabel()
		{
			if (m_TextComponent == null) return;
			bool hidden = contentType == ContentType.Password || contentType == ContentType.Pin;
			m_TextComponent.text = hidden ? new string('*', m_Text.Length) : m_Text;
		}

		/// <summary>The player's typing: the text replaces the old one and the edit ends.</summary>
		public void OnTypeText(string typed)
		{
			if (!IsActive() || !IsInteractable()) return;
			text = typed;
			onEndEdit.Invoke(m_Text);
		}
	}
}
