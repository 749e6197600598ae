using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the localized text of its key on the Text of the same object; the key is applied on
/// Start and whenever SetLangKey changes it.
/// </summary>
[RequireComponent(typeof(Text))]
public class LocalizeText : MonoBehaviour
{
	[SerializeField]
	private string m_Key;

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

	private void Start()
	{
		if (!string.IsNullOrEmpty(m_Key))
			SetLangKey(m_Key);
	}

	public void SetLangKey(string key)
	{
		m_Key = key;
		Text.text = Localization2.GetLang(key);
	}
}
