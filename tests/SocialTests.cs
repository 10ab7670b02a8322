using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using UnityEngine;
using Xunit;

// Friends and the game server: the Facebook stand-in logs in from a settings file, the game
// server stand-in runs in this process on a free loopback port.
public class SocialTests : IDisposable
{
	static int port;
	static GameServer server;

	// The game reads its server addresses once: they point at this run's port before any game
	// code runs, so no test reaches another address.
	[ModuleInitializer]
	internal static void Addresses()
	{
		TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		Environment.SetEnvironmentVariable("GAME_SERVER_URL", "http://127.0.0.1:" + port + "/Insert");
		Environment.SetEnvironmentVariable("LEVEL_SERVER_URL", "http://127.0.0.1:" + port + "/script.php");
	}

	static GameServer Server()
	{
		if (server == null)
			server = new GameServer(port);
		server.Clear();
		return server;
	}

	// A Facebook settings file: the player and friends (id, name, has the game).
	static string Settings(string id, string name, params object[] friends)
	{
		List<object> data = new List<object>();
		for (int i = 0; i < friends.Length; i += 3)
			data.Add(new Dictionary<string, object> { { "id", friends[i] }, { "first_name", friends[i + 1] }, { "installed", friends[i + 2] } });
		string file = Path.Combine(Application.persistentDataPath, "fb-" + id + ".json");
		File.WriteAllText(file, Facebook.MiniJSON.Json.Serialize(new Dictionary<string, object> { { "id", id }, { "first_name", name }, { "friends", new Dictionary<string, object> { { "data", data } } } }));
		return file;
	}

	// A device that has never logged in: guest progress, no queued sync, Facebook signed out.
	static void NewDevice(string settings)
	{
		FB.Logout();
		Environment.SetEnvironmentVariable("FB_SETTINGS", settings);
		PlayerData.uid = PlayerData.uid_prev = "1979";
		PlayerData.gold = 0;
		PlayerData.scores.Clear();
		PlayerData.dbStars.Clear();
		PlayerData.lifelosttime = DateTime.Now;
		PlayerData.PlayerRequests.Clear();
		PlayerData.Friends = new List<Friend>();
		PlayerData.AllFriends = null;
		PlayerData.InitMessages();
		Host.Reset();
		File.Delete(Path.Combine(Application.persistentDataPath, "sync.data"));
	}

	// Other tests start from a guest device.
	public void Dispose()
	{
		NewDevice(null);
	}

	// Steps frames until the condition holds, giving the server real time to answer.
	static void Until(Func<bool> condition)
	{
		DateTime end = DateTime.Now.AddSeconds(10);
		while (!condition())
		{
			Assert.True(DateTime.Now < end, "timed out");
			Host.Step();
			Thread.Sleep(1);
		}
	}

	// The commands of one sync POST, in order.
	static List<string> Commands(Dictionary<string, string> post)
	{
		List<string> commands = new List<string>();
		for (int i = 0; post.ContainsKey("c" + i + "c"); i++)
			commands.Add(post["c" + i + "c"]);
		return commands;
	}

	// The menu's Facebook button: connecting, login, the full sync, then the success dialog.
	static void LoginFromMenu()
	{
		Play.Load("sceneMenu");
		Play.Frames(3);
		SceneMenuController menu = Play.Find<SceneMenuController>();
		Assert.True(((GameObject)Play.Field(menu, "facebookButton")).activeSelf);
		Play.Click(menu, "ConnectToFacebook");
		Until(() => SocialWrapper.facebookDialog.Type == FacebookDialog.DialogType.Success);
		Assert.False(((GameObject)Play.Field(menu, "facebookButton")).activeSelf);
	}

	// D2: the menu login loads the profile and friends and runs a full sync.
	[Fact]
	public void LoginLoadsProfileFriendsAndSyncs()
	{
		GameServer srv = Server();
		srv.GetPlayer("1001").Gold = 700;
		srv.GetPlayer("1002").Scores[1] = 4000;
		NewDevice(Settings("1001", "Ann", "1002", "Ben", true, "1003", "Cid", false));

		LoginFromMenu();

		Assert.Equal("1001", PlayerData.uid);
		Assert.Equal("Ann", PlayerData.first_name);
		Assert.Equal(new[] { "1002" }, PlayerData.Friends.ConvertAll(f => f.UID));
		Assert.Equal(2, PlayerData.AllFriends.Count);
		Assert.Equal(700, PlayerData.gold);
		Assert.Equal(new List<int> { 4000 }, PlayerData.Friends[0].Scores);
		Dictionary<string, string> post = Assert.Single(srv.Posts);
		Assert.Equal(new[] { "TKN", "GP", "GRS", "GSS" }, Commands(post));
		Assert.Equal("'1002','1001'", post["c3p1"]);
	}

