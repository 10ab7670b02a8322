using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.Json;
using System.Text.RegularExpressions;
using SmartLocalization;
using SmartLocalization.Editor;
using UnityEngine;
using Xunit;

public class TextTests
{
	static readonly string[] Languages = { "en", "zh-CHS" };

	static string RepoRoot([CallerFilePath] string path = "")
	{
		return Path.GetDirectoryName(Path.GetDirectoryName(path));
	}

	// Every key the code looks up: the literals in src and the keys it builds from its tables.
	static SortedSet<string> UsedKeys()
	{
		SortedSet<string> keys = new SortedSet<string>(StringComparer.Ordinal);
		Regex literal = new Regex(@"(?:GetTextValue\(|LocalizedKey\s*=\s*|ShowFailedText\(|\bkey\s*=\s*)""([^""]+)""(?!\s*\+)");
		foreach (string file in Directory.GetFiles(Path.Combine(RepoRoot(), "src"), "*.cs", SearchOption.AllDirectories))
		{
			foreach (Match m in literal.Matches(File.ReadAllText(file)))
				keys.Add(m.Groups[1].Value);
		}
		// The guest's name, which Friend looks up.
		keys.Add("Common.Player");
		foreach (Tutorial t in TutorialController.tutorialGame.Concat(TutorialController.tutorialMap))
		{
			if (Play.Field(t, "text") != null)
				keys.Add((string)Play.Field(t, "text"));
		}
		foreach (SwordFeature f in SwordController.GetFeatureList())
		{
			string name = (string)Play.Field(f, "name");
			keys.Add(name);
			keys.Add(name.Substring(0, name.LastIndexOf('.')) + ".Unlock");
			for (int i = 1; i <= 3; i++)
				keys.Add((string)Play.Field(f, "description") + i);
		}
		foreach (PizzaMenuController.Pizza p in PizzaMenuController.PizzaList)
			keys.Add((string)Play.Field(p, "nameKey"));
		// Chain levels stop at 6; leaderboard titles are numbered by country, the world aside.
		for (int i = 1; i <= 6; i++)
			keys.Add("Game.ComboChain" + i);
		for (int i = 1; i < LeaderboardCountryController.Countries.Count; i++)
			keys.Add("DialogLeaderboards.Title" + i);
		return keys;
	}

