using System;
using System.IO;
using UnityEngine;
using Xunit;

// The map scene (sceneMap) through the scene table and the player loop.
public class MapTests
{
	SceneControllerMap map;

	// A guest back on the map from level `current` with `cleared` levels scored, full lives, the
	// given gold, no sword abilities and every map tutorial seen.
	static void Player(int cleared, int current, int gold = 0)
	{
		Play.Progress(cleared, current);
		PlayerData.gold = gold;
		PlayerData.lifelosttime = DateTime.Now;
		PlayerData.lifelosttime_old = DateTime.Now;
		PlayerData.UpdatePlayerLives();
		PlayerData.PlayerRequests.Clear();
		SwordController.GetSword().myFeatures.Clear();
		LoadingScript.prevScene = LoadingScript.sceneType.Game;
		for (int i = 0; i < TutorialController.tutorialMap.Count; i++)
		{
			foreach (string key in new[] { "tut", "flvltut", "flagTut", "swordTut" })
				PlayerPrefs.SetInt(key + i, 1);
			PlayerPrefs.SetInt("tut_env" + TutorialController.tutorialMap[i].Level, 1);
		}
		foreach (SwordFeature feature in SwordController.GetFeatureList())
			PlayerPrefs.SetInt(feature.Type.ToString(), 1);
		foreach (PizzaMenuController.Pizza pizza in PizzaMenuController.PizzaList)
			PlayerPrefs.SetInt("tut_pizmnu" + pizza.unlockLevel, 1);
		PlayerPrefs.SetInt("next", 0);
	}

	// Loads the map and steps until the player is placed (the scene's third frame).
	void Enter()
	{
		Play.Load("sceneMap");
		map = Play.Find<SceneControllerMap>();
		Play.Frames(3);
	}

	T Part<T>(string field)
	{
		return Play.Field<T>(map, field);
	}

	WayPointAttribs Point(int level)
	{
		return Part<WayPointsController>("WayPointsControllerScript").GetWayPoint(level);
	}

	// A tap on a level's box: its button sends OnPlayDialog with itself to the map.
	void Tap(int level)
	{
		Play.Click(map, "OnPlayDialog", Point(level).transform.FindChild("Box").GetComponent<tk2dUIItem>());
	}

	// The player's save file as the game reads it back.
	static SimpleJSON.JSONNode Saved()
	{
		return SimpleJSON.JSONNode.Parse(Common.Decrypt(File.ReadAllText(Path.Combine(Application.persistentDataPath, "save.data")), "SAVE_DATA_KEY"));
	}

	// P1: back from a cleared level the player stands on it, walks on to the next level and, with
	// `next` set, the next level's play dialog opens.
	[Fact]
	public void EnteringAfterAClearedLevelWalksOnAndOpensTheNextPlayDialog()
	{
		Player(5, 5);
		PlayerPrefs.SetInt("next", 1);
		Play.Load("sceneMap");
		map = Play.Find<SceneControllerMap>();
		GameObject player = Part<GameObject>("Player");
		PlayDialog play = Part<PlayDialog>("DialogPlay");
		Play.Frames(1);
		Assert.Equal(Point(5).PlayerPosition.transform.position, player.transform.position);

		Play.Until(() => play.CurrentState == Dialog.State.On, 300);
		Assert.Equal(6, PlayerData.currentLevel);
		Assert.Equal(Point(6).PlayerPosition.transform.position, player.transform.position);
		Assert.Equal(WayPointAttribs.PointState.Complete, Point(5).State);
		Assert.Equal(WayPointAttribs.PointState.Active, Point(6).State);
		Assert.Equal(6, Play.Field<int>(play, "level"));
		Assert.Equal(6, PlayerPrefs.GetInt("level"));
		Assert.Equal(0, PlayerPrefs.GetInt("try_charge"));
	}

