using UnityEngine;

/// <summary>
/// Helpers for the DFGUI screens: localized texts and the scene's dfGUIManager.
/// </summary>
public static class dfGuiTools
{
	/// <summary>The text of the key (the form GetLeague takes as a Func&lt;string, string&gt;).</summary>
	public static string GetLang(string key)
	{
		return Localization2.GetLang(key);
	}

	/// <summary>The text of the key, formatted with the arguments when any are given.</summary>
	public static string GetLang(string key, params object[] args)
	{
		string text = Localization2.GetLang(key);
		if (args == null || args.Length == 0)
			return text;
		try
		{
			return string.Format(text, args);
		}
		catch (System.FormatException)
		{
			return text;
		}
	}

	public static bool TryGetGuiManager(out dfGUIManager gui)
	{
		gui = Object.FindObjectOfType(typeof(dfGUIManager)) as dfGUIManager;
		return gui != null;
	}

	/// <summary>The language manager on the scene's GUI manager, or null.</summary>
	public static dfLanguageManager GetLanguageManager()
	{
		dfGUIManager gui;
		if (!TryGetGuiManager(out gui))
			return null;
		return gui.GetComponent<dfLanguageManager>();
	}
}
