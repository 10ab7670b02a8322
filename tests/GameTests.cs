using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;

// The game scene (G1-G6): a level of LevelData played through the scene table and the player
// loop; the blade is moved with the mouse as a player swipes.
public class GameTests
{
	// Not behind a feature, which would take the blade.
	static bool ClearOf(ScriptFeature feature, ScriptModel item)
	{
		return Mathf.Abs(item.transform.position.x - feature.transform.position.x) > 300f;
	}

	static int Score
	{
		get { return LevelController.SINGLETON.ScoreBar.Score; }
	}

	// G1: PlayerPrefs "level" picks the LevelData; the bars of its mode come up, the GO text
	// shows, and only after it the waves throw their items (counted down in count modes).
	[Fact]
	public void LevelStartsWithTheBarsOfItsModeThenThrowsItsWaves()
	{
		var modes = new[] { (2, LevelController.ModeType.Count), (3, LevelController.ModeType.Target), (4, LevelController.ModeType.OrderByCount), (10, LevelController.ModeType.LivesByCount) };
		foreach (var (number, mode) in modes)
		{
			LevelController level = Play.Level(number, 127);
			Assert.Equal(number, level.LevelNumber);
			Assert.Equal(mode, level.LevelMode);
			Play.Until(() => Play.Find<ScriptText>() != null);
			Assert.Empty(LevelController.ActiveItems);
			Play.Until(() => LevelController.ActiveItems.Count > 0);
			bool counts = mode != LevelController.ModeType.Target;
			Assert.Equal(counts, level.Countbar.gameObject.activeSelf);
			Assert.Equal(mode == LevelController.ModeType.LivesByCount, level.Lifebar.gameObject.activeSelf);
			Assert.Equal(mode == LevelController.ModeType.OrderByCount, level.OrderBar.gameObject.activeSelf);
			Assert.Equal(counts ? (int)level.ItemsCount - LevelController.ActiveItems.Count : 0, level.Countbar.LevelCount);
			Assert.Equal(mode == LevelController.ModeType.Target || mode == LevelController.ModeType.Count ? level.ScoreTarget : 0, level.ScoreBar.Target);
			Assert.DoesNotContain(Host.Errors, e => e.Contains("Exception"));
		}
	}