	// P2: a tap on a level opens its play dialog with the target, the mode's icon and the ranking
	// against the three virtual rivals; with no lives left the no-lives dialog opens instead.
	[Fact]
	public void TappingALevelShowsItsPlayDialogOrTheNoLivesDialog()
	{
		Player(5, 6);
		Enter();
		PlayDialog play = Part<PlayDialog>("DialogPlay");
		Tap(2);
		Play.Until(() => play.CurrentState == Dialog.State.On, 60);
		Assert.Equal(2, PlayerPrefs.GetInt("level"));
		Assert.Equal("score_icon", Play.Field<tk2dSprite>(play, "SpriteIcon").spriteName);
		Assert.Contains(ScriptLevelUpdater.GetLevel(2).ScoreTarget.ToString(), Play.Field<SmartLocalization.Editor.LocalizedTextMesh>(play, "TxtLevelDesc").Text);
		FriendListArea ranking = Play.Field<FriendListArea>(play, "LevelFriendsListScrollableArea");
		Assert.Equal(4, Play.Field<System.Collections.Generic.List<FriendListAreaPlayer>>(ranking, "Players").Count);
		Assert.Equal(4, Play.Field<FriendListAreaPlayer>(ranking, "PlayerObject").iPosition);

		play.onXPressed();
		Play.Until(() => play.CurrentState == Dialog.State.Off, 60);
		PlayerData.lifelosttime = DateTime.Now.AddSeconds(5 * 600);
		Play.Frames(1);
		Tap(2);
		Play.Until(() => Part<NoLivesDialog>("DialogNoLives").CurrentState == Dialog.State.On, 60);
		Assert.Equal(Dialog.State.Off, play.CurrentState);
	}

	// P3: Play charges the life before the level (saved as the pending life-loss time), counts the
	// try and loads the game scene through the loading scene.
	[Fact]
	public void PlayingALevelPreChargesALifeAndLoadsTheGame()
	{
		Player(5, 6);
		PlayerPrefs.SetInt("try_charge", 0);
		Enter();
		PlayDialog play = Part<PlayDialog>("DialogPlay");
		Tap(6);
		Play.Until(() => play.CurrentState == Dialog.State.On, 60);
		Play.Click(play, "onPlayPressed");
		Play.Until(() => Application.loadedLevelName == "sceneLoading", 60);

		Assert.True(PlayerData.lifelosttime_old > DateTime.Now.AddSeconds(590));
		Assert.True(Convert.ToDateTime((string)Saved()["player"]["lifelosttime_old"]) > DateTime.Now.AddSeconds(589));
		Assert.Equal(6, PlayerPrefs.GetInt("level"));
		Assert.Equal(1, PlayerPrefs.GetInt("try_charge"));
		Assert.Equal(LoadingScript.sceneType.Map, LoadingScript.prevScene);
		Play.Frames(1);
		Assert.Equal("sceneGame", Application.loadedLevelName);

		// With lives short, the life is charged one beyond the refill time, whatever an earlier
		// level left as the pending time.
		Player(5, 6);
		PlayerData.lifelosttime = DateTime.Now.AddSeconds(2 * 600);
		Enter();
		play = Part<PlayDialog>("DialogPlay");
		Tap(6);
		Play.Until(() => play.CurrentState == Dialog.State.On, 60);
		Play.Click(play, "onPlayPressed");
		Play.Until(() => Application.loadedLevelName == "sceneLoading", 60);
		Assert.Equal(PlayerData.lifelosttime.AddSeconds(600), PlayerData.lifelosttime_old);
	}

	// P4: the info button of the play dialog hands over to the level-info dialog, which explains
	// the level's mode; closing it returns to the play dialog.
	[Fact]
	public void LevelInfoExplainsTheModeAndReturnsToThePlayDialog()
	{
		Player(5, 6);
		Enter();
		PlayDialog play = Part<PlayDialog>("DialogPlay");
		InfoLevelDialog info = Part<InfoLevelDialog>("DialogInfoLevel");
		Tap(4);
		Play.Until(() => play.CurrentState == Dialog.State.On, 60);
		Play.Click(play, "onInfoPressed");
		Play.Until(() => info.CurrentState == Dialog.State.On, 120);
		Assert.Equal("orders_icon", Play.Field<tk2dSprite>(info, "Icon").spriteName);
		Assert.Equal(SmartLocalization.LanguageManager.Instance.GetTextValue("DialogInfoLevel.Title.Orders"), Play.Field<SmartLocalization.Editor.LocalizedTextMesh>(info, "Title").Text);

		info.OnClosePressed();
		Play.Until(() => play.CurrentState == Dialog.State.On, 120);
		Assert.Equal(Dialog.State.Off, info.CurrentState);
	}

