using System;
using System.Collections.Generic;
using System.Reflection;
using SmartLocalization;
using SmartLocalization.Editor;
using UnityEngine;
using Xunit;

// The game scene from the orders to the end of a level (G7-G13): levels of LevelData played
// through the scene table and the player loop, the blade moved with the mouse as a player swipes.
public class GameEndTests : IDisposable
{
	// The progress that these levels saved goes, with the totals counted from it, so a later test
	// that clears the scores finds no stars left over.
	public void Dispose()
	{
		PlayerData.scores.Clear();
		PlayerData.dbStars.Clear();
		PlayerData.stars = 0;
		PlayerData.total_scores = 0;
	}

	static GameController Game
	{
		get { return Play.Find<GameController>(); }
	}

	// Cuts ingredients until the score reaches the level's target.
	static void CutToTarget(LevelController level)
	{
		while (level.ScoreBar.Score < level.ScoreTarget)
		{
			Play.Cut(Play.Await(m => !m.isBomb && !m.isFruit && !LevelController.ActiveItems.Exists(b => b != null && b.isBomb && (b.transform.position - m.transform.position).magnitude < 300f), 3000, false));
		}
	}

	// Cuts nothing until the level ends in its failed dialog.
	static ExpiredDialog AwaitFailed()
	{
		ExpiredDialog failed = Play.Field<ExpiredDialog>(Game, "expiredDialog");
		Play.Until(() => failed.gameObject.activeSelf && failed.CurrentState == Dialog.State.On, 6000);
		return failed;
	}

	static LevelCompletedDialog AwaitCompleted()
	{
		LevelCompletedDialog completed = Play.Field<LevelCompletedDialog>(Game, "levelCompletedDialog");
		Play.Until(() => completed.gameObject.activeSelf && completed.CurrentState == Dialog.State.On, 6000);
		return completed;
	}

	// The save file read back as the game reads it at start.
	static void ReloadSave()
	{
		PlayerData.scores.Clear();
		PlayerData.dbStars.Clear();
		Assert.True((bool)typeof(PlayerData).GetMethod("Load", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null));
	}

	// The cook once it has said its bubble; its text; then a tap on it.
	static string DismissCook(ScriptCook cook)
	{
		Play.Until(() => cook.gameObject.activeSelf && cook.CurrentState == ScriptCook.State.On, 600);
		string said = Play.Field<LocalizedTextMesh>(cook, "textMesh").Text;
		Play.Click(cook, "HideCook");
		return said;
	}

	// G7: each cut ingredient of the order takes one off its card; a cut fruit pauses the level and
	// clears the field, the trash cook comes, the card fills up again and play resumes until it is
	// complete.
	[Fact]
	public void CutIngredientsFillTheOrderAndAWrongFruitResetsIt()
	{
		LevelController level = Play.StartLevel(12);
		ScriptOrder card = level.OrderBar.CurrentOrder;
		int wanted = card.TotalCount;

		Play.Cut(Play.Await(m => card.Contain(m.ItemType)));
		Assert.Equal(wanted - 1, card.Count);

		// A fruit flies beside an ingredient: a short upward swipe cuts it alone.
		Vector3 fruit = Play.Await(m => m.isFruit, 3000, false).transform.position;
		Play.Swipe(fruit + Vector3.down * 60f, fruit + Vector3.up * 60f);
		Assert.True(level.isPausedFormations);
		Assert.Empty(LevelController.ActiveItems);
		Assert.Equal(1, Play.Field<int>(Game, "wrongHits"));
		ScriptCook trash = Play.Field<ScriptCook>(level.OrderBar, "cook");
		Play.Until(() => trash.CookType == ScriptCook.Type.Trash && trash.CurrentState == ScriptCook.State.On, 600);
		Assert.False(level.isPausedFormations);
		Play.Until(() => card.Count == wanted, 120);
		Assert.Same(card, level.OrderBar.CurrentOrder);

		// The card stays on screen and the next cuts complete it.
		Play.Frames(30);
		Assert.True(card.gameObject.activeSelf);
		while (!card.isCompleted)
			Play.Cut(Play.Await(m => card.Contain(m.ItemType) && !LevelController.ActiveItems.Exists(b => b != null && (b.isBomb || b.isFruit) && (b.transform.position - m.transform.position).magnitude < 300f), 3000, false));
		Assert.Empty(Host.Errors);
	}

