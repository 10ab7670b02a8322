// Stand-in for the Play Games achievements: unlocks are recorded in memory, increments are dropped.
using System.Collections.Generic;

public static class Achievement
{
	public static readonly HashSet<string> Unlocked = new HashSet<string>();

	public static void Unlock(string id)
	{
		Unlocked.Add(id);
	}

	public static void Increment(string id, int steps)
	{
	}
}
