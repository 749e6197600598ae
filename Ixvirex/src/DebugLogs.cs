using UnityEngine;

/// <summary>Debug switches: debugModeDisplay turns on the screens' extra debug logging.</summary>
public static class G
{
	public static bool debugModeDisplay;
}

public static class DBG
{
	public static void LogError(string message)
	{
		Debug.LogError(message);
	}
}

public static class Debuger
{
	public static void Log(string message)
	{
		Debug.Log(message);
	}
}

/// <summary>Warnings about bad game data, logged as warnings.</summary>
public class WarningLog
{
	private static readonly WarningLog mInstance = new WarningLog();

	public static WarningLog Instance
	{
		get { return mInstance; }
	}

	public void WriteWarLog(string format, params object[] args)
	{
		Debug.LogWarning(string.Format(format, args));
	}
}