	// G8: in a lives level an ingredient that falls off the screen costs a life; with the Bubble
	// ability (level 3: every time) it is thrown back instead.
	[Fact]
	public void AMissedItemCostsALifeUnlessTheBubbleSavesIt()
	{
		LevelController level = Play.StartLevel(10);
		Assert.Equal(3, level.Lifebar.Lives);
		Play.Until(() => level.Lifebar.Lives < 3, 1200);
		Assert.Equal(2, level.Lifebar.Lives);

		level = Play.StartLevel(10, SwordController.Type.Bubble);
		// The chance is read at each miss.
		SwordController.GetSword().UpgradeFeature(SwordController.Type.Bubble, false);
		SwordController.GetSword().UpgradeFeature(SwordController.Type.Bubble, false);
		ScriptModel saved = null;
		Play.Until(() => (saved = LevelController.ActiveItems.Find(m => m != null && m.Rebounded)) != null, 1200);
		Assert.Equal(3, level.Lifebar.Lives);
		Assert.True(LevelController.GameArea.Contains(saved.transform.position));
	}

	// G9, and the end: a first play of a count level, cut to its target with swipes; the
	// rest of its count flies as the bonus wave, then the completed dialog shows its rewards, the
	// score and its stars are saved, and the player's row in the friends' ranking counts up to the
	// score and climbs past those it beat.
	[Fact]
	public void LevelPlayedToItsTargetEndsInTheBonusWaveThenSavesItsScore()
	{
		LevelController level = Play.Level(9, 9);
		Play.Until(() => !level.isPausedFormations, 300);
		CutToTarget(level);
		int left = level.Countbar.LevelCount;
		Assert.True(left > 0);
		Play.Until(() => level.bonusFrenzyEffect.gameObject.activeSelf, 600);
		Assert.Equal(level.Enviroment, level.bonusFrenzyEffect.Enviroment);

		LevelCompletedDialog completed = AwaitCompleted();
		int score = level.ScoreBar.Score;
		Assert.Equal(0, level.Countbar.LevelCount);
		Assert.Equal(left, Play.Field<int>(Game, "bonusIngredinetsCount"));
		Assert.NotEmpty(Play.Field<List<LevelCompletedDialog.RewardType>>(completed, "rewards"));
		Assert.True(completed.GetTotalReward() > 0);
		Assert.Equal(9, PlayerData.scores.Count);
		Assert.Equal(score, PlayerData.scores[8]);
		Assert.Equal(Common.getStars(9, score), PlayerData.dbStars[8]);
		FriendListArea ranking = Play.Field<FriendListArea>(Game, "friendListArea");
		FriendListAreaPlayer me = Play.Field<FriendListAreaPlayer>(ranking, "PlayerObject");
		List<FriendListAreaPlayer> rows = Play.Field<List<FriendListAreaPlayer>>(ranking, "Players");
		Assert.Equal(score, me.iScore);
		Assert.Equal(1 + rows.FindAll(p => p != me && p.iScore >= score).Count, me.iPosition);
		Assert.True(me.iPosition < rows.Count);

		Assert.DoesNotContain(Host.Errors, e => e.Contains("Exception"));

		ReloadSave();
		Assert.Equal(score, PlayerData.scores[8]);
		Assert.Equal(Common.getStars(9, score), PlayerData.dbStars[8]);
	}

	// G9: the ranking's count-up can be skipped each time the ranking is set up.
	[Fact]
	public void TheRankingsCountUpCanBeSkippedEachTimeItIsSetUp()
	{
		Play.StartLevel(2);
		FriendListArea ranking = Play.Field<FriendListArea>(Game, "friendListArea");
		int skipped = 0;
		ranking.OnAnimationEnded += result => skipped++;
		for (int i = 1; i <= 2; i++)
		{
			ranking.Init(2);
			ranking.Show();
			Play.Until(() => ranking.CurrentState == Area.State.On, 60);
			ranking.StartChangePositionAnimation(500);
			ranking.SkipAnimation();
			Assert.Equal(i, skipped);
		}
	}

