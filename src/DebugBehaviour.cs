using UnityEngine;

/// <summary>
/// The game's error log, written through the engine's Debug log.
/// </summary>
public class DebugBehaviour
{
	public static void LogError(string message)
	{
		Debug.LogError(message);
	}

	public static void LogErrorFormat(string format, params object[] args)
	{
		Debug.LogErrorFormat(format, args);
	}
}
