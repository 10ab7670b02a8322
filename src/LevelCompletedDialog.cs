using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Level-completed dialog: reveals up to three rewards one after another, then waits for Next,
/// Retry or Close.
/// </summary>
public class LevelCompletedDialog : Dialog
{
	public enum RewardType
	{
		None,
		TheTrophyIsYours, YouPassedPaolo,
		AllSliced, MoreThanSliced65, DeliciousPizzas, YouPassedTheLevel,
		BonusWaveMaster, InBonusWave25, InBonusWave15, TinyBonusWave, NoBonusWave,
		TrashMaster, NoRottenFruitHit,
		MadeCombos30, MadeCombos25, MadeCombos20, MadeCombos15, MadeCombos10, MadeCombos5, AfewGoodCombos, NoCombo,
		ComboX11, ComboX10, ComboX9, ComboX8, ComboX7, ComboX6, ComboX5, ComboX4, ComboX3,
		ChainStartedX3, ComboChain,
		VideoStar,
		BurnedIngredientsHit10, IceCubesHit20, IceCubesHit15,
		FiveMoneyBags, ThreeMoneyBags, TwoMoneyBags, OneMoneyBag, NoMoneyBag,
		ExtremeChains2, ExtremeChain, UltraChain, GigaChain, MegaChain, ChainLoser,
		NoBombHit, AllDeflectsUsed,
		ThreeEggplantsAtOnce, TwoEggplantsAtOnce, ThreeFreezes, ThreeFreedoms, ThreeDoubles, TwoEggplantsOfSameKind,
		AllThreeEggplants, OnlyOneBonusEggplant, NoBonusEggplant,
		PumpkinBombs4, WholeBonusWaveSliced, OliveKiller
	}

	// Value of each reward, in the order of RewardType; the rarer the feat, the higher. GameController
	// sorts by it to pick the three shown. The last two are set to the count reached before the sort.
	private static int[] rewardValues =
	{
		0,
		100, 90,
		60, 30, 20, 10,
		70, 50, 35, 15, 5,
		25, 45,
		80, 70, 60, 50, 40, 30, 15, 5,
		85, 75, 65, 55, 45, 40, 35, 25, 20,
		50, 25,
		20,
		40, 55, 40,
		70, 50, 35, 20, 5,
		95, 85, 70, 55, 40, 10,
		30, 25,
		80, 45, 50, 50, 50, 25,
		40, 10, 5,
		60, 0, 0
	};

	// Seconds between two rewards appearing.
	private const float RewardDelay = 0.4f;

	private List<RewardType> rewards = new List<RewardType>();
	private int shownRewards;

	/// <summary>
	/// True from Init until every reward is shown; a tap or Escape meanwhile calls SkipAnimation.
	/// </summary>
	public bool isFinalAnim { get; private set; }

	public static int GetRewardByType(RewardType type)
	{
		return rewardValues[(int)type];
	}

	public static void SetRewardByType(RewardType type, int value)
	{
		rewardValues[(int)type] = value;
	}

	/// <summary>
	/// The flags choose only the dialog's art, which is not drawn here.
	/// </summary>
	public void Init(bool scoreBelowTopFriend, bool firstCompletion)
	{
		rewards.Clear();
		shownRewards = 0;
		isFinalAnim = true;
	}

	public void AddReward(RewardType type)
	{
		// The list handed in is padded with None up to three entries; padding shows nothing.
		if (type != RewardType.None)
			rewards.Add(type);
	}

	public int GetTotalReward()
	{
		int total = 0;
		foreach (RewardType type in rewards)
			total += GetRewardByType(type);
		return total;
	}

	public void SkipAnimation()
	{
		shownRewards = rewards.Count;
		isFinalAnim = false;
	}

	protected override void OnSlidedOn()
	{
		if (isFinalAnim)
			StartCoroutine(AnimRewards());
	}

	/// <summary>
	/// SkipAnimation ends this early by clearing isFinalAnim; the base slide coroutines must keep
	/// running, so this one is never stopped from outside.
	/// </summary>
	private IEnumerator AnimRewards()
	{
		while (isFinalAnim && shownRewards < rewards.Count)
		{
			for (float t = 0; t < RewardDelay && isFinalAnim; t += Time.deltaTime)
				yield return null;
			if (isFinalAnim)
				shownRewards++;
		}
		isFinalAnim = false;
	}

	private void OnNextPressed()
	{
		ResultState = Result.Next;
	}

	private void OnRetryPressed()
	{
		ResultState = Result.Retry;
	}
}