	// G10: a level lost on its mode's rule ends in the failed dialog with that reason (the count's
	// target in it); the life taken when the level was started from the map is not given back.
	[Theory]
	[InlineData(10, ExpiredDialog.DialogType.IngredientsFall, "contentIngredientsFall", "")]
	[InlineData(2, ExpiredDialog.DialogType.OutOfIngredients, "contentOutOfIngredients", "140")]
	[InlineData(4, ExpiredDialog.DialogType.Orders, "contentOrdersFail", "")]
	public void ALostLevelShowsWhyAndCostsALife(int number, ExpiredDialog.DialogType reason, string content, string target)
	{
		PlayerData.lifelosttime = DateTime.Now;
		PlayerData.RemoveLifeBefore(number);
		Play.StartLevel(number);

		ExpiredDialog failed = AwaitFailed();
		Assert.Equal(reason, Play.Field<ExpiredDialog.DialogType>(failed, "dialogType"));
		ExpiredDialogContent shown = Play.Field<ExpiredDialogContent>(failed, content);
		Assert.True(shown.gameObject.activeSelf);
		Assert.Equal(target, Play.Field<EasyFontTextMesh>(shown, "targetValue").Text);
		ReloadSave();
		Assert.Equal(4, PlayerData.Lives);
	}

	// G11: Escape or the pause button pauses: the paused dialog stops time and the blades; its
	// toggles switch music and sounds; closing it resumes at the same speed; ending the level goes
	// back to the map through the loading scene.
	[Fact]
	public void PauseStopsTheLevelAndResumesOrEndsIt()
	{
		PlayerPrefs.SetInt("isMusic", 1);
		PlayerPrefs.SetInt("isSounds", 1);
		LevelController level = Play.StartLevel(2);
		PausedDialog paused = Play.Field<PausedDialog>(Game, "pauseDialog");
		Play.Await(m => true);

		Play.Press(KeyCode.Escape);
		Play.Until(() => paused.CurrentState == Dialog.State.On, 60);
		Assert.Equal(0f, Time.timeScale);
		Assert.True(Play.Field<bool>(Game, "disableBlades"));
		ScriptModel item = LevelController.ActiveItems[0];
		Vector3 at = item.transform.position;
		Play.Frames(10);
		Assert.Equal(at, item.transform.position);
		foreach (string toggle in new[] { "Music", "Sounds" })
		{
			tk2dUIToggleButton button = Play.Field<tk2dUIToggleButton>(paused, "button" + toggle);
			Assert.True(button.IsOn);
			button.IsOn = false;
			Play.Click(paused, "OnToogle" + toggle, button);
			Assert.Equal(0, PlayerPrefs.GetInt("is" + toggle));
			button.IsOn = true;
			Play.Click(paused, "OnToogle" + toggle, button);
		}
		Assert.True(ScriptAudio.isMusic && ScriptAudio.isSounds);

		Play.Click(paused, "OnClosePressed");
		Play.Until(() => paused.CurrentState == Dialog.State.Off, 60);
		Assert.Equal(1f, Time.timeScale);
		Assert.False(Play.Field<bool>(Game, "disableBlades"));
		Play.Frames(1);
		Assert.NotEqual(at, item.transform.position);

		Play.Click(Game, "Pause");
		Play.Until(() => paused.CurrentState == Dialog.State.On, 60);
		Play.Click(paused, "OnEndGamePressed");
		Play.Until(() => Application.loadedLevelName == "sceneMap", 120);
		Assert.True(level == null);
		Assert.Equal(LoadingScript.sceneType.Game, LoadingScript.prevScene);
	}

	// G12 and the gap of the completed dialog's close: from the end dialogs the player plays the
	// level again or the next one (through the play dialog, which reloads the game scene) or goes
	// back to the map.
	[Theory]
	[InlineData(false, "OnRetryPressed", "sceneGame", 1)]
	[InlineData(false, "OnNextPressed", "sceneGame", 2)]
	[InlineData(false, "OnClosePressed", "sceneMap", 1)]
	[InlineData(true, "OnPlayOnPressed", "sceneGame", 10)]
	[InlineData(true, "OnClosePressed", "sceneMap", 10)]
	public void EndDialogsPlayAgainPlayTheNextLevelOrGoBackToTheMap(bool lost, string button, string scene, int next)
	{
		Dialog end;
		if (lost)
		{
			Play.StartLevel(10);
			end = AwaitFailed();
		}
		else
		{
			CutToTarget(Play.StartLevel(1));
			end = AwaitCompleted();
		}

		LevelController finished = LevelController.SINGLETON;
		Play.Click(end, button);
		if (scene == "sceneGame")
		{
			PlayDialog play = Play.Field<PlayDialog>(Game, "playDialog");
			Play.Until(() => play.CurrentState == Dialog.State.On, 120);
			Play.Click(play, "onPlayPressed");
		}
		Play.Until(() => finished == null && Application.loadedLevelName == scene, 120);
		Assert.Equal(next, PlayerPrefs.GetInt("level"));
		if (scene == "sceneGame")
		{
			Assert.Equal(next, LevelController.SINGLETON.LevelNumber);
		}
		Assert.DoesNotContain(Host.Errors, e => e.Contains("Exception"));
	}

