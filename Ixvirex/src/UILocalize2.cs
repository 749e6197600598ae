using UnityEngine;

/// <summary>Puts the localized text of its key on the NGUI label beside it, when it starts and whenever the key changes.</summary>
[RequireComponent(typeof(UILabel))]
public class UILocalize2 : MonoBehaviour
{
	[SerializeField]
	private string mKey;

	public string key
	{
		get { return mKey; }
		set
		{
			mKey = value;
			Localize();
		}
	}

	void Start()
	{
		Localize();
	}

	private void Localize()
	{
		UILabel label = GetComponent<UILabel>();
		if (label != null && !string.IsNullOrEmpty(mKey))
			label.text = Localization2.GetLang(mKey);
	}
}
