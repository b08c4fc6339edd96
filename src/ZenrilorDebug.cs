using UnityEngine;

/// <summary>
/// Writes to the engine log. Messages given a DebugMODE are written only when GameManager's
/// DebugMode is at least that mode.
/// </summary>
public static class ZenrilorDebug
{
	public static void Log(string message)
	{
		Debug.Log(message);
	}

	public static void Log(string message, DebugMODE mode)
	{
		if (GameManager.Me != null && GameManager.Me.DebugMode >= mode)
			Debug.Log(message);
	}

	public static void LogError(string message)
	{
		Debug.LogError(message);
	}
}