	// P5: reaching a gate level walks the player to the gate, which takes three keys, opens once
	// its animation completes (gate time cleared and saved) and lets the player walk in.
	[Fact]
	public void ReachingAGateOpensItAndWalksOn()
	{
		Player(18, 18);
		PlayerData.GateDate = DateTime.Now;
		Achievement.Unlocked.Clear();
		Enter();
		WayPointAttribs gate = Point(19);
		Assert.False(gate.IsOpen());
		Play.Until(() => gate.IsOpen(), 600);
		Assert.Equal(3, PlayerData.GetRequestsOfType(RequestData.REQUEST_SEND_UNLOCK, "19").Count);
		Assert.Equal(3, gate.Players.Length);
		Assert.Equal(DateTime.MinValue, PlayerData.GateDate);
		Assert.Equal("0001-01-01 00:00:00", (string)Saved()["player"]["gate_time"]);
		Assert.Contains("ACHIEVEMENT_ID_GATE_1", Achievement.Unlocked);

		Play.Until(() => gate.State == WayPointAttribs.PointState.Active, 300);
		Assert.Equal(19, PlayerData.currentLevel);
		Assert.Equal(gate.PlayerPosition.transform.position, Part<GameObject>("Player").transform.position);
	}

	// P6: each map tutorial shows once when its level is reached (the player dismisses it as it
	// comes), keeps its flag in PlayerPrefs, and is not due again on the next visit.
	[Theory]
	[InlineData(1, "flvltut0", TutorialScript.TutorialType.FirstLevel)]
	[InlineData(2, "flagTut1", TutorialScript.TutorialType.Flag)]
	[InlineData(3, "tut2", TutorialScript.TutorialType.Simple)]
	[InlineData(4, "tut_pizmnu4", TutorialScript.TutorialType.PizzaMenu)]
	[InlineData(6, "Double", TutorialScript.TutorialType.SwordDialog)]
	[InlineData(6, "swordTut4", TutorialScript.TutorialType.Sword)]
	[InlineData(18, "tut_env19", TutorialScript.TutorialType.Enviroment)]
	public void MapTutorialsShowOnceAndKeepTheirFlag(int cleared, string flag, TutorialScript.TutorialType type)
	{
		Player(cleared, cleared);
		PlayerPrefs.SetInt(flag, 0);
		Enter();
		TutorialScript tutorial = Part<TutorialScript>("Tutorial");
		bool shown = false;
		Play.Until(() =>
		{
			shown |= tutorial.ActualTutorialType == type;
			PlayAlong(tutorial);
			return PlayerPrefs.GetInt(flag) == 1;
		}, 1200);
		Assert.True(shown);

		Player(cleared, cleared);
		Enter();
		tutorial = Part<TutorialScript>("Tutorial");
		Assert.False(tutorial.TutorialComming());
		Assert.Equal(TutorialScript.TutorialType.None, tutorial.ActualTutorialType);
	}

	// P6: a rate-dialog tutorial (a flag the scene may set) opens the rate dialog on the player's
	// level; "not now" ends the tutorial, keeps its flag and opens the level's play dialog.
	[Fact]
	public void RateDialogTutorialEndsWhenTheDialogCloses()
	{
		Player(5, 6);
		Enter();
		TutorialScript tutorial = Part<TutorialScript>("Tutorial");
		RateDialog rate = Part<RateDialog>("DialogRate");
		tutorial.IsRateDialog = true;
		Tap(6);
		Play.Until(() => rate.CurrentState == Dialog.State.On, 60);
		Play.Click(rate, "OnButtonNotNowClicked");

		Play.Until(() => Part<PlayDialog>("DialogPlay").CurrentState == Dialog.State.On, 120);
		Assert.False(tutorial.IsRateDialog);
		Assert.Equal(1, PlayerPrefs.GetInt("rate6"));
	}

