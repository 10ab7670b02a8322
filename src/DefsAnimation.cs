using UnityEngine;

public static class DefsAnimation
{
	/// <summary>
	/// Earth's gravity, 9.81 m/s² downwards, at the game's scale of 100 units a metre (the
	/// launch impulses of 1300-1450 rise about one screen height under it).
	/// </summary>
	public static readonly Vector3 DefaultGravity = new Vector3(0f, -981f, 0f);
}