	// G13: the cook's bubble with an icon is as tall as its text needs; a tap hides the bubble shown
	// and brings on the next, here the level-done bubble.
	[Fact]
	public void TheCookSizesABubbleToItsTextAndATapHidesTheBubbleShown()
	{
		Play.StartLevel(2);
		ScriptCook cook = Play.Field<ScriptCook>(Game, "tutorialKuchar");
		tk2dSlicedSprite bubble = Play.Field<tk2dSlicedSprite>(cook, "SpriteBubble");
		tk2dSlicedSprite levelBubble = Play.Field<tk2dSlicedSprite>(cook, "SpriteBubbleLevel");
		cook.Init(ScriptCook.Type.Tutorial);
		cook.AddBubble("Slice\nthe\nwhole\norder!", new[] { new ScriptCook.BubbleIcon("tutorial_combo") });
		cook.AddLevelDoneBubble("Well done", 2);
		cook.ShowCook();
		Play.Until(() => cook.CurrentState == ScriptCook.State.On, 600);
		Assert.True(bubble.dimensions.y > 4 * Play.Field<LocalizedTextMesh>(cook, "textMesh").characterSize);

		Play.Click(cook, "HideCook");
		Play.Until(() => cook.CurrentState == ScriptCook.State.On, 600);
		Assert.False(bubble.gameObject.activeSelf);
		Assert.True(levelBubble.gameObject.activeSelf);
	}

	// G13: on the level the player has reached, its cook tip comes first (a tap sends it off); then
	// the level's hint: on level 1 the first item hangs under the hand until it is cut (for a fixed
	// 10 points, then the cook asks for more); on the level after Double's unlock the Double bonus
	// alone can be cut; on level 8 the hint about bombs shows for 3 seconds as play goes on.
	[Theory]
	[InlineData(1, "Game.Tutorial1")]
	[InlineData(7, "Game.Tutorial2")]
	[InlineData(8, "TutorialGame.DontSlice2")]
	public void TheReachedLevelShowsItsCookTipAndItsHint(int number, string hint)
	{
		LevelController level = Play.Level(number, number, number == 7 ? new[] { SwordController.Type.Double } : new SwordController.Type[0]);
		ScriptCook cook = Play.Field<ScriptCook>(Game, "tutorialKuchar");
		Tutorial tip = TutorialController.tutorialGame.Find(t => t.Level == number);
		if (tip != null)
		{
			Assert.Equal(tip.Text, DismissCook(cook));
		}
		PopupDialog popup = Play.Field<PopupDialog>(Game, "popupDialog");
		LocalizedTextMesh text = Play.Field<LocalizedTextMesh>(popup, "localizedTextMesh");
		Play.Until(() => popup.gameObject.activeSelf && text.Text == LanguageManager.Instance.GetTextValue(hint), 1200);

		ScriptTutorialHand hand = Play.Find<ScriptTutorialHand>();
		if (hand == null)
		{
			Assert.False(level.isPausedFormations);
			float shown = Time.time;
			Play.Until(() => !popup.gameObject.activeSelf, 600);
			Assert.InRange(Time.time - shown, 3f, 3.4f);
			return;
		}
		Assert.True(level.isPausedFormations);
		ScriptModel hinted = LevelController.ActiveItems.Find(m => m.transform.position == hand.transform.position);
		Assert.All(LevelController.ActiveItems, m => Assert.True(m.GetComponent<Rigidbody>().isKinematic));
		if (number == 7)
		{
			Assert.All(LevelController.ActiveItems, m => Assert.Equal(m == hinted, Play.Field<GameObject>(m, "normalModel").GetComponent<Collider>().enabled));
		}
		Play.Cut(hinted);
		Play.Frames(5);
		Assert.True(hinted == null);
		if (number == 1)
		{
			Assert.Equal(LanguageManager.Instance.GetTextValue("TutorialSliceMore"), DismissCook(cook));
			Assert.Equal(10, level.ScoreBar.Score);
			Assert.Equal(10, ScriptScorebar.ScorePerItem);
		}
		Play.Until(() => !level.isPausedFormations, 600);
		Assert.True(hand == null);
	}
}
