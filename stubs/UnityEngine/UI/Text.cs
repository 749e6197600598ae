// Stand-in for Unity: Text (its text is traced; sizes are plain estimates, nothing is drawn).
using System;
using System.Text.RegularExpressions;

namespace UnityEngine.UI
{
	public class Text : MaskableGraphic
	{
		protected string m_Text = string.Empty;

		/// <summary>Each change is traced with the object's path, as the screen output of the stand-in.</summary>
		public virtual string text
		{
			get { return m_Text; }
			set
			{
				if (string.IsNullOrEmpty(value))
				{
					if (string.IsNullOrEmpty(m_Text)) return;
					m_Text = string.Empty;
				}
				else if (m_Text != value) m_Text = value;
				else return;
				Engine.TraceText(this, m_Text);
				SetVerticesDirty();
				SetLayoutDirty();
			}
		}

		public int fontSize { get; set; } = 14;
		public TextAnchor alignment { get; set; } = TextAnchor.UpperLeft;
		public bool supportRichText { get; set; } = true;
		public float lineSpacing { get; set; } = 1f;

		/// <summary>The widest line, counting a CJK character as one em and any other as half.</summary>
		public virtual float preferredWidth
		{
			get
			{
				float widest = 0f;
				foreach (var line in Lines()) widest = Mathf.Max(widest, LineWidth(line));
				return widest;
			}
		}

		/// <summary>The lines, wrapped at the rect's width, times the line height.</summary>
		public virtual float preferredHeight
		{
			get
			{
				float width = rectTransform != null ? rectTransform.rect.width : 0f;
				int count = 0;
				foreach (var line in Lines())
					count += width > 0f ? Math.Max(1, Mathf.CeilToInt(LineWidth(line) / width)) : 1;
				return count * fontSize * lineSpacing;
			}
		}

		string[] Lines()
		{
			var shown = supportRichText ? Regex.Replace(m_Text, "</?(b|i|size|color|material|quad)(=[^>]*)?>", "") : m_Text;
			return shown.Split('\n');
		}

		float LineWidth(string line)
		{
			float width = 0f;
			foreach (char c in line) width += c >= '\u2e80' ? fontSize : fontSize * 0.5f;
			return width;
		}
	}
}
