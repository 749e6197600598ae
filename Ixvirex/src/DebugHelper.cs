using UnityEngine;

/// <summary>Error logging shortcuts over Debug.</summary>
public static class DebugHelper
{
	public static void LogError(string message)
	{
		Debug.LogError(message);
	}

	public static void LogError(string message, Object context)
	{
		Debug.LogError(message, context);
	}

	public static void FormatLogError(string format, params object[] args)
	{
		Debug.LogError(string.Format(format, args));
	}
}

/// <summary>Short logger used by the sound classes.</summary>
public static class L
{
	public static void Error(string format, params object[] args)
	{
		Debug.LogError(args.Length == 0 ? format : string.Format(format, args));
	}
}

public static class LogManager
{
	public static void Log(string message)
	{
		Debug.Log(message);
	}
}

public static class EnumExtensions
{
	/// <summary>True when every bit of <paramref name="flag"/> is set in <paramref name="mask"/>.</summary>
	public static bool HasFlag(System.Enum mask, System.Enum flag)
	{
		long bits = System.Convert.ToInt64(flag);
		return (System.Convert.ToInt64(mask) & bits) == bits;
	}
}