	// P6: the tutorial hand shown again while it taps starts its tap over, alone: the ring comes
	// up once the hand has risen, about 0.83 s after the second show.
	[Fact]
	public void TheTutorialHandShownAgainTapsOnce()
	{
		Player(5, 6);
		Enter();
		TutorialHand hand = Play.Field<TutorialHand>(Part<TutorialScript>("Tutorial"), "Hand");
		GameObject ring = Play.Field<tk2dSprite>(hand, "touchRing").gameObject;
		hand.Show(Vector3.zero);
		Play.Frames(20);
		hand.Show(Vector3.zero);
		float shown = Time.realtimeSinceStartup;
		Play.Until(() => ring.activeSelf, 120);
		Assert.InRange(Time.realtimeSinceStartup - shown, 0.8f, 0.9f);
	}

	// What a player does with a tutorial on the map: taps the cook away, closes the dialog it
	// opens, taps what the hand points at (the level, the sword's tile, its upgrade, its X), opens
	// the sword from the play dialog, taps the level a pending tutorial waits on.
	bool upgradeTapped;

	void PlayAlong(TutorialScript tutorial)
	{
		SwordPanel panel = Part<SwordPanel>("PanelSword");
		PlayDialog play = Part<PlayDialog>("DialogPlay");
		if (tutorial.Cook.CurrentState == ScriptCook.State.On)
			Play.Click(tutorial.Cook, "HideCook");
		else if (Part<NewFeatureDialog>("DialogNewFeature").CurrentState == Dialog.State.On)
			Part<NewFeatureDialog>("DialogNewFeature").OnContinuePressed();
		else if (Part<PizzaMenuDialog>("DialogPizzaMenu").CurrentState == Dialog.State.On)
			Part<PizzaMenuDialog>("DialogPizzaMenu").OnClosePressed();
		else if (tutorial.ActualFirstLevelState == TutorialScript.FirstLevelState.ClickWaypoint)
			Tap(2);
		else if (tutorial.IsSimple && tutorial.ActualTutorialType == TutorialScript.TutorialType.None && !Part<GameObject>("InputBlocker").activeSelf)
			Tap(PlayerData.currentLevel);
		else if (tutorial.IsSword && tutorial.ActualTutorialType == TutorialScript.TutorialType.None && play.CurrentState == Dialog.State.On)
			Play.Click(play, "OnSwordOpenPressed");
		else if (tutorial.ActualSwordState == TutorialScript.SwordTutorialState.FeatureClick)
			Play.Click(panel, "OnTreeItemClick", Tile(panel, SwordController.Type.Double).transform.FindChild("Button").GetComponent<tk2dUIItem>());
		else if (tutorial.ActualSwordState == TutorialScript.SwordTutorialState.UpgradeClick && !upgradeTapped)
		{
			upgradeTapped = true;
			Play.Click(panel, "OnUpgradeClick");
		}
		else if (tutorial.ActualSwordState == TutorialScript.SwordTutorialState.XClick && panel.CurrentState == SwordPanel.State.On)
			Play.Click(panel, "OnTopClickedClose");
	}

	static FeatureSetter Tile(SwordPanel panel, SwordController.Type type)
	{
		return Array.Find(Play.Field<FeatureSetter[]>(panel, "TreeIcons"), t => t.GetFeature() != null && t.GetFeature().Type == type);
	}

