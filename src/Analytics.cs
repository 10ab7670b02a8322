/*
 * Each public method turns one game event into an event name plus alternating field names and
 * values, and hands them to Log. Log joins them into one line and writes it to the debug log, and
 * Format turns each value into text. No state is kept, so the methods may be called in any order.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using SimpleJSON;

/// <summary>
/// Event log of the analytics service. Each event goes with its named values through Log to the
/// debug log.
/// </summary>
public static class Analytics
{
	public enum CloseType
	{
		Classic
	}

	public static void LogApplicationStart()
	{
		Log("ApplicationStart");
	}

	public static void LogLevelPlay(int level, int source)
	{
		Log("LevelPlay", "level", level, "source", source);
	}

	public static void LogLevelResult(int level, int tryCharge, int continueUsed, bool win, string video, int score, int bonusScore,
		int bonusIngredients, int combos, int wrongHits, int bombHits, int maxChain, int chainStartCount, int criticals,
		int position, string failReason, float percOfIssue, List<LevelCompletedDialog.RewardType> rewards, int totalReward)
	{
		// The rewards list is written in brackets by its enum names, e.g. rewards=[AllSliced,
		// NoBombHit], and an empty list gives rewards=[].
		Log("LevelResult", "level", level, "try", tryCharge, "continues", continueUsed, "win", win, "video", video,
			"score", score, "bonus_score", bonusScore, "bonus_ingredients", bonusIngredients, "combos", combos,
			"wrong_hits", wrongHits, "bomb_hits", bombHits, "max_chain", maxChain, "chain_starts", chainStartCount,
			"criticals", criticals, "position", position, "fail_reason", failReason, "perc_of_issue", percOfIssue,
			"rewards", rewards, "total_reward", totalReward);
	}

	public static void LogGameQuit(CloseType closeType, string dialog)
	{
		// Enum values print their names, so this writes type=Classic.
		Log("GameQuit", "type", closeType, "dialog", dialog);
	}

	public static void LogShareIntent(string location, int type, int friends)
	{
		Log("ShareIntent", "location", location, "type", type, "friends", friends);
	}

	public static void LogShareResponded(int type, int count)
	{
		Log("ShareResponded", "type", type, "count", count);
	}

	public static void LogShareViewNotifications()
	{
		Log("ShareViewNotifications");
	}

	public static void LogLifeReceived(int count)
	{
		Log("LifeReceived", "count", count);
	}

	public static void LogUnlockReceived(int count)
	{
		Log("UnlockReceived", "count", count);
	}

	public static void LogGateUnlockInterest(string method, string video, int price)
	{
		Log("GateUnlockInterest", "method", method, "video", video, "price", price);
	}

	public static void LogFacebookConnect(string location, Dictionary<string, object> profile)
	{
		// A dictionary is enumerable, so its entries are listed in brackets, each as
		// KeyValuePair's own text, e.g. profile=[[name, x], [age, 3]].
		Log("FacebookConnect", "location", location, "profile", profile);
	}

	public static void LogStoreOpen(string location)
	{
		Log("StoreOpen", "location", location);
	}

	public static void LogStorePurchaseInterest(string itemId, float valueUSD, string location)
	{
		Log("StorePurchaseInterest", "item", itemId, "usd", valueUSD, "location", location);
	}

	public static void LogStorePurchaseCompletions(string itemId, float valueUSD, string location, int coins)
	{
		Log("StorePurchaseCompletions", "item", itemId, "usd", valueUSD, "location", location, "coins", coins);
	}

	public static void LogBladePurchased(SwordController.Type type, int level, int price)
	{
		Log("BladePurchased", "type", type, "level", level, "price", price);
	}

	public static void LogPizzeryRewardClaimed(int golds)
	{
		Log("PizzeryRewardClaimed", "golds", golds);
	}

	public static void LogAssetBundleDownloaded(int version)
	{
		Log("AssetBundleDownloaded", "version", version);
	}

	/// <summary>
	/// The player's analytics data as the game server keeps it (sync reply "GP").
	/// </summary>
	public static void SetSyncData(JSONNode data)
	{
		Log("SyncData", "data", data.ToString());
	}

	/// <summary>
	/// Writes one event: its name, then name=value for each pair; lists are written in brackets.
	/// </summary>
	private static void Log(string eventName, params object[] pairs)
	{
		StringBuilder sb = new StringBuilder("Analytics: " + eventName);
		// Pairs are read two at a time. A trailing name with no value is dropped: with five
		// arguments, i takes 0 and 2, and stops at 4 because 5 < 5 fails. The first pair follows
		// the event name after a space, the rest after commas.
		for (int i = 0; i + 1 < pairs.Length; i += 2)
			sb.Append(i == 0 ? " " : ", ").Append(pairs[i]).Append('=').Append(Format(pairs[i + 1]));
		Debug.Log(sb.ToString());
	}

	private static string Format(object value)
	{
		if (value == null)
			return "null";
		// A string is itself enumerable (of chars), so it is tested first; otherwise "abc" would
		// print as [a, b, c].
		if (value is string || !(value is IEnumerable))
			return value.ToString();
		List<string> items = new List<string>();
		// Each item goes back through Format, so nested lists nest brackets and null items print
		// as null.
		foreach (object item in (IEnumerable)value)
			items.Add(Format(item));
		return "[" + string.Join(", ", items) + "]";
	}
}
