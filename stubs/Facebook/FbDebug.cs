// Stand-in for the Facebook SDK's FbDebug: writes to the Unity log.
using UnityEngine;

public static class FbDebug
{
	public static void Log(string message)
	{
		Debug.Log("FB: " + message);
	}

	public static void Error(string message)
	{
		Debug.LogError("FB: " + message);
	}
}
