/*
 * Wraps Unity PlayerPrefs so every read, write, check and delete uses a key scoped to the current
 * session's account, letting several accounts on one device keep separate values. Save is the only
 * member that takes no key; it flushes PlayerPrefs as a whole.
 */
using UnityEngine;

public class AccountPrefs {

	//  Account_{key}
	private static string Account(string key)
	{
		return Client.Instance.SessionInfo.Account + "_" + key;
	}

	public static void DeleteKey(string key)
	{
		PlayerPrefs.DeleteKey(Account(key));
	}

	public static float GetFloat(string key, float defaultValue = 0)
	{
		return PlayerPrefs.GetFloat(Account(key), defaultValue);
	}

	public static int GetInt(string key, int defaultValue = 0)
	{
		return PlayerPrefs.GetInt(Account(key), defaultValue);
	}

	public static string GetString(string key, string defaultValue = "")
	{
		return PlayerPrefs.GetString(Account(key), defaultValue);
	}

	public static bool HasKey(string key)
	{
		return PlayerPrefs.HasKey(Account(key));
	}

	public static void Save()
	{
		PlayerPrefs.Save();
	}

	public static void SetFloat(string key, float value)
	{
		PlayerPrefs.SetFloat(Account(key), value);
	}

	public static void SetInt(string key, int value)
	{
		PlayerPrefs.SetInt(Account(key), value);
	}

	public static void SetString(string key, string value)
	{
		PlayerPrefs.SetString(Account(key), value);
	}
}
