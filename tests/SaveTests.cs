/*
 * Checks that what PlayerData.Save writes comes back through the private static Load method, which
 * the tests call through reflection. Each test sets the static PlayerData fields, saves, wipes
 * them, loads, and compares the values. The second test saves under one culture and loads under
 * another, then restores the caller's culture.
 */
using System;
using System.Globalization;
using System.IO;
using UnityEngine;
using System.Reflection;
using Xunit;

public class SaveTests
{
	// D1: what PlayerData.Save writes (encrypted JSON) comes back through the Load that the game
	// runs at start.
	[Fact]
	public void SavedPlayerLoadsBackTheSameValues()
	{
		DateTime lostTime = new DateTime(2026, 3, 4, 5, 6, 7);
		PlayerData.gold = 1234;
		PlayerData.lifelosttime = lostTime;
		PlayerData.lifelosttime_old = lostTime;
		PlayerData.scores.Clear();
		PlayerData.dbStars.Clear();
		PlayerData.stars = 0;
		PlayerData.SetScore(1, 250);
		PlayerData.SetScore(2, 4000);
		PlayerData.PlayerRequests.Clear();
		PlayerData.PlayerRequests.Add(new RequestData { PlayerUID = "p1", FriendUID = "f1", Type = RequestData.REQUEST_SEND_LIFE, Reserved = "x" });
		PlayerData.Save();
		// Read after Save, so the expected value is whatever saving and scoring left in
		// PlayerData.stars, not a number fixed here.
		int stars = PlayerData.stars;
		string saved = File.ReadAllText(Path.Combine(Application.persistentDataPath, "save.data"));
		// The saved file is encrypted, so a field name such as gold must not show in plain text.
		Assert.DoesNotContain("gold", saved);

		PlayerData.gold = 0;
		PlayerData.lifelosttime = DateTime.MinValue;
		PlayerData.lifelosttime_old = DateTime.MinValue;
		PlayerData.scores.Clear();
		PlayerData.dbStars.Clear();
		PlayerData.PlayerRequests.Clear();
		PlayerData.stars = 0;
		// Load returns whether a save was read.
		bool loaded = (bool)typeof(PlayerData).GetMethod("Load", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);

		Assert.True(loaded);
		Assert.Equal(1234, PlayerData.gold);
		Assert.Equal(lostTime, PlayerData.lifelosttime);
		Assert.Equal(new[] { 250, 4000 }, PlayerData.scores);
		Assert.Equal(2, PlayerData.dbStars.Count);
		Assert.Equal(stars, PlayerData.stars);
		// With two levels scored, the loaded current level is expected to be the next one, 3.
		Assert.Equal(3, PlayerData.currentLevel);
		RequestData request = Assert.IsType<RequestData>(Assert.Single(PlayerData.PlayerRequests));
		Assert.Equal(new[] { "p1", "f1", "x" }, new[] { request.PlayerUID, request.FriendUID, request.Reserved });
		Assert.Equal(RequestData.REQUEST_SEND_LIFE, request.Type);
	}

	// D1: a save made before the device's region changed loads back the same dates.
	[Fact]
	public void SavedDatesLoadBackAfterARegionChange()
	{
		CultureInfo culture = CultureInfo.CurrentCulture;
		DateTime lostTime = new DateTime(2026, 3, 14, 5, 6, 7);
		PlayerData.lifelosttime = lostTime;
		PlayerData.lifelosttime_old = lostTime;
		PlayerData.GateDate = lostTime.AddDays(-1);
		PlayerData.scores.Clear();
		PlayerData.dbStars.Clear();
		try
		{
			// Day 14 cannot be a month, so a date written in en-US order and read with de-DE rules
			// would not come back as the same date.
			CultureInfo.CurrentCulture = new CultureInfo("en-US");
			PlayerData.Save();
			PlayerData.lifelosttime = PlayerData.GateDate = DateTime.MinValue;
			CultureInfo.CurrentCulture = new CultureInfo("de-DE");
			typeof(PlayerData).GetMethod("Load", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
		}
		finally
		{
			// Restored in finally, so a failing load does not leave later tests under the German
			// culture.
			CultureInfo.CurrentCulture = culture;
		}
		Assert.Equal(lostTime, PlayerData.lifelosttime);
		Assert.Equal(lostTime.AddDays(-1), PlayerData.GateDate);
	}
}
