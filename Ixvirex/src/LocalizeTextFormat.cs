using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Fills the Text of the same object with a localized format whose arguments are localized keys,
/// e.g. SetLangFormat("Tip:{0}", new[] { "tip004" }).
/// </summary>
[RequireComponent(typeof(Text))]
public class LocalizeTextFormat : MonoBehaviour
{
	private Text mText;

	public Text Text
	{
		get
		{
			if (mText == null)
				mText = GetComponent<Text>();
			return mText;
		}
	}

	public void SetLangFormat(string format, string[] keys)
	{
		object[] args = new object[keys.Length];
		for (int i = 0; i < keys.Length; i++)
			args[i] = Localization2.GetLang(keys[i]);
		Text.text = string.Format(Localization2.GetLang(format), args);
	}
}
