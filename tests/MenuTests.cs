using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using SmartLocalization;
using UnityEngine;
using Xunit;

public class MenuTests
{
	// A new process starts with the menu's first-start flag set.
	static SceneMenuController StartMenu()
	{
		Play.SetStatic(typeof(SceneMenuController), "bFirstStart", true);
		Play.Load("sceneMenu");
		Play.Frames(1);
		return Play.Find<SceneMenuController>();
	}

	// The scenes loaded, in order, until the given one (frames stepped one by one).
	static List<string> ScenesUntil(string last)
	{
		List<string> scenes = new List<string> { Application.loadedLevelName };
		Play.Until(delegate
		{
			if (scenes[scenes.Count - 1] != Application.loadedLevelName)
				scenes.Add(Application.loadedLevelName);
			return Application.loadedLevelName == last;
		});
		return scenes;
	}

	// M1: the first start sets the quality tier and the saved language, pays the pending
	// compensation once, starts the level update check and the menu music, and keeps one
	// CrossSceneController across scenes.
	[Fact]
	public void FirstStartSetsUpTheGame()
	{
		PlayerPrefs.DeleteAll();
		PlayerPrefs.SetString("user_lang", "de");
		PlayerPrefs.SetInt(ResetDataDialog.KEY_COMPENSATION, 300);
		PlayerData.gold = 100;
		PlayerData.scores.Clear();
		PlayerData.dbStars.Clear();

		SceneMenuController menu = StartMenu();

		Assert.Equal(1f / 120f, Time.fixedDeltaTime);
		Assert.Equal(60, Application.targetFrameRate);
		Assert.Equal("de", LanguageManager.Instance.defaultLanguage);
		Assert.Equal(400, PlayerData.gold);
		Assert.Equal(0, PlayerPrefs.GetInt(ResetDataDialog.KEY_COMPENSATION, -1));
		Assert.Equal(Common.BundleVersion, PlayerPrefs.GetString("appVer"));
		Assert.NotNull(GameObject.Find("LevelUpdater"));
		Assert.Same(Play.Field(menu, "music"), typeof(ScriptAudio).GetField("lastPlayedMusic", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null));
		Assert.Same(Play.Field(menu, "music"), ((AudioSource)typeof(ScriptAudio).GetField("audioSource", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).clip);
		// A first start offline runs the first-start block again on the next visit.
		Play.SetStatic(typeof(SceneMenuController), "bFirstStart", true);
		Host.Reachability = NetworkReachability.NotReachable;
		Application.LoadLevel("sceneMenu");
		Play.Frames(1);
		Host.Reachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		Application.LoadLevel("sceneMenu");
		Play.Frames(1);
		Assert.Single(UnityEngine.Object.FindObjectsOfType<CrossSceneController>());
		Assert.Equal(400, PlayerData.gold);
	}

	// M2: Play with no scores charges a try and opens level 1 of the game, with scores the
	// map; both through the loading scene.
	[Fact]
	public void PlayGoesThroughLoadingToLevelOneOrTheMap()
	{
		PlayerData.scores.Clear();
		PlayerData.dbStars.Clear();
		PlayerPrefs.SetInt("try_charge", 2);
		PlayerPrefs.SetInt("level", 7);
		Play.Click(StartMenu(), "Play");

		Assert.Equal(new[] { "sceneMenu", "sceneLoading", "sceneGame" }, ScenesUntil("sceneGame"));
		Assert.Equal(3, PlayerPrefs.GetInt("try_charge"));
		Assert.Equal(1, PlayerPrefs.GetInt("level"));

		PlayerData.scores.Add(100);
		PlayerData.dbStars.Add(1);
		Play.Click(StartMenu(), "Play");

		Assert.Equal(new[] { "sceneMenu", "sceneLoading", "sceneMap" }, ScenesUntil("sceneMap"));
		Assert.Equal(3, PlayerPrefs.GetInt("try_charge"));
	}

	// L1: the loading scene opens the scene named in LevelName and clears the loading flags.
	[Fact]
	public void LoadingOpensTheNamedScene()
	{
		LoadingScript.LevelName = "sceneMenu";
		LoadingScript.zemegulaLoading = true;
		LoadingScript.ixsavikLoading = true;
		Play.Load("sceneLoading");
		Play.Frames(1);

		Assert.Equal("sceneMenu", Application.loadedLevelName);
		Assert.False(LoadingScript.zemegulaLoading || LoadingScript.ixsavikLoading);
	}

	// M3: Escape closes the menu bar, then opens the quit dialog; a background tap closes the
	// dialog; quitting schedules the come-back notification and ends the player.
	[Fact]
	public void EscapeClosesBarThenOpensQuitDialogAndExitQuits()
	{
		PlayerPrefs.SetInt(SettingsDialog.KEY_NOTIFICATION, 1);
		SceneMenuController menu = StartMenu();
		Play.Frames(2);
		ScriptMenuBar bar = (ScriptMenuBar)Play.Field(menu, "menuBar");
		QuitDialog quit = (QuitDialog)Play.Field(menu, "quitDialog");

		Play.Click(menu, "ShowMenuBar");
		Play.Until(() => bar.state == ScriptMenuBar.State.On && !(bool)Play.Field(menu, "isAnimation"));
		Play.Press(KeyCode.Escape);
		Play.Until(() => !bar.gameObject.activeSelf && !(bool)Play.Field(menu, "isAnimation"));
		Assert.False(quit.gameObject.activeSelf);

		Play.Press(KeyCode.Escape);
		Play.Until(() => quit.CurrentState == Dialog.State.On);
		Play.Click(menu, "BackgroundTap");
		Play.Until(() => !quit.gameObject.activeSelf);

		Play.Press(KeyCode.Escape);
		Play.Until(() => quit.CurrentState == Dialog.State.On);
		Play.Click(quit, "ExitGame");

		Assert.True(Host.Quitted);
		KeyValuePair<string, object[]> call = Assert.Single(AndroidJavaClass.Calls, c => c.Key.EndsWith(".createNotification") && (int)c.Value[0] == (int)NotificationManager.Type.ComeBackToGame);
		Assert.Equal(NotificationManager.TIME_COMEBACK, call.Value[3]);
	}

	// M6: an old saved version wipes the saves and prefs; Continue quits with 500 coins to pay,
	// and the next start pays them.
	[Fact]
	public void OldVersionResetPaysCompensationOnNextStart()
	{
		PlayerPrefs.DeleteAll();
		PlayerPrefs.SetString("appVer", "1.0.7");
		PlayerPrefs.SetInt("level", 4);
		PlayerData.scores.Clear();
		PlayerData.dbStars.Clear();
		PlayerData.Save();
		SceneMenuController menu = StartMenu();
		ResetDataDialog dialog = (ResetDataDialog)Play.Field(menu, "resetDataDialog");

		Play.Until(() => dialog.CurrentState == Dialog.State.On);
		Assert.False(File.Exists(Path.Combine(Application.persistentDataPath, "save.data")));
		Assert.False(PlayerPrefs.HasKey("level") || PlayerPrefs.HasKey("appVer"));
		Play.Click(dialog, "OnContinueClicked");
		Assert.True(Host.Quitted);

		int gold = PlayerData.gold;
		StartMenu();
		Assert.Equal(gold + 500, PlayerData.gold);
	}

	// D5: a vibration and a scheduled notification (its type, texts and delay) reach the device,
	// as does clearing the notifications.
	[Fact]
	public void VibrationAndNotificationsReachTheDevice()
	{
		AndroidJavaClass.Calls.Clear();
		VibrationManager.Vibrate(200);
		NotificationManager.Create(NotificationManager.Type.PizzaReward, 600);
		NotificationManager.DestroyAll();

		Assert.Equal(new[] { "vibrate", "createNotification", "destroyAllNotifications" }, AndroidJavaClass.Calls.ConvertAll(c => c.Key.Substring(c.Key.LastIndexOf('.') + 1)));
		Assert.Equal(new object[] { 200L }, AndroidJavaClass.Calls[0].Value);
		LanguageManager texts = LanguageManager.Instance;
		Assert.Equal(new object[] { 3, texts.GetTextValue("Notifications.Lives.Title"), texts.GetTextValue("Notifications.Pizzeria"), 600 }, AndroidJavaClass.Calls[1].Value);
	}
}
