// Replacement for DFGUI: dfLanguageManager, reading the game's own localisation.
using UnityEngine;

public class dfLanguageManager : MonoBehaviour
{
	/// <summary>The text of the key in the current language.</summary>
	public string GetValue(string key)
	{
		return Localization2.GetLang(key);
	}
}