	// P7: the sword panel sells the first star of an ability and then its upgrade for coins; the
	// sword is saved and the map's swords badge goes off once nothing is affordable.
	[Fact]
	public void SwordShopBuysAndUpgradesAnAbilityWithCoins()
	{
		Player(6, 7, 2400);
		Enter();
		Assert.Equal(1, PlayerPrefs.GetInt("not_swordIconMap"));
		SwordPanel panel = Part<SwordPanel>("PanelSword");
		GameObject blocker = Play.Field<GameObject>(panel, "InputBlocker");
		Play.Click(map, "ShowSwordPanel");
		Play.Until(() => panel.CurrentState == SwordPanel.State.On, 60);
		Play.Click(panel, "OnTreeItemClick", Tile(panel, SwordController.Type.Double).transform.FindChild("Button").GetComponent<tk2dUIItem>());

		Play.Click(panel, "OnUpgradeClick");
		// Taps are blocked from the payment on: no second payment, no other tile stopping it.
		Assert.True(blocker.activeSelf);
		Play.Until(() => SwordController.GetSword().HasFeature(SwordController.Type.Double), 120);
		Assert.Equal(2400 - 1032, PlayerData.gold);
		Play.Until(() => !blocker.activeSelf, 900);
		Play.Click(panel, "OnUpgradeClick");
		Play.Until(() => SwordController.GetSword().GetFeature(SwordController.Type.Double).CurrentLevel == 2, 120);
		Play.Until(() => !blocker.activeSelf, 900);
		Assert.Equal(2400 - 1032 - 1290, PlayerData.gold);
		Play.Click(panel, "OnTopClickedClose");
		Play.Until(() => panel.CurrentState == SwordPanel.State.Off, 60);

		Assert.Equal(0, PlayerPrefs.GetInt("not_swordIconMap"));
		SwordController.GetSword().myFeatures.Clear();
		Assert.True(SwordController.Load());
		Assert.Equal(2, SwordController.GetSword().GetFeature(SwordController.Type.Double).CurrentLevel);
	}

	// P7 from the play dialog: the panel opens from its small button; a double X shrinks it back
	// once, and the next opening stays open.
	[Fact]
	public void SwordPanelFromThePlayDialogShrinksOnceOnADoubleX()
	{
		Player(6, 7);
		Enter();
		SwordPanel panel = Part<SwordPanel>("PanelSword");
		PlayDialog play = Part<PlayDialog>("DialogPlay");
		Tap(7);
		Play.Until(() => play.CurrentState == Dialog.State.On, 60);
		Play.Click(play, "OnSwordOpenPressed");
		Play.Until(() => panel.CurrentState == SwordPanel.State.On, 60);
		Play.Click(panel, "OnTopClickedClose");
		Play.Click(panel, "OnTopClickedClose");
		Play.Until(() => panel.CurrentState == SwordPanel.State.SmallOn, 60);

		Play.Click(play, "OnSwordOpenPressed");
		Play.Until(() => panel.CurrentState == SwordPanel.State.On, 60);
		Play.Frames(30);
		Assert.Equal(SwordPanel.State.On, panel.CurrentState);
	}

	// P9: the pizzeria lists the recipes of the levels passed, opens with three, earns per hour up
	// to 2880 (badge on when full) and the claim pays the gold, saves and clears the badge.
	[Fact]
	public void PizzeriaOpensEarnsAndPaysTheClaim()
	{
		Player(13, 14, 100);
		PlayerPrefs.SetInt("kyopnpiz", 0);
		PlayerPrefs.SetInt("not_pizzanmeu", 0);
		Enter();
		// The map's pizzeria button, shown again while it still slides away, stays on.
		Play.Click(map, "HideMapItems", false);
		Play.Frames(2);
		Play.Click(map, "ShowMapItems", false);
		Play.Frames(60);
		Assert.True(Part<ScriptPizzaMenuButton>("ButtonPizzaMenu").gameObject.activeSelf);
		PizzaMenuDialog pizzeria = Part<PizzaMenuDialog>("DialogPizzaMenu");
		Play.Click(map, "ShowPizzaMenuDialog");
		Play.Until(() => pizzeria.CurrentState == Dialog.State.On, 60);
		// Four recipes below level 14 and the next one locked.
		Assert.Equal(5, Play.Field<GameObject>(pizzeria, "PizzaContainer").transform.childCount);
		Assert.True(Play.Field<GameObject>(pizzeria, "BottomOpenPending").activeSelf);

		Play.Click(pizzeria, "OnButtonOpenClicked");
		EasyFontTextMesh progress = Play.Field<EasyFontTextMesh>(pizzeria, "TextActualProgress");
		Play.Until(() => progress.Text == "600/2880", 300);
		PizzaMenuController.LastClaimTime = DateTime.UtcNow.AddHours(-100);
		Play.Frames(1);
		Assert.Equal("2880/2880", progress.Text);
		Assert.Equal(1, PlayerPrefs.GetInt("not_pizzanmeu"));

		Play.Click(pizzeria, "OnClaimButtonClicked");
		Assert.Equal(100 + 2880, PlayerData.gold);
		Assert.Equal(2980, Saved()["player"]["gold"].AsInt);
		Play.Until(() => PlayerPrefs.GetInt("not_pizzanmeu") == 0, 120);
		Assert.Equal("0/2880", progress.Text);
	}

