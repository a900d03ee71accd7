using UnityEngine;

/// <summary>
/// The developers' log: lines go to the engine's log while logging is on.
/// </summary>
public static class DevConsole
{
	[System.NonSerialized]
	public static bool logging = true;

	public static bool IsLogging()
	{
		return logging;
	}

	public static void Log(string text)
	{
		if (logging)
			Debug.Log(text);
	}
}