	static Dictionary<string, string> Texts(string language)
	{
		string file = Path.Combine(RepoRoot(), "src", "Resources", "Languages", language + ".json");
		return JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(file));
	}

	// Every key in every language, each text with the same {n} slots as the English one (the
	// code's string.Format fills them).
	[Fact]
	public void EveryLanguageHasEveryKeyTheCodeUses()
	{
		SortedSet<string> keys = UsedKeys();
		Assert.Contains("Settings.SignIn", keys);
		Assert.Contains("Sword.Freeze.Desc3", keys);
		Regex slot = new Regex(@"\{\d\}");
		Func<string, string> slots = text => string.Join(",", slot.Matches(text).Select(m => m.Value).OrderBy(x => x));
		Dictionary<string, string> english = Texts("en");
		foreach (string language in Languages)
		{
			Dictionary<string, string> texts = Texts(language);
			Assert.Equal(new string[0], keys.Where(k => !texts.ContainsKey(k)).Select(k => language + ": " + k));
			Assert.Equal(new string[0], english.Keys.Where(k => slots(english[k]) != slots(texts[k])).Select(k => language + ": " + k));
		}
	}

	// The settings dialog of a started menu (offline: no level update check), opened from the
	// menu bar.
	static SettingsDialog OpenSettings()
	{
		Play.SetStatic(typeof(SceneMenuController), "bFirstStart", true);
		Play.Load("sceneMenu");
		Host.Reachability = NetworkReachability.NotReachable;
		Play.Frames(3);
		SceneMenuController menu = Play.Find<SceneMenuController>();
		Play.Click(menu, "ShowMenuBar");
		Play.Until(() => ((ScriptMenuBar)Play.Field(menu, "menuBar")).state == ScriptMenuBar.State.On);
		Play.Click(menu, "ShowSettingsDialog");
		SettingsDialog settings = (SettingsDialog)Play.Field(menu, "DialogSettings");
		Play.Until(() => settings.CurrentState == Dialog.State.On);
		return settings;
	}

	// M4: the notifications toggle is kept (off clears the device's notifications), the links open,
	// a failed Play Games sign-in shows its error, a closed Facebook sign-in returns to settings,
	// and about shows the version.
	[Fact]
	public void SettingsHandlersKeepOptionsOpenLinksSignInAndShowTheVersion()
	{
		PlayerPrefs.SetInt(SettingsDialog.KEY_NOTIFICATION, 0);
		SettingsDialog settings = OpenSettings();
		Assert.False(((tk2dUIToggleControl)Play.Field(settings, "toggle")).IsOn);

		tk2dUIToggleButton toggle = new GameObject("Notifications").AddComponent<tk2dUIToggleButton>();
		toggle.IsOn = true;
		Play.Click(settings, "ToogleNotifications", toggle);
		Assert.Equal(1, PlayerPrefs.GetInt(SettingsDialog.KEY_NOTIFICATION, 0));
		Assert.Empty(AndroidJavaClass.Calls);
		toggle.IsOn = false;
		Play.Click(settings, "ToogleNotifications", toggle);
		Assert.Equal(0, PlayerPrefs.GetInt(SettingsDialog.KEY_NOTIFICATION, 1));
		Assert.Contains(AndroidJavaClass.Calls, c => c.Key.EndsWith(".destroyAllNotifications"));

		Play.Click(settings, "ShowPrivacyPolicy");
		Play.Click(settings, "ShowTermsOfConditions");
		Assert.Equal(2, Application.OpenedURLs.Count);
		Assert.EndsWith("terms-of-service", Application.OpenedURLs[1]);

		Play.Click(settings, "GooglePlayLogin");
		Dialog error = (Dialog)Play.Field(settings, "googleErrorDialog");
		Play.Until(() => error.CurrentState == Dialog.State.On);
		Play.Click(error, "OnClosePressed");
		Play.Until(() => settings.CurrentState == Dialog.State.On);

		// Closing the connecting dialog of a Facebook sign-in returns to settings too.
		Play.Click(settings, "ShowLogoutDialog");
		Play.Until(() => SocialWrapper.facebookDialog.CurrentState == Dialog.State.On);
		Play.Click(SocialWrapper.facebookDialog, "OnClosePressed");
		Play.Until(() => settings.CurrentState == Dialog.State.On);

		Play.Click(settings, "ShowAboutDialog");
		AboutDialog about = (AboutDialog)Play.Field(settings, "aboutDialog");
		Play.Until(() => about.CurrentState == Dialog.State.On);
		Assert.Equal(LanguageManager.Instance.GetTextValue("Settings.About.Message") + " " + Common.BundleVersion, ((LocalizedTextMesh)Play.Field(about, "Content")).Text);
	}

	// M5: a language picked in the language dialog switches the texts and is kept for the next
	// start.
	[Fact]
	public void PickedLanguageSwitchesTextsAndIsKept()
	{
		PlayerPrefs.SetString(LanguageDialog.KEY_USER_LANGUAGE, "");
		LanguageManager.Instance.ChangeLanguage("en");
		SettingsDialog settings = OpenSettings();
		LocalizedTextMesh signIn = (LocalizedTextMesh)Play.Field(settings, "textGoogleSign");
		Assert.Equal("Sign in", signIn.Text);

		Play.Click(settings, "ShowLanguageDialog");
		LanguageDialog dialog = (LanguageDialog)Play.Field(settings, "languageDialog");
		Play.Until(() => dialog.CurrentState == Dialog.State.On);
		Play.Click(dialog, "OnLanguageClick", new GameObject("zh-CHS").AddComponent<tk2dUIItem>());
		Play.Until(() => settings.CurrentState == Dialog.State.On);

		Assert.Equal("登录", signIn.Text);
		Assert.Equal("马可", VirtualFriend.GetVirtualFriend(VirtualFriend.Character.Man).Name);
		Assert.Equal("zh-CHS", PlayerPrefs.GetString(LanguageDialog.KEY_USER_LANGUAGE));

		LanguageManager.Instance.ChangeLanguage("en");
		OpenSettings();
		Assert.Equal("zh-CHS", LanguageManager.Instance.LoadedLanguage);
		PlayerPrefs.SetString(LanguageDialog.KEY_USER_LANGUAGE, "");
		LanguageManager.Instance.ChangeLanguage("en");
		for (int i = 0; i < 3; i++)
			VirtualFriend.VirtualFriends[i].Name = LanguageManager.Instance.GetTextValue("Common.Virtual" + (i + 1));
	}
}