	// G1: a level of no waves has nothing to throw: its formations pause and the game goes on.
	[Fact]
	public void ALevelWithoutWavesPausesItsFormations()
	{
		LevelController level = Play.StartLevel(2);
		FieldInfo waves = typeof(LevelController).GetField("waves", BindingFlags.NonPublic | BindingFlags.Instance);
		object given = waves.GetValue(level);
		waves.SetValue(level, new Wave[0]);
		IEnumerator thrower = (IEnumerator)typeof(LevelController).GetMethod("FormationController", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(level, null);
		bool yielded = Task.Run(() => thrower.MoveNext()).Wait(3000);
		// With its waves back, a pass that spins on comes to a wait.
		waves.SetValue(level, given);
		Assert.True(yielded);
		Assert.True(level.isPausedFormations);
	}

	// G1: the score bar set up again starts from zero with no target of before.
	[Fact]
	public void ScoreBarSetUpAgainStartsFromZeroWithoutTheOldTarget()
	{
		LevelController level = Play.StartLevel(2);
		Play.Cut(Play.Await(m => true));
		Play.Frames(5);
		Assert.Equal(10, Score);
		int completed = 0;
		level.ScoreBar.OnTargetCompleted += bar => completed++;

		level.ScoreBar.Init(0);
		Assert.Equal(0, Score);
		Play.Cut(Play.Await(m => true));
		Play.Frames(5);
		Assert.Equal(10, Score);
		Assert.Equal(0, completed);
	}

	// G2: a swipe across a flying item splits it and scores ScorePerItem.
	[Fact]
	public void SwipeAcrossAnItemCutsItAndScores()
	{
		Play.StartLevel(2);
		ScriptModel item = Play.Await(m => true);

		Play.Cut(item);
		Play.Frames(5);

		Assert.True(item == null);
		Assert.NotNull(Play.Find<ScriptModelCut>());
		Assert.Equal(10, Score);
	}

	// Three items flying abreast, as a row of three formation throws them.
	static List<ScriptModel> AwaitRow()
	{
		List<ScriptModel> row = null;
		Play.Until(delegate
		{
			foreach (ScriptModel first in LevelController.ActiveItems)
			{
				row = LevelController.ActiveItems.FindAll(m => m != null && m.canSlice && Mathf.Abs(m.transform.position.y - first.transform.position.y) < 20f && m.transform.position.y > -250f && m.transform.position.y < 250f);
				if (row.Count == 3)
					return true;
			}
			return false;
		}, 1200);
		row.Sort((a, b) => a.transform.position.x.CompareTo(b.transform.position.x));
		return row;
	}

	// G3: three cuts of one swipe within 0.2 s make a combo (10 an item more, plus the sword's
	// Combo value); 9 items of combos make chain level 1 (+50); a critical cut adds the sword's
	// Critical value.
	[Fact]
	public void CombosScoreExtraAndBuildAChainAndCriticalsAddTheSwordsValue()
	{
		Play.StartLevel(3, SwordController.Type.Combo, SwordController.Type.Critical);
		GameController game = Play.Find<GameController>();
		ScriptBlitzEffect chain = Play.Find<ScriptBlitzEffect>();
		int criticals = 0;
		for (int combo = 1; combo <= 3 || criticals == 0; combo++)
		{
			List<ScriptModel> row = AwaitRow();
			int before = Score;
			int chainLevel = chain.Level;
			Play.Swipe(row[0].transform.position + Vector3.left * 120f, row[2].transform.position + Vector3.right * 120f);
			Play.Frames(20);
			int critical = (int)Play.Field(game, "criticalCount") - criticals;
			criticals += critical;
			Assert.Equal(3 * 10 + 3 * 10 + 5 + critical * 15 + (chain.Level > chainLevel ? 50 * chain.Level : 0), Score - before);
			Assert.Equal(combo * 3 / 9, chain.Level);
		}
		Assert.DoesNotContain(Host.Errors, e => e.Contains("Exception"));
	}

	// G3: a chain still below its first level runs out too: 6 seconds after its combo its items
	// are gone and it counts as lost.
	[Fact]
	public void AChainBelowItsFirstLevelRunsOut()
	{
		Play.StartLevel(3);
		ScriptBlitzEffect chain = Play.Find<ScriptBlitzEffect>();
		List<ScriptModel> row = AwaitRow();
		Play.Swipe(row[0].transform.position + Vector3.left * 120f, row[2].transform.position + Vector3.right * 120f);
		Play.Frames(20);
		Assert.Equal(3, chain.ItemsInChain);
		Play.Frames(5 * 60);
		Assert.Equal(3, chain.ItemsInChain);
		Play.Until(() => chain.ItemsInChain == 0, 90);
		Assert.Equal(1, chain.ChainLostCounter);
	}

	// G4: with the Deflect ability the first cut bomb is knocked away and play goes on; the next
	// one ends the level: field cleared, the failed dialog, a life lost.
	[Fact]
	public void ACutBombEndsTheLevelUnlessTheDeflectAbilityKnocksItAway()
	{
		LevelController level = Play.StartLevel(24, SwordController.Type.Deflect);
		DateTime lifeBack = PlayerData.lifelosttime;
		Assert.Equal(1, level.BombDeflectCount);
		ScriptModel bomb = Play.Await(m => m.isBomb);
		Vector3 flight = bomb.GetComponent<Rigidbody>().velocity;

		Play.Cut(bomb);
		Play.Frames(5);

		Assert.True(bomb != null);
		Assert.True((bomb.GetComponent<Rigidbody>().velocity - flight).magnitude > 500f);
		Assert.False(level.isLevelFinished);
		Assert.Equal(0, level.BombDeflectCount);

		ScriptModel second = Play.Await(m => m.isBomb);
		Assert.False(second.isDeflectable);
		Play.Cut(second);

		Assert.True(level.isLevelFinished);
		Assert.Equal(LevelController.GameOverType.BombCut, level.gameOverType);
		Assert.Empty(LevelController.ActiveItems.FindAll(m => m != null));
		ExpiredDialog failed = (ExpiredDialog)Play.Field(Play.Find<GameController>(), "expiredDialog");
		Play.Until(() => failed.gameObject.activeSelf, 600);
		Assert.Equal(ExpiredDialog.DialogType.Failed, Play.Field(failed, "dialogType"));
		Assert.True(PlayerData.lifelosttime > lifeBack);
	}

	// G5 and the LevelController gap: a sword with Freeze but no Double still throws its bonus; cut,
	// it slows the game to half speed for the sword's 6 seconds, then the blade looks as before.
	[Fact]
	public void FreezeBonusSlowsTheGameForTheSwordsSecondsEvenWithoutDouble()
	{
		LevelController level = Play.StartLevel(7, SwordController.Type.Freeze);
		ScriptModel bonus = Play.Await(m => m.BonusType == FormationItem.BonusType.Freeze, 3600);
		float start = Time.realtimeSinceStartup;

		Play.Cut(bonus);

		Assert.True(level.bonusFreezeEffect.gameObject.activeSelf);
		Assert.Equal(0.5f, Time.timeScale);
		Assert.Equal(ScriptBlade.BladeType.Freeze, ScriptBlade.DefaultType);
		Play.Until(() => !level.bonusFreezeEffect.gameObject.activeSelf, 600);
		Assert.InRange(Time.realtimeSinceStartup - start, 6f, 6.2f);
		Play.Frames(1);
		Assert.Equal(1f, Time.timeScale);
		Assert.Equal(ScriptBlade.BladeType.Default, ScriptBlade.DefaultType);
	}

	// G5: under Double every point scored is counted a second time and added when it ends; under
	// Freedom the level's features stop and no bomb is thrown.
	[Fact]
	public void DoubleAddsTheScoreAgainAndFreedomStopsFeaturesAndBombs()
	{
		LevelController level = Play.StartLevel(23, SwordController.Type.Double, SwordController.Type.Freedom);
		ScriptFeature trunk = Play.Find<ScriptTrunk>();
		Play.Cut(Play.Await(m => m.BonusType == FormationItem.BonusType.Double && ClearOf(trunk, m), 3600));
		Play.Cut(Play.Await(m => !m.isBonus && !m.isBomb && ClearOf(trunk, m)));
		Assert.True(level.bonusDoubleEffect.gameObject.activeSelf);
		Assert.Equal(20, level.bonusDoubleEffect.Score);
		int score = Score;
		Play.Until(() => !level.bonusDoubleEffect.gameObject.activeSelf, 900);
		Assert.Equal(score + 20, Score);

		ScriptModel freedom = Play.Await(m => m.BonusType == FormationItem.BonusType.Freedom && ClearOf(trunk, m), 3600);
		int bombs = level.BombCount;
		Play.Cut(freedom);
		Assert.True((bool)Play.Field(trunk, "Paused"));
		Play.Until(() => !level.bonusFreedomEffect.gameObject.activeSelf, 900);
		Assert.Equal(bombs, level.BombCount);
		Assert.False((bool)Play.Field(trunk, "Paused"));
	}

	// G5: the money bag pays the sword's 50 coins, the dragon egg throws a wave of 5 from below,
	// the pumpkin cuts every ingredient in flight.
	[Fact]
	public void MoneyBagPaysDragonEggThrowsAWaveAndPumpkinCutsEverything()
	{
		LevelController level = Play.StartLevel(7, SwordController.Type.Pumpkin, SwordController.Type.Vajce, SwordController.Type.Money);
		int gold = PlayerData.gold;
		Play.Cut(Play.Await(m => m.BonusType == FormationItem.BonusType.MoneyBag, 3000));
		Assert.Equal(gold + 50, PlayerData.gold);

		ScriptModel egg = Play.Await(m => m.BonusType == FormationItem.BonusType.DragonEgg, 3000);
		List<ScriptModel> before = new List<ScriptModel>(LevelController.ActiveItems);
		Play.Cut(egg);
		Play.Frames(60);
		List<ScriptModel> wave = LevelController.ActiveItems.FindAll(m => !before.Contains(m) && Mathf.Abs(m.transform.position.x % 225f) < 0.01f);
		Assert.Equal(new[] { -450f, -225f, 0f, 225f, 450f }, wave.ConvertAll(m => m.transform.position.x).ToArray());

		ScriptModel pumpkin = Play.Await(m => m.BonusType == FormationItem.BonusType.Pumpkin && LevelController.ActiveItems.Exists(o => o != null && !o.isBonus && o.canSlice), 3000);
		List<ScriptModel> field = LevelController.ActiveItems.FindAll(m => m != null && !m.isBonus && m.canSlice);
		int score = Score;
		Play.Cut(pumpkin);
		Play.Frames(10);
		Assert.All(field, m => Assert.True(m == null));
		Assert.True(Score >= score + 10 * (field.Count + 1));
	}

	// G6: the first cut of a frozen item breaks only its ice; an item burned in a flame hole is
	// cut for nothing.
	[Fact]
	public void FrozenItemsLoseTheirIceFirstAndBurnedOnesScoreNothing()
	{
		Play.StartLevel(38);
		ScriptModel frozen = Play.Await(m => m.isFreezed, 3000);
		int score = Score;
		Play.Cut(frozen);
		Play.Frames(10);
		Assert.True(frozen != null);
		Assert.False(frozen.isFreezed);
		Assert.Equal(score, Score);
		Play.Cut(frozen);
		Play.Frames(5);
		Assert.True(frozen == null);
		Assert.Equal(score + 10, Score);

		ScriptModel burned = Play.Await(m => m.isBurned, 3000);
		score = Score;
		Play.Cut(burned);
		Play.Frames(5);
		Assert.True(burned == null);
		Assert.Equal(score, Score);
		Assert.Equal(1, Play.Field(Play.Find<GameController>(), "burnedModelHit"));
	}

	// G6: a grown trunk stands in front of the items and takes the blade; a lowered hook is cut
	// (its particle plays).
	[Fact]
	public void TrunkShieldsTheItemsBehindItAndTheHookTakesTheBlade()
	{
		Play.StartLevel(23);
		CapsuleCollider trunk = Play.Find<ScriptTrunk>().GetComponent<CapsuleCollider>();
		ScriptModel hidden = null;
		Play.Until(() => trunk.enabled && trunk.radius == 80f && (hidden = LevelController.ActiveItems.Find(m => m != null && !m.isBomb && Mathf.Abs(m.transform.position.x) < 60f && m.transform.position.y > -300f && m.transform.position.y < 0f)) != null, 3000);
		Vector3 at = hidden.transform.position;
		Play.Swipe(at + Vector3.down * 60f, at + Vector3.up * 60f);
		Play.Frames(5);
		Assert.True(hidden != null);
		Assert.Equal(0, Score);

		Play.StartLevel(56);
		ScriptHak hook = Play.Find<ScriptHak>();
		ParticleSystem cut = (ParticleSystem)Play.Field(hook, "onCutParticle");
		Play.Until(() => hook.transform.position.y < 200f && hook.transform.position.y > -200f, 600);
		Play.Swipe(hook.transform.position + Vector3.left * 100f, hook.transform.position + Vector3.right * 100f);
		Assert.True(cut.isPlaying);
	}
}