	// D3: what the game queued goes to the server in one POST with the full sync's reads; the
	// reply's gold, scores, friends' scores and requests are merged, and acked operations leave
	// the queue.
	[Fact]
	public void SyncSendsQueueInOnePostAndMergesReply()
	{
		GameServer srv = Server();
		NewDevice(Settings("1001", "Ann", "1002", "Ben", true));
		LoginFromMenu();
		PlayerData.AddMoney(50);
		PlayerData.SetScore(1, 900);
		srv.GetPlayer("1001").Scores[2] = 300;
		srv.GetPlayer("1002").Scores[1] = 1234;
		srv.Requests.Add(new GameServer.Request { PlayerUID = "1002", FriendUID = "1001", Type = RequestData.REQUEST_SEND_LIFE, Reserved = "" });

		PlayerData.FullSynchronization();
		Until(() => !PlayerData.IsSyncing());

		Assert.Equal(2, srv.Posts.Count);
		Assert.Equal(new[] { "UPG", "LD", "TKN", "GP", "GRS", "GSS" }, Commands(srv.Posts[1]));
		Assert.Equal(50, srv.GetPlayer("1001").Gold);
		Assert.Equal(900, srv.GetPlayer("1001").Scores[1]);
		Assert.Equal(50, PlayerData.gold);
		Assert.Equal(new List<int> { 900, 300 }, PlayerData.scores);
		Assert.Equal(new List<int> { 1234 }, PlayerData.Friends[0].Scores);
		RequestData life = (RequestData)Assert.Single(PlayerData.ReceivedRequests);
		Assert.Equal("1002", life.PlayerUID);
		List<SyncOP> queued = (List<SyncOP>)Play.Field(PlayerData.GetSyncScript(), "PostDataOperations");
		Assert.DoesNotContain(queued, op => op.Command == "LD" || op.Command == "UPG");
	}

	// D3: a second inventory update of an item replaces the queued one; other items keep theirs.
	[Fact]
	public void InventoryUpdateReplacesTheQueuedOneOfItsItem()
	{
		Sync sync = PlayerData.GetSyncScript();
		sync.UpdatePlayerInventory("1001", "bomb", 1);
		sync.UpdatePlayerInventory("1001", "freeze", 1);
		sync.UpdatePlayerInventory("1001", "bomb", 2);

		List<SyncOP> queued = (List<SyncOP>)Play.Field(sync, "PostDataOperations");
		List<string> items = queued.FindAll(op => op.Command == "UPI").ConvertAll(op => op.P2);
		sync.RemovePostOperation("UPI");
		Assert.Equal(new List<string> { "{\"freeze\":1}", "{\"bomb\":2}" }, items);
	}

