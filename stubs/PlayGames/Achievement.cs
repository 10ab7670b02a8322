// Stand-in for the Play Games achievements: unlocks and increments are recorded in memory.
using System.Collections.Generic;

public static class Achievement
{
	public static readonly HashSet<string> Unlocked = new HashSet<string>();
	public static readonly Dictionary<string, int> Steps = new Dictionary<string, int>();

	public static void Unlock(string id)
	{
		Unlocked.Add(id);
	}

	public static void Increment(string id, int steps)
	{
		int total;
		Steps.TryGetValue(id, out total);
		Steps[id] = total + steps;
	}
}