	// P10: lives come back with time and the panel counts down to the next one; with none left
	// the no-lives dialog refills them for 3800 coins.
	[Fact]
	public void LivesComeBackWithTimeAndRefillForCoins()
	{
		Player(5, 6, 3800);
		PlayerData.lifelosttime = DateTime.Now.AddSeconds(2 * 600 - 5);
		Enter();
		PanelArea panel = Part<PanelArea>("PanelGoldLives");
		EasyFontTextMesh lives = Play.Field<EasyFontTextMesh>(panel, "LivesTextMesh");
		SmartLocalization.Editor.LocalizedTextMesh countdown = Play.Field<SmartLocalization.Editor.LocalizedTextMesh>(panel, "LivesTime");
		Play.Frames(1);
		Assert.Equal("3", lives.Text);
		Assert.Matches("^09:5[0-9]$", countdown.Text);
		PlayerData.lifelosttime = PlayerData.lifelosttime.AddSeconds(-600);
		Play.Frames(1);
		Assert.Equal("4", lives.Text);

		PlayerData.lifelosttime = DateTime.Now.AddSeconds(5 * 600);
		NoLivesDialog noLives = Part<NoLivesDialog>("DialogNoLives");
		Play.Click(map, "OnPlusLivesClick");
		Play.Until(() => noLives.CurrentState == Dialog.State.On, 60);
		Assert.Equal("0", lives.Text);
		Play.Click(noLives, "OnOkPressed");
		Play.Until(() => noLives.CurrentState == Dialog.State.Off, 180);
		Assert.Equal(Dialog.Result.PlayOn, noLives.ResultState);
		Assert.Equal(0, PlayerData.gold);
		Assert.Equal(5, PlayerData.lives);
		Assert.Equal("5", lives.Text);
	}

	// P14: Escape on the map hides the tutorial cook, then closes the open dialog, then the sword
	// panel, and with nothing open goes back to the menu through the loading scene.
	[Fact]
	public void EscapeClosesCookDialogAndPanelThenLeavesForTheMenu()
	{
		Player(3, 4);
		PlayerPrefs.SetInt("tut2", 0);
		LoadingScript.prevScene = LoadingScript.sceneType.Map;
		Enter();
		TutorialScript tutorial = Part<TutorialScript>("Tutorial");
		PlayDialog play = Part<PlayDialog>("DialogPlay");
		Tap(4);
		Play.Until(() => tutorial.Cook.CurrentState == ScriptCook.State.On, 180);

		Play.Press(KeyCode.Escape);
		Play.Until(() => play.CurrentState == Dialog.State.On, 300);
		Assert.Equal(ScriptCook.State.Off, tutorial.Cook.CurrentState);

		Play.Press(KeyCode.Escape);
		Play.Until(() => play.CurrentState == Dialog.State.Off, 60);
		Assert.Equal(Dialog.Result.Close, play.ResultState);

		SwordPanel panel = Part<SwordPanel>("PanelSword");
		Play.Click(map, "ShowSwordPanel");
		Play.Until(() => panel.CurrentState == SwordPanel.State.On, 60);
		Play.Press(KeyCode.Escape);
		Play.Until(() => panel.CurrentState == SwordPanel.State.Off, 60);
		Assert.Equal("sceneMap", Application.loadedLevelName);

		Play.Press(KeyCode.Escape);
		Assert.Equal("sceneLoading", Application.loadedLevelName);
		Play.Frames(1);
		Assert.Equal("sceneMenu", Application.loadedLevelName);
		Assert.Equal(LoadingScript.sceneType.Map, LoadingScript.prevScene);
	}
}