	// D4: the first start asks the level server for levels newer than the saved version, keeps the
	// version it is given, and a played level whose targets the new bundle changes keeps its stars
	// on them; nothing changes offline or when the bundle holds no level.
	[Fact]
	public void FirstStartTakesNewerLevelsAndKeepsTheStars()
	{
		GameServer srv = Server();
		srv.LevelVersion = 7;
		srv.BundleLevels["level-2"] = "{\"components\":{\"LevelController\":{\"scoreTarget1\":1000,\"scoreTarget2\":2000,\"scoreTarget3\":3000}}}";
		srv.BundleLevels["level-3"] = "{\"components\":{\"LevelController\":{\"scoreTarget1\":400,\"scoreTarget2\":600,\"scoreTarget3\":840}}}";
		PlayerData.scores.Clear();
		PlayerData.dbStars.Clear();
		PlayerData.SetScore(1, 120);
		PlayerData.SetScore(2, 250);
		PlayerData.SetScore(3, 700);
		PlayerPrefs.SetInt(ScriptLevelUpdater.ID_VER, 2);
		PlayerPrefs.SetString("appVer", Common.BundleVersion);

		StartMenu();
		Until(() => ScriptLevelUpdater.isFinished);

		Assert.Single(srv.LevelChecks, "lvl_ver=2&app_ver=" + Common.BundleVersion + "&platform=android");
		Assert.Equal(7, PlayerPrefs.GetInt(ScriptLevelUpdater.ID_VER));
		PlayerData.scores.Clear();
		typeof(PlayerData).GetMethod("Load", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
		Assert.Equal(new List<int> { 120, 2000, 700 }, PlayerData.scores);

		srv.LevelVersion = 8;
		StartMenu();
		Host.Reachability = NetworkReachability.NotReachable;
		Play.Frames(30);
		ScriptLevelUpdater.Download();
		srv.BundleLevels.Clear();
		StartMenu();
		Until(() => ScriptLevelUpdater.isFinished);
		Assert.Single(srv.LevelChecks, "lvl_ver=7&app_ver=" + Common.BundleVersion + "&platform=android");
		Assert.Equal(8, PlayerPrefs.GetInt(ScriptLevelUpdater.ID_VER));
		Assert.Equal(new List<int> { 120, 2000, 700 }, PlayerData.scores);
		srv.LevelVersion = 0;
	}

	// A start of the game: the menu checks for newer levels.
	static void StartMenu()
	{
		Play.SetStatic(typeof(ScriptLevelUpdater), "<isFinished>k__BackingField", false);
		Play.SetStatic(typeof(SceneMenuController), "bFirstStart", true);
		Play.Load("sceneMenu");
	}

	// The map, entered from a played level with full lives.
	static SceneControllerMap Map()
	{
		LoadingScript.prevScene = LoadingScript.sceneType.Game;
		Play.Load("sceneMap");
		Play.Frames(5);
		return Play.Find<SceneControllerMap>();
	}

	static T Open<T>(SceneControllerMap map, string handler, string dialog) where T : Dialog
	{
		Play.Click(map, handler);
		T shown = (T)Play.Field(map, dialog);
		Until(() => shown.CurrentState == Dialog.State.On);
		return shown;
	}

	// Two players exchange a life through the server: A sends one from the map, A's next start
	// syncs it, B logs in on another device, finds it in the inbox and accepts it.
	[Fact]
	public void LifeSentByOnePlayerReachesTheOther()
	{
		GameServer srv = Server();
		NewDevice(Settings("1001", "Ann", "1002", "Ben", true));
		LoginFromMenu();
		SendLivesDialog send = Open<SendLivesDialog>(Map(), "OnSendLivesDialog", "DialogSendLives");
		// One friend fills one row of the list.
		Assert.Equal(75 - 300 + 100, send.Scroll.ContentLength);
		Play.Click(send, "OnAcceptClick");
		Until(() => PlayerData.SentRequests.Count == 1);
		Play.SetStatic(typeof(SocialWrapper), "isInitialised", false);
		Play.Load("sceneMenu");
		Until(() => srv.Requests.Count == 1);

		NewDevice(Settings("1002", "Ben", "1001", "Ann", true));
		LoginFromMenu();
		PlayerData.lifelosttime = DateTime.Now.AddSeconds(2 * PlayerData.TIME_TO_NEXT_LIFE);
		PlayerData.UpdatePlayerLives();
		Assert.Equal(3, PlayerData.Lives);
		MessageDialog inbox = Open<MessageDialog>(Map(), "OnMessageDialog", "DialogMessage");
		Play.Click(inbox, "OnAcceptClick");

		Assert.Equal(4, PlayerData.Lives);
		Assert.Empty(PlayerData.ReceivedRequests);
	}

	// P11: the world leaderboard ranks by cups, one per level to its best score; a friend whose
	// scores came from the server leads, rivals without cups are left out, the player is listed.
	[Fact]
	public void LeaderboardRanksFriendsByCups()
	{
		GameServer srv = Server();
		for (int level = 1; level <= 126; level++)
			srv.GetPlayer("1002").Scores[level] = 1000000;
		NewDevice(Settings("1001", "Ann", "1002", "Ben", true));
		LoginFromMenu();
		SceneControllerMap map = Map();

		Play.Click(map, "ShowLeaderboardDialog");

		LeaderboardDialog board = (LeaderboardDialog)Play.Field(Play.Field(map, "PanelLeaderboardCountry"), "leaderboardDialog");
		Until(() => board.CurrentState == Dialog.State.On);
		Transform rows = ((GameObject)Play.Field(board, "ScrollableArea")).transform;
		Assert.Equal(2, rows.childCount);
		LeaderboardFriendScript first = rows.GetChild(0).GetComponent<LeaderboardFriendScript>();
		Assert.Equal("Ben", ((EasyFontTextMesh)Play.Field(first, "FriendName")).Text);
		Assert.Equal("126", ((EasyFontTextMesh)Play.Field(first, "Cups")).Text);
		Assert.Equal("Ann", ((EasyFontTextMesh)Play.Field(rows.GetChild(1).GetComponent<LeaderboardFriendScript>(), "FriendName")).Text);

		// A tap on Italy brings the dialog back with its 18 levels; the locked USA changes nothing.
		List<LeaderboardCountrySetter> countries = (List<LeaderboardCountrySetter>)Play.Field(Play.Field(map, "PanelLeaderboardCountry"), "CountryItems");
		countries[1].Button.SimulateClick();
		Until(() => board.CurrentState == Dialog.State.Off);
		Until(() => board.CurrentState == Dialog.State.On);
		countries[2].Button.SimulateClick();
		Play.Frames(30);
		Assert.Equal(Dialog.State.On, board.CurrentState);
		Assert.Equal("DialogLeaderboards.Title1", ((SmartLocalization.Editor.LocalizedTextMesh)Play.Field(board, "TitleBottom")).LocalizedKey);
		Assert.Equal("18", ((EasyFontTextMesh)Play.Field(rows.GetChild(0).GetComponent<LeaderboardFriendScript>(), "Cups")).Text);

		// A rival, asked for its stars in a country as a board of every friend would, has none.
		Assert.Equal(0, VirtualFriend.GetVirtualFriend(VirtualFriend.Character.Man).GetStarsInCountry(1));
	}

	// P12: accepting a friend's ask for a life or for a gate key sends one back and clears the ask.
	[Fact]
	public void InboxAnswersAsksForLifeAndKey()
	{
		GameServer srv = Server();
		srv.Requests.Add(new GameServer.Request { PlayerUID = "1002", FriendUID = "1001", Type = RequestData.REQUEST_ASK_LIFE, Reserved = "" });
		srv.Requests.Add(new GameServer.Request { PlayerUID = "1002", FriendUID = "1001", Type = RequestData.REQUEST_ASK_UNLOCK, Reserved = "19" });
		NewDevice(Settings("1001", "Ann", "1002", "Ben", true));
		LoginFromMenu();
		Assert.Equal(2, PlayerData.ReceivedRequests.Count);

		// Closing the inbox brings back the map's message and achievements buttons.
		SceneControllerMap map = Map();
		MessageDialog inbox = Open<MessageDialog>(map, "OnMessageDialog", "DialogMessage");
		Play.Click(inbox, "OnClosePressed");
		Until(() => inbox.CurrentState == Dialog.State.Off);
		Play.Frames(30);
		Assert.True(((Component)Play.Field(map, "ButtonMessage")).gameObject.activeSelf);
		Assert.True(((Component)Play.Field(map, "ButtonAchievements")).gameObject.activeSelf);
		inbox = Open<MessageDialog>(map, "OnMessageDialog", "DialogMessage");
		Play.Click(inbox, "OnAcceptClick");

		Assert.Empty(PlayerData.ReceivedRequests);
		Assert.True(PlayerData.RequestExists("1001", "1002", RequestData.REQUEST_SEND_LIFE));
		Assert.True(PlayerData.RequestExists("1001", "1002", RequestData.REQUEST_SEND_UNLOCK, "19"));
	}

	// P13: from the no-lives dialog a player asks the friends who play for lives; a player whose
	// friends do not play yet is offered to invite them.
	[Fact]
	public void NoLivesAsksPlayingFriendsOrInvitesOthers()
	{
		Server();
		NewDevice(Settings("1001", "Ann", "1002", "Ben", true, "1003", "Cid", false));
		LoginFromMenu();
		NoLivesDialog noLives = Open<NoLivesDialog>(Map(), "OnPlusLivesClick", "DialogNoLives");
		Play.Click(noLives, "OnAskPressed");
		AskDialog ask = (AskDialog)Play.Field(noLives, "askDialog");
		Until(() => ask.CurrentState == Dialog.State.On);
		Assert.Equal(75 - 300 + 100, ask.Scroll.ContentLength);
		Play.Click(ask, "OnAcceptClick");
		// A cancelled request hands the callback no recipients (null): nothing is sent for it.
		SocialWrapper.RequestsSentCallback(null);
		Until(() => PlayerData.SentRequests.Count == 1);
		Assert.True(PlayerData.RequestExists("1001", "1002", RequestData.REQUEST_ASK_LIFE));
		noLives.AskLife(null);
		SocialWrapper.RequestsSentCallback(null);

		NewDevice(Settings("1004", "Dan", "1003", "Cid", false));
		LoginFromMenu();
		noLives = Open<NoLivesDialog>(Map(), "OnPlusLivesClick", "DialogNoLives");
		Play.Click(noLives, "OnAskPressed");
		InviteDialog invite = (InviteDialog)Play.Field(noLives, "inviteDialog");
		Until(() => invite.CurrentState == Dialog.State.On);
		Assert.Equal("1003", Assert.Single(invite.ScrollableArea.GetComponentsInChildren<RequestData>()).FriendUID);
	}
}
