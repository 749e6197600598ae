using System.Collections.Generic;
using UnityEngine;

namespace Ixvirex
{
	/// <summary>
	/// Puts localized texts on labels. Game tips are the i18n keys that start with "tip".
	/// </summary>
	public static class LocalizeTools
	{
		private const string TIP_PREFIX = "tip";

		/// <summary>The text of a random tip key, or an empty string while no tip is loaded.</summary>
		public static string GetRandomGameTip()
		{
			List<string> tips = new List<string>();
			foreach (string key in Localization2.instance.Keys)
			{
				if (key.StartsWith(TIP_PREFIX))
					tips.Add(key);
			}
			if (tips.Count == 0)
				return string.Empty;
			return Localization2.GetLang(tips[Random.Range(0, tips.Count)]);
		}

		public static void SetRandomGameTip(this UILabel label)
		{
			if (label != null)
				label.text = GetRandomGameTip();
		}

		public static void SetTextWithLocalize(this UILabel label, string key)
		{
			if (label != null)
				label.text = Localization2.GetLang(key);
		}

		/// <summary>Sets the text of the label on the child of that name.</summary>
		public static void SetChildText(Transform parent, string childName, string text)
		{
			Transform child = parent != null ? parent.Find(childName) : null;
			UILabel label = child != null ? child.GetComponent<UILabel>() : null;
			if (label != null)
				label.text = text;
		}

		public static void SetChildTextWithLocalize(Transform parent, string childName, string key)
		{
			SetChildText(parent, childName, Localization2.GetLang(key));
		}
	}
}
