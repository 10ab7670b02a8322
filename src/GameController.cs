/*
 * Runs one play session of a level. Awake reads the level number from PlayerPrefs, creates that
 * level's LevelController and subscribes to its bars, bonus effects and dialogs. Start hides the
 * dialogs and plays the bar intro, the tutorial cook and the go text, and then Resume starts play.
 * During play, mouse or touch input spawns blade objects whose hit and combo events update the
 * counters and the score here. The level ends through the score, count, life, order or game-over
 * events, which wait for items to clear, may run a bonus wave and then reach ShowFinalDialog; the
 * dialog hide handlers then route the player's choice to a retry, the next level or the map.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using SmartLocalization;

public class GameController : MonoBehaviour
{

    /// <summary>
    /// Static flag read by Update and OnApplicationPause. While it is set, Escape and app pausing
    /// are ignored, in the same way as when VideoButton.VideoOnScreen is set.
    /// </summary>
    public static bool HZOnScreen = false;

    /// <summary>
    /// Input modes chosen once in Start from the platform: desktop and web players get mouse and
    /// keyboard, and every other platform gets touch. Update polls only the modes that are enabled.
    /// </summary>
    bool bMousePresent;
    bool bKeyboardPresent;
    bool bTouchesPresent;

    bool bFirePressed;


    /// <summary>
    /// Level index read from the "level" PlayerPrefs key in Awake. It selects the level prefab, the
    /// tutorial branches and the slot used for scores and lives. Level 0 skips the PlayDialog Init
    /// calls and the score saving in ShowLevelCompletedDialog.
    /// </summary>
    int levelNumber;

    private LevelController levelController;

	/// <summary>
	/// Per-session statistics filled from blade events in OnModelHit and OnCombo. They are not
	/// reset in this class. They are read at the end by GetRewardList, the analytics calls and the
	/// achievement increments in ShowFinalDialog.
	/// </summary>
	private int combo5Count;
	private int comboCount;
	private int maxCombo;
    private int bombHits;
    private int wrongHits;
    private int criticalCount;
    private int pumpkinCount;
    private int freezeCount;
    private int freedomCount;
    private int doubleCount;

    /// <summary>
    /// Set when a freeze, freedom or double bonus is cut while another of those effects is still
    /// active. GetRewardList turns them into the TwoEggplantsAtOnce or ThreeEggplantsAtOnce
    /// rewards, and the three-way flag takes precedence.
    /// </summary>
    private bool FreezeFreedomAtOnce = false;
    private bool FreezeDoubleAtOnce = false;
    private bool FreedomDoubleAtOnce = false;
    private bool FreezeFreedomDoubleAtOnce = false;

    /// <summary>
    /// Counts every money bag cut, whether or not the sword pays coins for it. The money bag
    /// rewards are only offered when the sword has the Money feature.
    /// </summary>
    private int moneyBagCount;

    /// <summary>
    /// Hits on burned and frozen models. Such hits give no score here and only feed the
    /// BurnedIngredientsHit10 and IceCubesHit rewards.
    /// </summary>
    private int freezedModelHit;
    private int burnedModelHit;

    /// <summary>
    /// Number of items left on the countbar when the bonus wave starts, copied in StartFinalBonus.
    /// bonusIngredientsCut counts cuts made during the frenzy, so GetRewardList can tell whether
    /// the whole wave was sliced.
    /// </summary>
    private int bonusIngredinetsCount;
	private int bonusIngredientsCut;
	private int oliveCut;
	/// <summary>
	/// Counts only non-bonus models cut, and is compared with levelController.TotalItems for the
	/// sliced-share rewards.
	/// </summary>
	private int totalItemsCut;


	/// <summary>
	/// Prefabs and scene objects set in the Inspector. Each text prefab is instantiated per message
	/// and reports its State through OnStateChanged, which is how the steps of the start and end
	/// sequences are chained.
	/// </summary>
	[SerializeField] private ScriptText goTextPrefab;
    [SerializeField] private ScriptText finalTextPrefab;
    [SerializeField] private ScriptScreenFlash screenFlashPrefab;
    [SerializeField] private ScriptShake cameraShake;
    [SerializeField] private TextController textController;
    [SerializeField] private CoinsScript CoinsAnimPrefab;
    [SerializeField] private ScriptBlade bladePrefab;
    [SerializeField] private ParticleSystem confety;
    [SerializeField] private ScriptDimm dimm;
    [SerializeField] private ScriptChainText chainTextPrefab;

    /// <summary>
    /// The dialogs are typed as the base Dialog but are cast to PlayDialog, ExpiredDialog or
    /// LevelCompletedDialog where their extra members are used, so the assigned objects must be of
    /// those types.
    /// </summary>
    [SerializeField] private FacebookDialog facebookDialog;
    [SerializeField] private PopupDialog popupDialog;
    [SerializeField] private Dialog levelCompletedDialog;
	[SerializeField] private Dialog levelFailedDialog;
    [SerializeField] private Dialog expiredDialog;
    [SerializeField] private Dialog playDialog;
    [SerializeField] private Dialog noLivesDialog;
    [SerializeField] private FriendListArea friendListArea;
    [SerializeField] private Dialog pauseDialog;
    [SerializeField] private PauseButton pauseButton;
    [SerializeField] private PanelArea panel;

    /// <summary>
    /// Cook character used for tutorial bubbles, the result screen and the cup animation. While it
    /// is active, Escape closes it instead of pausing, and app pausing is skipped.
    /// </summary>
    [SerializeField] private ScriptCook tutorialKuchar;
    [SerializeField] private ScriptBlitzEffect blitzEffect;
    [SerializeField] private ScriptCriticalFlash criticalFlash;
    [SerializeField] private ScriptTutorialHand tutorialHandPrefab;

    [SerializeField] private AudioClip StartGameSound;
    [SerializeField] private AudioClip applauseSound;
    [SerializeField] private AudioClip fireworkSound;
    [SerializeField] private AudioClip CriticalSound;
    [SerializeField] private AudioClip music;

    /// <summary>
    /// Result of the last closed end-of-level dialog. OnFinalDialogHide and OnExpiredDialogHide
    /// store it, and the switch that follows reads it once the dialog is fully off.
    /// </summary>
    private Dialog.Result finalDialogResult;
    public static int ChartboostCountLeft = 0;

    /// <summary>
    /// Set in OnCountElapsedCouroutine from the lives left when the count runs out. The PlayOn and
    /// Refil callbacks skip the go text and the resume when it is true.
    /// </summary>
    private bool lose;
    /// <summary>
    /// Set by a click, touch or Escape while the completed dialog runs its final animation, so
    /// AnimEndLevel stops waiting early.
    /// </summary>
    private bool skipFinalAnimation;

    void Awake()
    {
        // The blade type is static and can carry over from an earlier session, so it is reset here
        // before any bonus can change it.
        ScriptBlade.DefaultType = ScriptBlade.BladeType.Default;
        levelNumber = PlayerPrefs.GetInt("level");
        SocialWrapper.Init(facebookDialog);
        // The level prefab is picked by number and copied into the scene. Every later call goes to
        // this copy, so it must exist before the subscriptions below.
        levelController = (LevelController) Instantiate(ScriptLevelUpdater.GetLevel(levelNumber));

        // The dialogs report state changes rather than only a final close, so the handlers below
        // split their work between the SlidingOff and Off states.
        pauseDialog.OnStatusChanged += OnPauseDialogHide;
        expiredDialog.OnStatusChanged += OnExpiredDialogHide;
        levelCompletedDialog.OnStatusChanged += OnFinalDialogHide;
        levelFailedDialog.OnStatusChanged += OnFinalDialogHide;
        playDialog.OnStatusChanged += OnPlayDialogHide;
        noLivesDialog.OnStatusChanged += OnNoLivesDialogHide;

        // Level-end triggers: a reached target, an elapsed count, lost lives and completed orders
        // each start their own end sequence. OnGameOver handles the controller's own game-over
        // event.
        levelController.ScoreBar.OnTargetCompleted += OnTargetCompleted;
        levelController.Countbar.OnElapsed += OnCountElapsed;
        levelController.Lifebar.OnLivesLost += OnLivesLost;
        levelController.OrderBar.OnCompleted += OnOrdersCompleted;

        levelController.bonusFreezeEffect.OnFinish += OnFreezeBonusFinish;
        levelController.bonusFreedomEffect.OnFinish += OnFreedomBonusFinish;
        levelController.bonusDoubleEffect.OnFinish += OnDoubleBonusFinish;
        levelController.OnGameOver += OnGameOver;

        // Each change in chain level can add a chain bonus through OnChainLevelChanged.
        blitzEffect.OnChainLevelChanged += OnChainLevelChanged;
    }

    /// <summary>
    /// Resets the blade to Default only if the freeze bonus still owns the blade type. Example:
    /// freeze is cut, then double; the blade is now Double, so when freeze finishes the check fails
    /// and the double blade stays. The freedom and double handlers below follow the same rule.
    /// </summary>
    private void OnFreezeBonusFinish(object sender)
    {
        if (ScriptBlade.DefaultType == ScriptBlade.BladeType.Freeze)
        {
            ScriptBlade.DefaultType = ScriptBlade.BladeType.Default;
        }
    }

    private void OnFreedomBonusFinish(object sender)
    {
        if (ScriptBlade.DefaultType == ScriptBlade.BladeType.Freedom)
        {
            ScriptBlade.DefaultType = ScriptBlade.BladeType.Default;
        }
    }

    private void OnDoubleBonusFinish(object sender)
    {
        if (ScriptBlade.DefaultType == ScriptBlade.BladeType.Double)
        {
            ScriptBlade.DefaultType = ScriptBlade.BladeType.Default;
        }
    }

    /// <summary>
    /// Acts on finalDialogResult once an end dialog is fully closed. Retry shows the play dialog
    /// for the same level. Next, when levelNumber is at least the number of stored scores, returns
    /// to the map with "next" set to 1. Otherwise it stores levelNumber + 1 and shows the play
    /// dialog for that level; for example, level 4 with 10 stored scores moves on to level 5. Close
    /// returns to the map with "next" set to 0.
    /// </summary>
    private void OnChartboostFinished()
    {
        switch (finalDialogResult)
        {
            case Dialog.Result.Retry:
                if (levelNumber != 0)
                {
                    ((PlayDialog)playDialog).Init(levelNumber);
                }
                playDialog.ShowDialog();
                break;
            case Dialog.Result.Next:
                if (levelNumber >= PlayerData.scores.Count)
                {
                    PlayerPrefs.SetInt("next", 1);
                    // Scene changes go through "sceneLoading", which is given LevelName and
                    // prevScene, so both are set before LoadLevel.
                    LoadingScript.LevelName = "sceneMap";
                    LoadingScript.prevScene = LoadingScript.sceneType.Game;
                    Application.LoadLevel("sceneLoading");
                }
                else
                {
                    PlayerPrefs.SetInt("level", levelNumber + 1);
                    if (levelNumber != 0)
                    {
                        ((PlayDialog)playDialog).Init(levelNumber + 1);
                    }
                    playDialog.ShowDialog();
                }
                break;
            case Dialog.Result.Close:
                PlayerPrefs.SetInt("next", 0);
                LoadingScript.LevelName = "sceneMap";
                LoadingScript.prevScene = LoadingScript.sceneType.Game;
                Application.LoadLevel("sceneLoading");
                break;
        }
    }

    /// <summary>
    /// Close resumes play: the pause button comes back while the dialog slides away, and once it is
    /// off the bomb sounds paused in Pause play again and blades are enabled. EndGame clears the
    /// level during the slide and loads the map once the dialog is off.
    /// </summary>
    private void OnPauseDialogHide(Dialog sender)
    {
        switch (sender.ResultState)
        {
            case Dialog.Result.Close:
                if (sender.CurrentState == Dialog.State.SlidingOff)
                {
                    pauseButton.Show();
                }
                else if (sender.CurrentState == Dialog.State.Off)
                {
                    // Pause only paused bomb sounds, so only bombs are played again here, and only
                    // when sounds are on.
                    foreach (var item in LevelController.ActiveItems)
                    {
						if (item.isBomb && ScriptAudio.isSounds)
                        {
							item.GetComponent<AudioSource>().Play();
						}
					}
					disableBlades = false;
                }
                break;
            case Dialog.Result.EndGame:
                if (sender.CurrentState == Dialog.State.SlidingOff)
                {
                    levelController.HideBars();
                    levelController.RemoveAllModels();
                    levelController.Finish();
                }
                else if (sender.CurrentState == Dialog.State.Off)
                {
                    LoadingScript.LevelName = "sceneMap";
                    LoadingScript.prevScene = LoadingScript.sceneType.Game;
                    Application.LoadLevel("sceneLoading");
                }
                break;
        }
    }

    /// <summary>
    /// Handles the dialog shown when a level fails or runs out. Close tears the level down and then
    /// goes to the map through the result switch. PlayOn and Refill continue the same level through
    /// the controller's PlayOn or Refil, then a go text, then Resume. Retry shows the play dialog
    /// without checking the dialog state.
    /// </summary>
    private void OnExpiredDialogHide(Dialog sender)
    {
        switch (sender.ResultState)
        {
            case Dialog.Result.Close:
                if (sender.CurrentState == Dialog.State.SlidingOff)
                {
                    levelController.HideBars();
                    levelController.RemoveAllModels();
                    levelController.Finish();
                }
                else if (sender.CurrentState == Dialog.State.Off)
                {
                    finalDialogResult = Dialog.Result.Close;
                    OnChartboostFinished();
                }
                break;
            case Dialog.Result.PlayOn:
                if (sender.CurrentState == Dialog.State.SlidingOff)
                {
                    panel.HidePanel();
                    pauseButton.Show();
                }
                else if (sender.CurrentState == Dialog.State.Off)
                {
                    // The callback runs when the controller finishes its continue step. It reads
                    // lose at that moment, so a run lost in LivesByCount mode neither shows the go
                    // text nor resumes.
                    levelController.PlayOn(delegate()
                    {
                        if (!lose)
                        {
                            pauseButton.GetComponent<Collider>().enabled = true;
                            var goText = (ScriptText)Instantiate(goTextPrefab);
                            // Play resumes only when the go text reaches Hided, so items stay
                            // still until the go animation is over.
                            goText.OnStateChanged += delegate(ScriptText sender2)
                            {
                                if (sender2.CurrentState == ScriptText.State.Hided)
                                {
                                    levelController.Resume();
                                }
                            };
                        }
                    });
					// Blades are enabled as soon as the dialog is off, before the continue step
					// has finished.
					disableBlades = false;
				}
                break;
            case Dialog.Result.Refill:
                if (sender.CurrentState == Dialog.State.SlidingOff)
                {
                    panel.HidePanel();
                    pauseButton.Show();
                }
                else if (sender.CurrentState == Dialog.State.Off)
                {
                    levelController.Refil(delegate()
                    {
                        if (!lose)
                        {
                            pauseButton.GetComponent<Collider>().enabled = true;
                            var goText = (ScriptText)Instantiate(goTextPrefab);
                            goText.OnStateChanged += delegate(ScriptText sender2)
                            {
                                if (sender2.CurrentState == ScriptText.State.Hided)
                                {
                                    levelController.Resume();
                                }
                            };
                        }
                    });
					disableBlades = false;
				}
                break;
            case Dialog.Result.Retry:
                if (levelNumber != 0)
                {
                    ((PlayDialog)playDialog).Init(levelNumber);
                }
                playDialog.ShowDialog();
                break;
        }
    }

    /// <summary>
    /// Serves both the completed and the failed dialog. Close and Next hide the panel and the
    /// friend list during the slide. Once the dialog is off, any result is stored and handed to the
    /// result switch, so Retry needs no slide step here.
    /// </summary>
    private void OnFinalDialogHide(Dialog sender)
    {
        if (sender.CurrentState == Dialog.State.SlidingOff)
        {
            switch (sender.ResultState)
            {
                case Dialog.Result.Close:
                case Dialog.Result.Next:
                    panel.HidePanel();
                    friendListArea.Hide();
                    break;
            }
        }
        else if (sender.CurrentState == Dialog.State.Off)
        {
            finalDialogResult = sender.ResultState;
            OnChartboostFinished();
        }
    }

    /// <summary>
    /// Close returns to the map. PlayOn removes a life and loads the game scene directly, so Awake
    /// runs again and reads the "level" key, which the Next branch may already have advanced.
    /// </summary>
    private void OnPlayDialogHide(Dialog sender)
    {
        switch(sender.ResultState)
        {
            case Dialog.Result.Close:
                if (sender.CurrentState == Dialog.State.SlidingOff)
                {
                    panel.HidePanel();
                    friendListArea.Hide();
                }
                else if (sender.CurrentState == Dialog.State.Off)
                {
                    LoadingScript.LevelName = "sceneMap";
                    LoadingScript.prevScene = LoadingScript.sceneType.Game;
                    Application.LoadLevel("sceneLoading");
                }
                break;
            case Dialog.Result.PlayOn:
                if (sender.CurrentState == Dialog.State.SlidingOff)
                {
                    panel.HidePanel();
                    friendListArea.Hide();
                }
                else if (sender.CurrentState == Dialog.State.Off)
                {
                    // The life is taken before the level starts, using the stored PlayerPrefs
                    // level rather than levelNumber; the two differ after Next.
                    PlayerData.RemoveLifeBefore(PlayerPrefs.GetInt("level"));
                    LoadingScript.prevScene = LoadingScript.sceneType.Game;
                    Application.LoadLevel("sceneGame");
                }
                break;
        }
    }

    /// <summary>
    /// Only PlayOn is handled, once the dialog is off; it leads to the play dialog for the current
    /// level.
    /// </summary>
    private void OnNoLivesDialogHide(Dialog sender)
    {
        switch (sender.ResultState)
        {
            case Dialog.Result.PlayOn:
                if (sender.CurrentState == Dialog.State.Off)
                {
                    if(levelNumber != 0) {
                        ((PlayDialog)playDialog).Init(levelNumber);
                    }
                    playDialog.ShowDialog();
                }
                break;
        }
    }

    /// <summary>
    /// The failed case reuses expiredDialog with DialogType.Failed and an empty text argument, and
    /// also brings in the friend list for this level and the panel.
    /// </summary>
    private void ShowLevelFailedDialog()
    {
        ((ExpiredDialog)expiredDialog).Init(ExpiredDialog.DialogType.Failed, string.Empty);
        expiredDialog.ShowDialog();
        friendListArea.Init(levelNumber);
        friendListArea.Show();
        panel.ShowPanel();
    }

    /// <summary>
    /// Hides the pause button and shows the localized failed text after 0.5 seconds; ShowFailedText
    /// then leads to ShowFinalDialog.
    /// </summary>
    void OnGameOver(LevelController sender)
    {
        pauseButton.Hide();
        StartCoroutine(ShowFailedText("Game.FinalText.YouFailed", 0.5f));
    }

    /// <summary>
    /// Pauses the controller at once; the coroutine then waits for the items on screen before the
    /// level counts as completed.
    /// </summary>
    private void OnTargetCompleted(ScriptScorebar sender)
    {
        levelController.Pause();
        StartCoroutine(OnTargetCompletedCoroutine());
    }

    private IEnumerator OnTargetCompletedCoroutine()
    {
        // Waits each frame until LevelController.ActiveItems is empty, so no cut lands after this
        // point.
        while(LevelController.ActiveItems.Count > 0)
        {
            yield return null;
        }
        // Only a level that is not over (None) continues to the completion text. Any other type
        // leaves this coroutine without further action.
        if(levelController.gameOverType == LevelController.GameOverType.None)
        {
            // BreakBonuses runs before the completion text, and the score bar plays its final
            // animation under that text.
            levelController.BreakBonuses();
            yield return new WaitForSeconds(0.5f);
            ScriptText levelCompletedText = (ScriptText)Instantiate(finalTextPrefab);
            levelCompletedText.Text = LanguageManager.Instance.GetTextValue("Game.LevelCompleted");
            levelController.ScoreBar.StartFinalAnim();
            levelCompletedText.OnStateChanged += delegate(ScriptText sender1) {
                if (sender1.CurrentState == ScriptText.State.Hided)
                {
                    // On level 2, when it is the player's current level, a cook bubble about bonus
                    // ingredients plays first, and StartFinalBonus waits until the cook is Off.
                    if (levelNumber == 2 && levelNumber == PlayerData.CurrentLevel)
                    {
                        tutorialKuchar.Init(ScriptCook.Type.RukaHore, -320, false);
                        tutorialKuchar.AddBubble(LanguageManager.Instance.GetTextValue("TutorialGame.BonusIngredients"), null);
                        tutorialKuchar.ShowCook(delegate(ScriptCook sender)
                        {
                            if (sender.CurrentState == ScriptCook.State.Off)
                            {
                                StartFinalBonus();
                            }
                        });
                    }
                    else
                    {
                        StartFinalBonus();
                    }
                }
            };
        }
    }

    /// <summary>
    /// Starts the bonus wave if the countbar still has items left, keeping that number in
    /// bonusIngredinetsCount for the rewards. Example: 12 items left gives the "Game.BonusWave"
    /// text and then StartBonusFrenzy; 0 items left goes straight to ShowLevelCompletedDialog.
    /// </summary>
    private void StartFinalBonus()
    {
        bonusIngredinetsCount = levelController.Countbar.LevelCount;
        if (levelController.Countbar.LevelCount > 0)
        {
            ScriptText bonusText = (ScriptText)Instantiate(finalTextPrefab);
            bonusText.Text = LanguageManager.Instance.GetTextValue("Game.BonusWave");
            bonusText.OnStateChanged += delegate(ScriptText sender2) {
                if (sender2.CurrentState == ScriptText.State.Hided)
                {
                    levelController.StartBonusFrenzy();
                }
            };
        }
        else
        {
            ShowLevelCompletedDialog();
        }
    }

    private void OnCountElapsed(ScriptCountbar sender)
    {
        // The end sequence runs as a coroutine so that it can wait for items and timers across
        // frames.
        StartCoroutine(OnCountElapsedCouroutine());
    }

    private IEnumerator OnCountElapsedCouroutine()
    {
        while(LevelController.ActiveItems.Count > 0)
        {
            yield return null;
        }
        levelController.BreakBonuses();
        yield return new WaitForSeconds(0.5f);
        // Only LivesByCount mode gets the completion text, the lifebar growth and the no-waste
        // bonus; every other mode goes straight to ShowFinalDialog.
        if(levelController.LevelMode == LevelController.ModeType.LivesByCount)
        {
            // lose is fixed here from the lives left, and the continue callbacks in
            // OnExpiredDialogHide read it later.
            lose = levelController.Lifebar.Lives <= 0;
            while (levelController.Lifebar.Lives <= 0)
            {
                yield return null;
            }
            if(lose)
            {
                // A lost run waits 1.5 seconds more before the completion text appears.
                yield return new WaitForSeconds(1.5f);
            }
            ScriptText levelCompletedText = (ScriptText)Instantiate(finalTextPrefab);
            levelCompletedText.Text = LanguageManager.Instance.GetTextValue("Game.LevelCompleted");
            levelController.Lifebar.Grow();
            // While subscribed, each OnBonus from the lifebar adds its value to both Score and
            // BonusScore through OnFinalBonus.
            levelController.Lifebar.OnBonus += OnFinalBonus;
            levelCompletedText.OnStateChanged += delegate(ScriptText sender1) {
                if (sender1.CurrentState == ScriptText.State.Hided)
                {
                    // With lives left, a "Game.BonusPoints" text and the no-waste bonus play
                    // before the final dialog; with none left, the final dialog follows the
                    // completion text directly.
                    if (levelController.Lifebar.Lives > 0)
                    {
                        ScriptText bonusText = (ScriptText)Instantiate(finalTextPrefab);
                        bonusText.Text = LanguageManager.Instance.GetTextValue("Game.BonusPoints");
                        bonusText.OnStateChanged += delegate(ScriptText sender2) {
                            if (sender2.CurrentState == ScriptText.State.Hided)
                            {
                                levelController.Lifebar.ShowNoWasteBonus(delegate()
                                {
                                    StartCoroutine(ShowFinalDialog());
                                });
                            }
                        };
                    }
                    else
                    {
                        StartCoroutine(ShowFinalDialog());
                    }
                }
            };
        }
        else
        {
            StartCoroutine(ShowFinalDialog());
        }
    }

    private void OnLivesLost(object sender)
    {
        StartCoroutine(ShowFailedText("Game.FinalText.WasteTooMuch"));
    }

    private void OnOrdersCompleted(object sender)
    {
        // Completing the orders ends the level early only while the countbar still has items; that
        // remainder then becomes the bonus wave. With a count of 0, nothing happens here.
        if (levelController.Countbar.LevelCount > 0)
        {
            levelController.Pause();
            StartCoroutine(OnOrdersCompletedCoroutine());
        }
    }

    private IEnumerator OnOrdersCompletedCoroutine()
    {
        while (LevelController.ActiveItems.Count > 0)
        {
            yield return null;
        }
        if (levelController.gameOverType == LevelController.GameOverType.None)
        {
            levelController.BreakBonuses();
            yield return new WaitForSeconds(0.5f);
            ScriptText levelCompletedText = (ScriptText)Instantiate(finalTextPrefab);
            levelCompletedText.Text = LanguageManager.Instance.GetTextValue("Game.LevelCompleted");
            // The order bar is hidden under the completion text, before StartFinalBonus decides on
            // the bonus wave.
            levelController.OrderBar.Hide();
            levelCompletedText.OnStateChanged += delegate(ScriptText sender1) {
                if (sender1.CurrentState == ScriptText.State.Hided)
                {
                    StartFinalBonus();
                }
            };
        }
    }

    /// <summary>
    /// Shows a final text with the given localization key, after the optional delay. When the text
    /// reaches Hided, OnFailedTextStatusChanged starts ShowFinalDialog.
    /// </summary>
    private IEnumerator ShowFailedText(string localizedKey, float delay = 0f)
    {
        if (delay > 0f)
        {
            yield return new WaitForSeconds(delay);
        }
        ScriptText failedText = (ScriptText)Instantiate(finalTextPrefab);
        failedText.LocalizedKey = localizedKey;
        failedText.OnStateChanged += OnFailedTextStatusChanged;
    }

    private void OnFailedTextStatusChanged(ScriptText sender)
    {
        if (sender.CurrentState == ScriptText.State.Hided)
        {
            StartCoroutine(ShowFinalDialog());
        }
    }

    private IEnumerator ShowBonusText()
    {
        while (LevelController.ActiveItems.Count > 0)
        {
            yield return null;
        }
        switch (levelController.LevelMode)
        {
            case LevelController.ModeType.Lives:
                if (levelController.Lifebar.Lives > 0)
                {
                    levelController.Lifebar.OnBonus += OnFinalBonus;

                    ScriptText bonusText = (ScriptText)Instantiate(finalTextPrefab, Vector3.zero, Quaternion.identity);
                    bonusText.LocalizedKey = "Game.FinalText.BonusNoWaste";
                    yield return new WaitForSeconds(1f);
                    levelController.Lifebar.ShowNoWasteBonus(null);
                    while (bonusText != null)
                    {
                        yield return null;
                    }
                    yield return new WaitForSeconds(levelController.Lifebar.Lives * .8f - .7f);
                }
                break;
            case LevelController.ModeType.Time:
                break;
            case LevelController.ModeType.Energy:
                break;
            case LevelController.ModeType.Ingredients:
                break;
            case LevelController.ModeType.Order:
                break;
        }
        yield return new WaitForSeconds(0.5f);
        StartCoroutine(ShowFinalDialog());
    }

	/// <summary>
	/// Adds a bonus to Score and BonusScore alike. The double effect is not applied here, unlike in
	/// AddScore.
	/// </summary>
	private void OnFinalBonus(object sender, int score)
    {
        levelController.ScoreBar.Score += score;
        levelController.ScoreBar.BonusScore += score;
    }

    /// <summary>
    /// Waits until no ScriptModelCut object is left in the scene, then one more second, and then
    /// blocks new blades. Any gameOverType other than None ends in the failed path. Otherwise the
    /// level mode decides between the completed dialog and the matching expired dialog. The
    /// achievement increments at the end run after either path.
    /// </summary>
    IEnumerator ShowFinalDialog()
    {
        // Polls the scene each frame with FindObjectOfType, so the dialog appears only after every
        // ScriptModelCut object is gone.
        while (FindObjectOfType<ScriptModelCut>() != null)
        {
            yield return null;
        }
        yield return new WaitForSeconds(1f);
        disableBlades = true;
        // Any game over type other than None counts as a failure, which removes a life and shows
        // the failed dialog.
        if (levelController.gameOverType != LevelController.GameOverType.None)
        {
            Achievement.Increment("YOUR_ACHIEVEMENT_ID_FAIL", 1);
            // Removes a life for this level and logs the result with the session counters before
            // the failed dialog opens.
            PlayerData.RemoveLife(levelNumber);
            Analytics.LogLevelResult(levelNumber, PlayerData.GetTryCharge(levelNumber), levelController.continue_used, false, "irrelevant", levelController.ScoreBar.Score, levelController.ScoreBar.BonusScore, bonusIngredinetsCount, comboCount, wrongHits, bombHits, blitzEffect.MaxChain, blitzEffect.ChainStartCount, criticalCount, levelController.GetVirtualLeaderboardPosition(), "bomb", GetPercOfIssue(), null, 0);
            levelFailedDialog.InitCook(new ScriptCook.Type[] { ScriptCook.Type.NoBomb });
            ShowLevelFailedDialog();
        }
        else
        {
            pauseButton.Hide();
            switch (levelController.LevelMode)
            {
                case LevelController.ModeType.Target:
                    ShowLevelCompletedDialog();
                    break;
                // Count mode passes when Score reaches ScoreTarget. For example, 480 against a
                // target of 500 shows the out-of-ingredients dialog with "500" as its text.
                case LevelController.ModeType.Count:

                    if (levelController.ScoreBar.Score < levelController.ScoreTarget)
                    {
                        panel.ShowPanel();
                        ShowOutOfIngredientsDialog();
                    }
                    else
                    {
                        ShowLevelCompletedDialog();
                    }

                    break;
                case LevelController.ModeType.OrderByCount:

                    // OrderByCount passes only when every order on the bar is completed.
                    if (!levelController.OrderBar.isCompletedAll)
                    {
                        panel.ShowPanel();
                        ShowOrderFailedDialog();
                    }
                    else
                    {
                        ShowLevelCompletedDialog();
                    }

                    break;
                case LevelController.ModeType.LivesByCount:

                    // LivesByCount fails when no lives are left, even though the count has run out
                    // normally.
                    if (levelController.Lifebar.Lives <= 0)
                    {
                        panel.ShowPanel();
                        ShowLivesLostDialog();
                    }
                    else
                    {
                        ShowLevelCompletedDialog();
                    }

                    break;
            }
        }

		Achievement.Increment("YOUR_ACHIEVEMENT_ID_LVL_COMBO", comboCount);
		Achievement.Increment("YOUR_ACHIEVEMENT_ID_DAILY_COMBO", comboCount);
		Achievement.Increment("YOUR_ACHIEVEMENT_ID_DAILY_LVL_COMBO5", combo5Count);
		Achievement.Increment("YOUR_ACHIEVEMENT_ID_FREEZE", freezeCount);
		Achievement.Increment("YOUR_ACHIEVEMENT_ID_DOUBLE", doubleCount);
		Achievement.Increment("YOUR_ACHIEVEMENT_ID_FREEDOM", freedomCount);
		Achievement.Increment("YOUR_ACHIEVEMENT_ID_TOTAL_PUMPKIN", pumpkinCount);
		Achievement.Increment("YOUR_ACHIEVEMENT_ID_DAILY_OLIVE", oliveCut);
		Achievement.Increment("YOUR_ACHIEVEMENT_ID_MONEY_BAG", moneyBagCount);
	}

    /// <summary>
    /// Passes the score target as text to the expired dialog, for example "500".
    /// </summary>
    private void ShowOutOfIngredientsDialog()
    {
        ((ExpiredDialog)expiredDialog).Init(ExpiredDialog.DialogType.OutOfIngredients, levelController.ScoreTarget.ToString());
        expiredDialog.ShowDialog();
    }

    private void ShowLivesLostDialog()
    {
        ((ExpiredDialog)expiredDialog).Init(ExpiredDialog.DialogType.IngredientsFall, string.Empty);
        expiredDialog.ShowDialog();
    }

    private void ShowOrderFailedDialog()
    {
        ((ExpiredDialog)expiredDialog).Init(ExpiredDialog.DialogType.Orders, string.Empty);
        expiredDialog.ShowDialog();
    }

    /// <summary>
    /// Builds the rewards before the bars are hidden, sets up the cook at the result position and
    /// the completed dialog, and dims the screen. When the cook is On, AnimEndLevel starts the
    /// friend list step. The first Init flag is true when this score is below the top player's
    /// score for the level. The second is true when no score is stored yet for this level.
    /// </summary>
    private void ShowLevelCompletedDialog()
    {
        List<LevelCompletedDialog.RewardType> rewardList = GetRewardList();
        levelController.HideBars();
        friendListArea.Init(levelNumber);
        tutorialKuchar.transform.localPosition = Vector3.zero;
        tutorialKuchar.Init(ScriptCook.Type.Result, 490f, false);
        ((LevelCompletedDialog)levelCompletedDialog).Init((levelController.ScoreBar.Score < PlayerData.GetTopPlayer(levelNumber).GetScoreByLevel(levelNumber)), (levelNumber > PlayerData.scores.Count));
        foreach (LevelCompletedDialog.RewardType item in rewardList)
        {
            ((LevelCompletedDialog)levelCompletedDialog).AddReward(item);
        }
        tutorialKuchar.ShowCook(null);
        dimm.Show(.5f);
        tutorialKuchar.OnStatusChanged += delegate(ScriptCook cooksender)
        {
            if (cooksender.CurrentState == ScriptCook.State.On)
            {
                StartCoroutine(AnimEndLevel());
            }
        };
        // Analytics, score storing and saving are skipped for level 0.
        if (levelNumber > 0)
        {
			int tryCharge = PlayerData.GetTryCharge(levelNumber);
			Analytics.LogLevelResult(levelNumber, tryCharge, levelController.continue_used, true, ((ExpiredDialog)expiredDialog).hasVideo, levelController.ScoreBar.Score, levelController.ScoreBar.BonusScore, bonusIngredinetsCount, comboCount, wrongHits, bombHits, blitzEffect.MaxChain, blitzEffect.ChainStartCount, criticalCount, levelController.GetVirtualLeaderboardPosition(), string.Empty, GetPercOfIssue(), rewardList, ((LevelCompletedDialog)levelCompletedDialog).GetTotalReward());
			// SetScore runs before Save, so the saved data include this level's score.
			PlayerData.SetScore(levelNumber, levelController.ScoreBar.Score);
            PlayerData.ResetLifeTimeBefore();
			PlayerData.Save();
		}
	}

	/// <summary>
	/// Waits about one second of scaled time, checking skipFinalAnimation after each frame so that
	/// a tap can end the wait early, then shows the friend list and listens for its state.
	/// </summary>
	IEnumerator AnimEndLevel()
    {
		float t = 0f;
		while (t < 1f) {
			yield return null;
			if (skipFinalAnimation)
            {
				break;
			}
			t += Time.deltaTime;
		}
		friendListArea.OnStatusChanged += OnAreaStatusChange;
		friendListArea.Show();
	}

    /// <summary>
    /// Runs when the friend list becomes On. The handler removes itself first, so the animation
    /// setup happens once. After the position animation, the completed dialog and the panel appear
    /// as soon as the cook is Off, waiting for it if it is still showing.
    /// </summary>
    void OnAreaStatusChange(Area areasender)
    {
        if (areasender.CurrentState == Area.State.On)
        {
            friendListArea.OnStatusChanged -= OnAreaStatusChange;
            friendListArea.OnAnimationEnded += delegate(
                FriendListArea.PositionResultChange animationResult
            )
            {
                if (tutorialKuchar.CurrentState != ScriptCook.State.Off)
                {
                    tutorialKuchar.OnStatusChanged += delegate(ScriptCook sender)
                    {
                        if (sender.CurrentState == ScriptCook.State.Off)
                        {
                            levelCompletedDialog.ShowDialog();
                            panel.ShowPanel();
                        }
                    };
                }
                else
                {
                    levelCompletedDialog.ShowDialog();
                    panel.ShowPanel();
                }

                // Cup plays the cup animation with celebration effects, NoCup plays it without
                // them, and None hides the cook.
                if (animationResult == FriendListArea.PositionResultChange.Cup)
                {
                    tutorialKuchar.StartCupAnimation(true);
                    confety.Play();
                    ScriptAudio.PlaySound(fireworkSound);
                    ScriptAudio.PlaySound(applauseSound);
                }
                else if (animationResult == FriendListArea.PositionResultChange.NoCup)
                {
                    tutorialKuchar.StartCupAnimation(false);
                }
                else if (animationResult == FriendListArea.PositionResultChange.None)
                {
                    tutorialKuchar.HideCook();
                }

            };
            // The position animation uses this session's score, and its end is reported through
            // OnAnimationEnded.
            friendListArea.StartChangePositionAnimation(levelController.ScoreBar.Score);
        }
    }

    /// <summary>
    /// Builds the rewards for a completed level. It collects every matching reward, sorts them by
    /// their value from GetRewardByType, highest first, and keeps three. Most blocks add at most
    /// one reward, but each eggplant kind can add TwoEggplantsOfSameKind, so that reward can appear
    /// up to three times.
    /// </summary>
    List<LevelCompletedDialog.RewardType> GetRewardList()
    {
        var rewardList = new List<LevelCompletedDialog.RewardType>();
        // The trophy and score-target rewards are only offered when the player is not already the
        // top player for this level.
        if (!PlayerData.IsTopPlayer(levelNumber))
        {
            Friend topFriend = PlayerData.GetTopPlayer(levelNumber);
            int lastResult = topFriend.GetScoreByLevel(levelNumber);
            if (FB.IsLoggedIn && levelController.ScoreBar.Score >= lastResult)
            {
                rewardList.Add(LevelCompletedDialog.RewardType.TheTrophyIsYours);
            }
            // scores holds one entry per level at index levelNumber - 1, so a count below
            // levelNumber means no stored score. Then reaching GetScoreTarget3 in this run adds
            // the reward. If the stored score already meets that target, nothing is added.
            if(PlayerData.scores.Count < levelNumber || PlayerData .scores[levelNumber - 1] < levelController.GetScoreTarget3())
            {
                if(levelController.ScoreBar.Score >= levelController.GetScoreTarget3())
                {
                    rewardList.Add(LevelCompletedDialog.RewardType.YouPassedPaolo);
                }
            }
        }

        // Share of non-bonus items cut. Example: 13 of 20 gives 0.65 and MoreThanSliced65; 12 of
        // 20 falls through to the mode-based reward. When TotalItems is 0, the first test is
        // already true, so the division is not reached.
        if (totalItemsCut >= levelController.TotalItems)
        {
            rewardList.Add(LevelCompletedDialog.RewardType.AllSliced);
        }
        else if ((float)totalItemsCut / levelController.TotalItems >= .65)
        {
            rewardList.Add(LevelCompletedDialog.RewardType.MoreThanSliced65);
        }
        else if (levelController.LevelMode == LevelController.ModeType.OrderByCount)
        {
            rewardList.Add(LevelCompletedDialog.RewardType.DeliciousPizzas);
        }
        else
        {
            rewardList.Add(LevelCompletedDialog.RewardType.YouPassedTheLevel);
        }

        // Tiers by the number of bonus-wave items: 35 or more, 25 or more, 15 or more, then any.
        // Without a wave, NoBonusWave is added except in Target mode.
        if (bonusIngredinetsCount >= 35)
        {
            rewardList.Add(LevelCompletedDialog.RewardType.BonusWaveMaster);
        }
        else if (bonusIngredinetsCount >= 25)
        {
            rewardList.Add(LevelCompletedDialog.RewardType.InBonusWave25);
        }
        else if (bonusIngredinetsCount >= 15)
        {
            rewardList.Add(LevelCompletedDialog.RewardType.InBonusWave15);
        }
        else if (bonusIngredinetsCount > 0)
        {
            rewardList.Add(LevelCompletedDialog.RewardType.TinyBonusWave);
        }
        else if (levelController.LevelMode != LevelController.ModeType.Target)
        {
            rewardList.Add(LevelCompletedDialog.RewardType.NoBonusWave);
        }

        if (levelController.LevelMode == LevelController.ModeType.OrderByCount)
        {
            if (wrongHits >= 3)
            {
                rewardList.Add(LevelCompletedDialog.RewardType.TrashMaster);
            }
            if (wrongHits == 0)
            {
                rewardList.Add(LevelCompletedDialog.RewardType.NoRottenFruitHit);
            }
        }

		// comboCount counts combos, not items. For example, 12 combos give MadeCombos10, and none
		// gives NoCombo.
		if (comboCount >= 30)
        {
            rewardList.Add(LevelCompletedDialog.RewardType.MadeCombos30);
        }
        else if (comboCount >= 25)
        {
            rewardList.Add(LevelCompletedDialog.RewardType.MadeCombos25);
        }
        else if (comboCount >= 20)
        {
            rewardList.Add(LevelCompletedDialog.RewardType.MadeCombos20);
        }
        else if (comboCount >= 15)
        {
            rewardList.Add(LevelCompletedDialog.RewardType.MadeCombos15);
        }
        else if (comboCount >= 10)
        {
            rewardList.Add(LevelCompletedDialog.RewardType.MadeCombos10);
		}
        else if (comboCount >= 5)
        {
            rewardList.Add(LevelCompletedDialog.RewardType.MadeCombos5);
        }
        else if (comboCount >= 1)
        {
            rewardList.Add(LevelCompletedDialog.RewardType.AfewGoodCombos);
        }
        else
        {
            rewardList.Add(LevelCompletedDialog.RewardType.NoCombo);
        }

        // maxCombo is the largest item count in a single combo; a best combo below 3 adds nothing
        // from this block.
        if (maxCombo >= 11)
        {
            rewardList.Add(LevelCompletedDialog.RewardType.ComboX11);
        }
        else if (maxCombo >= 10)
        {
            rewardList.Add(LevelCompletedDialog.RewardType.ComboX10);
        }
        else if (maxCombo >= 9)
        {
            rewardList.Add(LevelCompletedDialog.RewardType.ComboX9);
        }
        else if (maxCombo >= 8)
        {
            rewardList.Add(LevelCompletedDialog.RewardType.ComboX8);
        }
        else if (maxCombo >= 7)
        {
            rewardList.Add(LevelCompletedDialog.RewardType.ComboX7);
        }
        else if (maxCombo >= 6)
        {
            rewardList.Add(LevelCompletedDialog.RewardType.ComboX6);
        }
        else if (maxCombo >= 5)
        {
            rewardList.Add(LevelCompletedDialog.RewardType.ComboX5);
        }
        else if (maxCombo >= 4)
        {
            rewardList.Add(LevelCompletedDialog.RewardType.ComboX4);
        }
        else if (maxCombo >= 3)
        {
            rewardList.Add(LevelCompletedDialog.RewardType.ComboX3);
        }

        if (blitzEffect.ChainStartCount >= 3)
        {
            rewardList.Add(LevelCompletedDialog.RewardType.ChainStartedX3);
        }
        else if (blitzEffect.ChainStartCount > 0)
        {
            rewardList.Add(LevelCompletedDialog.RewardType.ComboChain);
        }

        // Any continue taken through the expired dialog's video counter earns VideoStar.
        if(((ExpiredDialog)expiredDialog).PlayOnVideoCounter > 0)
        {
            rewardList.Add(LevelCompletedDialog.RewardType.VideoStar);
        }

        if (burnedModelHit >= 10)
        {
            rewardList.Add(LevelCompletedDialog.RewardType.BurnedIngredientsHit10);
        }
        if (freezedModelHit >= 20)
        {
            rewardList.Add(LevelCompletedDialog.RewardType.IceCubesHit20);
        }
        else if (freezedModelHit >= 15)
        {
            rewardList.Add(LevelCompletedDialog.RewardType.IceCubesHit15);
        }

        // The money bag tiers are used only when the sword has the Money feature. With that
        // feature and no bags cut, NoMoneyBag is added.
        if (SwordController.GetSword().HasFeature(SwordController.Type.Money))                
        {
            if (moneyBagCount >= 5)
            {
                rewardList.Add(LevelCompletedDialog.RewardType.FiveMoneyBags);
            }
            else if (moneyBagCount >= 3)
            {
                rewardList.Add(LevelCompletedDialog.RewardType.ThreeMoneyBags);
            }
            else if (moneyBagCount >= 2)
            {
                rewardList.Add(LevelCompletedDialog.RewardType.TwoMoneyBags);
            }
            else if (moneyBagCount >= 1)
            {
                rewardList.Add(LevelCompletedDialog.RewardType.OneMoneyBag);
            }
            else
            {
                rewardList.Add(LevelCompletedDialog.RewardType.NoMoneyBag);
            }
        }

        // Chain tiers come from the highest chain level reached. At 6 or more, two extreme chains
        // give ExtremeChains2 instead of ExtremeChain.
        if (blitzEffect.MaxChain >= 6)
        {
            if (blitzEffect.ExtremeChainCount >= 2)
            {
                rewardList.Add(LevelCompletedDialog.RewardType.ExtremeChains2);
            }
            else
            {
                rewardList.Add(LevelCompletedDialog.RewardType.ExtremeChain);
            }
        }
        else if (blitzEffect.MaxChain >= 5)
        {
            rewardList.Add(LevelCompletedDialog.RewardType.UltraChain);
        }
        else if (blitzEffect.MaxChain >= 4)
        {
            rewardList.Add(LevelCompletedDialog.RewardType.GigaChain);
        }
        else if (blitzEffect.MaxChain >= 3)
        {
            rewardList.Add(LevelCompletedDialog.RewardType.MegaChain);
        }
        if(blitzEffect.ChainLostCounter >= 2)
        {
            rewardList.Add(LevelCompletedDialog.RewardType.ChainLoser);            
        }

        // NoBombHit needs at least one bomb in the level and a bombHits of 0. Hits absorbed by a
        // deflect also raise bombHits.
        if (levelController.BombCount > 0 && bombHits == 0)
        {
            rewardList.Add(LevelCompletedDialog.RewardType.NoBombHit);
        }
        // AllDeflectsUsed is added when the sword has the Deflect feature and BombDeflectCount has
        // reached 0.
        if(SwordController.GetSword().HasFeature(SwordController.Type.Deflect) && levelController.BombDeflectCount == 0)
        {
            rewardList.Add(LevelCompletedDialog.RewardType.AllDeflectsUsed);
        }

        if (FreezeFreedomDoubleAtOnce)
        {
            rewardList.Add(LevelCompletedDialog.RewardType.ThreeEggplantsAtOnce);
        }
        else if (FreezeDoubleAtOnce || FreezeFreedomAtOnce || FreedomDoubleAtOnce)
        {
            rewardList.Add(LevelCompletedDialog.RewardType.TwoEggplantsAtOnce);
        }

        if (freezeCount >= 3)
        {
            rewardList.Add(LevelCompletedDialog.RewardType.ThreeFreezes);
        }
        else if (freezeCount >= 2)
        {
            rewardList.Add(LevelCompletedDialog.RewardType.TwoEggplantsOfSameKind);
        }
        if (freedomCount >= 3)
        {
            rewardList.Add(LevelCompletedDialog.RewardType.ThreeFreedoms);
        }
        else if (freedomCount >= 2)
        {
            rewardList.Add(LevelCompletedDialog.RewardType.TwoEggplantsOfSameKind);
        }
        if (doubleCount >= 3)
        {
            rewardList.Add(LevelCompletedDialog.RewardType.ThreeDoubles);
        }
        else if (doubleCount >= 2)
        {
            rewardList.Add(LevelCompletedDialog.RewardType.TwoEggplantsOfSameKind);
        }
        // With one of each kind, AllThreeEggplants is added. With exactly two cut in total,
        // nothing is added, and with exactly one, OnlyOneBonusEggplant. With none cut,
        // NoBonusEggplant is added if the sword has the Freeze feature.
        if (freezeCount >= 1 && freedomCount >= 1 && doubleCount >= 1)
        {
            rewardList.Add(LevelCompletedDialog.RewardType.AllThreeEggplants);
        }
        else if (freezeCount + freedomCount + doubleCount == 2)
        {
            // nothing
        }
        else if (freezeCount + freedomCount + doubleCount == 1)
        {
            rewardList.Add(LevelCompletedDialog.RewardType.OnlyOneBonusEggplant);
        }
        else if(SwordController.GetSword().HasFeature(SwordController.Type.Freeze))
        {
            rewardList.Add(LevelCompletedDialog.RewardType.NoBonusEggplant);
        }

        if (pumpkinCount >= 4)
        {
            rewardList.Add(LevelCompletedDialog.RewardType.PumpkinBombs4);
        }

        // These two rewards also store their cut count as their value through SetRewardByType
        // before the sort, so a larger count ranks them higher.
        if(bonusIngredinetsCount > 0 && bonusIngredientsCut >= bonusIngredinetsCount)
        {
            rewardList.Add(LevelCompletedDialog.RewardType.WholeBonusWaveSliced);
            LevelCompletedDialog.SetRewardByType(LevelCompletedDialog.RewardType.WholeBonusWaveSliced, bonusIngredientsCut);
        }
        if (levelController.OliveCount > 0 && oliveCut >= levelController.OliveCount)
        {
            rewardList.Add(LevelCompletedDialog.RewardType.OliveKiller);
            LevelCompletedDialog.SetRewardByType(LevelCompletedDialog.RewardType.OliveKiller, oliveCut);
        }

        // The comparison subtracts a's value from b's, so higher values come first.
        rewardList.Sort(delegate(LevelCompletedDialog.RewardType a, LevelCompletedDialog.RewardType b)
        {
            return LevelCompletedDialog.GetRewardByType(b) - LevelCompletedDialog.GetRewardByType(a);
        });

        // add dummy items
        while (rewardList.Count < 3)
        {
            rewardList.Add(LevelCompletedDialog.RewardType.None);
        }

        // Keeps three rewards and treats ties at the cut evenly. The value at index 2 is the cut
        // line: everything above it is kept, everything below it is dropped, and rewards equal to
        // it are picked at random. Example: values 50, 40, 30, 30, 30, 10 give
        // lastGreaterThanIndex 2 and lastPopularityIndex 5, so the 10 is removed, and then two of
        // the three 30s at indices 2 to 4 are removed at random.
        int lastPopularity = LevelCompletedDialog.GetRewardByType(rewardList[2]);
        int lastGreaterThanIndex = 0;
        // Starts at Count, but the item at index 2 always equals lastPopularity, so the loop sets
        // it to at least 3.
        int lastPopularityIndex = rewardList.Count;
        for (int i = 0; i < rewardList.Count; i++)
        {
            if (LevelCompletedDialog.GetRewardByType(rewardList[i]) > lastPopularity)
            {
                lastGreaterThanIndex = i + 1;
            }
            else if (LevelCompletedDialog.GetRewardByType(rewardList[i]) < lastPopularity)
            {
                break;
            }
            else
            {
                lastPopularityIndex = i + 1;
            }
        }
        rewardList.RemoveRange(lastPopularityIndex, rewardList.Count - lastPopularityIndex);
        while (rewardList.Count > 3)
        {
            // Random.Range with int arguments excludes its upper bound, so only items from
            // lastGreaterThanIndex to the end can be removed.
            rewardList.RemoveAt(UnityEngine.Random.Range(lastGreaterThanIndex, rewardList.Count));
        }
        return rewardList;
    }

    /// <summary>
    /// Only Order mode reports a share, taken from the order bar; every other mode reports 0. The
    /// value goes to the analytics calls.
    /// </summary>
    private float GetPercOfIssue()
    {
        switch (levelController.LevelMode)
        {
            case LevelController.ModeType.Ingredients:
                return 0f;
            case LevelController.ModeType.Time:
            case LevelController.ModeType.Lives:
                return 0f;
            case LevelController.ModeType.Energy:
                return 0f;
            case LevelController.ModeType.Order:
                return levelController.OrderBar.GetPercOfIssue();
            default:
                return 0f;
        }

    }

    IEnumerator Start()
    {
        // Desktop and web player builds count as mouse platforms; any other platform is treated as
        // touch only.
        bMousePresent = Application.platform == RuntimePlatform.WindowsPlayer ||
            Application.platform == RuntimePlatform.WindowsEditor ||
            Application.platform == RuntimePlatform.OSXPlayer ||
            Application.platform == RuntimePlatform.OSXEditor ||
            Application.platform == RuntimePlatform.LinuxPlayer ||
            Application.platform == RuntimePlatform.WindowsWebPlayer ||
            Application.platform == RuntimePlatform.OSXWebPlayer;

        bKeyboardPresent = bMousePresent;

        bTouchesPresent = !bMousePresent;

        // The start sound and music begin before the one-frame wait.
        ScriptAudio.PlaySound(StartGameSound);
        ScriptAudio.PlayMusic(music);

        // The dialogs stay active during the first frame and are deactivated after it, so they are
        // hidden before the start animation.
        yield return null;
        popupDialog.gameObject.SetActive(false);
        levelCompletedDialog.gameObject.SetActive(false);
        levelFailedDialog.gameObject.SetActive(false);
        expiredDialog.gameObject.SetActive(false);
        friendListArea.gameObject.SetActive(false);
        panel.gameObject.SetActive(false);
        pauseDialog.gameObject.SetActive(false);

		// On the first play of level 1, blades start disabled; TutorialController1 enables them
		// when it shows the tutorial item.
		if (levelNumber == PlayerData.currentLevel && levelNumber == 1) {
			disableBlades = true;
		}

		ShowStartAnimation();
		// The pause button stays unclickable until ShowGoAnimation enables its collider.
		pauseButton.GetComponent<Collider>().enabled = false;
	}

    /// <summary>
    /// When the app goes to the background, the game pauses itself unless VideoButton.VideoOnScreen
    /// or HZOnScreen is set, a dialog is already open, or the cook is showing.
    /// </summary>
    void OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus && !VideoButton.VideoOnScreen && !HZOnScreen)
        {
            Dialog activeDialog = Dialog.GetActiveDialog();
            if (activeDialog == null && !tutorialKuchar.gameObject.activeSelf)
            {
                Pause();
            }
        }
    }

    /// <summary>
    /// Shows the bar that fits the level mode, and continues to OnStartAnimationFinished when that
    /// bar's show animation ends.
    /// </summary>
    private void ShowStartAnimation()
    {
        switch(levelController.LevelMode)
        {
            case LevelController.ModeType.Time:
                break;
            case LevelController.ModeType.Count:
                levelController.ScoreBar.Show(OnStartAnimationFinished);
                break;
            case LevelController.ModeType.Target:
                levelController.ScoreBar.Show(OnStartAnimationFinished);
                break;
            case LevelController.ModeType.Energy:
                break;
            case LevelController.ModeType.Lives:
            case LevelController.ModeType.LivesByCount:
                levelController.Lifebar.Show(OnStartAnimationFinished);
                break;
            case LevelController.ModeType.Order:
            case LevelController.ModeType.OrderByCount:
                levelController.OrderBar.Show(OnStartAnimationFinished);
                break;
            case LevelController.ModeType.Ingredients:
                break;
        }
    }

    /// <summary>
    /// Looks for tutorial entries for this level when it is the player's current level. Each match
    /// adds a bubble to the cook, and the last match's Init sets the cook's type and position. The
    /// go text follows once the cook is Off, or at once if there is no tutorial.
    /// </summary>
    void OnStartAnimationFinished()
    {
        bool tutorial = false;
        foreach (Tutorial tutor in TutorialController.tutorialGame)
        {
            if (levelNumber == tutor.Level && PlayerData.currentLevel == levelNumber)
            {
                tutorialKuchar.Init(tutor.CookType, tutor.PosX, tutor.Flip);
                tutorialKuchar.AddBubble(tutor.Text, tutor.icons);
                tutorial = true;
            }
        }
        if (tutorial)
        {
            tutorialKuchar.ShowCook(delegate(ScriptCook sender)
            {
                if (sender.CurrentState == ScriptCook.State.Off)
                {
                    ShowGoAnimation();
                }
            });
        }
        else
        {
            ShowGoAnimation();
        }
    }

    /// <summary>
    /// The go text starts play: when it reaches Hided, the controller resumes and the tutorial
    /// coroutine starts.
    /// </summary>
    private void ShowGoAnimation()
    {
        ScriptText goText = (ScriptText)Instantiate(goTextPrefab);
        goText.OnStateChanged += OnGoTextStatusChanged;
        pauseButton.GetComponent<Collider>().enabled = true;
    }

    void OnGoTextStatusChanged(ScriptText sender)
    {
        if (sender.CurrentState == ScriptText.State.Hided)
        {
            levelController.Resume();
            StartCoroutine(TutorialController1());
        }
    }

    /// <summary>
    /// Each frame polls the enabled input modes, handles Escape and sets Time.timeScale from the
    /// bonus effects.
    /// </summary>
    void Update()
    {
        if (bKeyboardPresent) HandleKeyboard();
        if (bMousePresent) HandleMouse();
        if (bTouchesPresent) HandleTouches();

        // With no dialog open, Escape closes the cook unless it is the Trash type, otherwise
        // closes an open sword panel, otherwise pauses while the level is still running. With a
        // dialog open, it skips the completed dialog's final animation if that is running, or else
        // presses the dialog's close.
        if (!HZOnScreen && !VideoButton.VideoOnScreen && Input.GetKeyDown(KeyCode.Escape))
        {
            Dialog activeDialog = Dialog.GetActiveDialog();
            if (activeDialog == null)
            {
                if (tutorialKuchar.gameObject.activeSelf && tutorialKuchar.CookType != ScriptCook.Type.Trash)
                {
                    tutorialKuchar.HideCook();
                }
                else
                {
                    SwordPanel swordPanel = FindObjectOfType<SwordPanel>();
                    if (swordPanel != null)
                    {
                        swordPanel.Hide();
                    }
                    else if (!levelController.isLevelFinished)
                    {
                        Pause();
                    }
                }
            }
            else
            {
                if (((LevelCompletedDialog)levelCompletedDialog).isFinalAnim)
                {
                    skipFinalAnimation = true;
                    ((LevelCompletedDialog)levelCompletedDialog).SkipAnimation();
                }
                else
                {
                    activeDialog.OnClosePressed();
                }
            }
        }

        // While the pause dialog is shown, the time scale is left alone. Otherwise the freeze
        // effect's TimeScale is the base, and the blitz effect's DeltaTimescale is added only
        // while the freeze effect is not active.
        if (!pauseDialog.gameObject.activeSelf)
        {
            if (levelController.bonusFreezeEffect.gameObject.activeSelf)
            {
                Time.timeScale = levelController.bonusFreezeEffect.TimeScale;
            }
            else
            {
                Time.timeScale = levelController.bonusFreezeEffect.TimeScale + blitzEffect.DeltaTimescale;
            }
        }
    }

    /// <summary>
    /// Pauses bomb sounds, shows the pause dialog and stops blades; OnPauseDialogHide undoes this
    /// on Close.
    /// </summary>
    void Pause()
    {
        foreach (ScriptModel item in LevelController.ActiveItems)
        {
            if (item.isBomb)
            {
                item.GetComponent<AudioSource>().Pause();
            }
        }
        pauseDialog.ShowDialog();
        pauseButton.Hide();
        disableBlades = true;
    }

    void HandleKeyboard()
    {
    }

    /// <summary>
    /// Shared gate for new blades and for strokes in progress; a running BladeController ends its
    /// stroke on the next frame that sees it set.
    /// </summary>
    private bool disableBlades = false;

    /// <summary>
    /// A left-button press skips the final result animation if it is running, and starts a blade
    /// stroke unless blades are disabled.
    /// </summary>
    void HandleMouse()
    {
        if (Input.GetMouseButtonDown(0))
        {
            if (((LevelCompletedDialog)levelCompletedDialog).isFinalAnim)
            {
                skipFinalAnimation = true;
                ((LevelCompletedDialog)levelCompletedDialog).SkipAnimation();
            }
            if (!disableBlades)
            {
                StartCoroutine(BladeController());
            }
        }
    }

    /// <summary>
    /// Each touch that begins this frame gets its own blade coroutine, so several fingers can cut
    /// at once.
    /// </summary>
    void HandleTouches()
    {
        for (int i = 0; i < Input.touchCount; i++)
        {
            Touch touch = Input.GetTouch(i);

            if (touch.phase == TouchPhase.Began)
            {
                if (((LevelCompletedDialog)levelCompletedDialog).isFinalAnim)
                {
                    skipFinalAnimation = true;
                    ((LevelCompletedDialog)levelCompletedDialog).SkipAnimation();
                }
                if (!disableBlades)
                {
                    StartCoroutine(BladeController(touch));
                }
            }
        }
    }

    /// <summary>
    /// Drags one blade for as long as the left button is held. The position is 10 units along the
    /// camera ray through the cursor. The stroke ends on release, when disableBlades is set or when
    /// the blade reports isInterrupted. The blade then stops emitting and is destroyed one second
    /// later.
    /// </summary>
    IEnumerator BladeController()
    {
        Vector3 position = Camera.main.ScreenPointToRay(Input.mousePosition).GetPoint(10f);

        ScriptBlade blade_script = (ScriptBlade)Instantiate(bladePrefab, position, Quaternion.identity);
        blade_script.OnCombo += OnCombo;
		blade_script.OnModelHit += OnModelHit;
        blade_script.OnFeatureHit += OnFeatureHit;

        do
        {
            // The first move comes one frame after the blade is created at the press position.
            yield return null;

			position = Camera.main.ScreenPointToRay(Input.mousePosition).GetPoint(10f);
			blade_script.MoveTo(position);

            if (disableBlades)
            {
                break;
            }

            if (blade_script.isInterrupted)
            {
                break;
            }
        }
        while (Input.GetMouseButton(0));

        blade_script.DisableAllEmissions();
        Destroy(blade_script.gameObject, 1.0f);
    }

    /// <summary>
    /// Same stroke logic for one finger, tracked by fingerId because Touch is a struct copy that
    /// does not update by itself. Each frame the matching touch is looked up again, and if that
    /// finger is no longer listed, the stroke ends.
    /// </summary>
    IEnumerator BladeController(Touch pTouch)
    {
		Vector3 position = Camera.main.ScreenPointToRay(pTouch.position).GetPoint(10f);

		ScriptBlade blade_script = (ScriptBlade)Instantiate(bladePrefab, position, Quaternion.identity);
		blade_script.OnCombo += OnCombo;
		blade_script.OnModelHit += OnModelHit;
        blade_script.OnFeatureHit += OnFeatureHit;

		do
		{
			yield return null;

			bool bBreak = true;
			foreach (Touch touch in Input.touches)
			{
				if (touch.fingerId == pTouch.fingerId)
				{
					bBreak = false;
					pTouch = touch;
					break;
				}
			}
			if (bBreak)
			{
				break;
			}

			position = Camera.main.ScreenPointToRay(pTouch.position).GetPoint(10f);
			blade_script.MoveTo(position);

			if (disableBlades)
			{
				break;
			}

            if (blade_script.isInterrupted)
            {
				break;
			}
		}
		while (pTouch.phase != TouchPhase.Ended && pTouch.phase != TouchPhase.Canceled);


		blade_script.DisableAllEmissions();

        Destroy(blade_script.gameObject, 1.0f);
    }

    /// <summary>
    /// Applies one blade hit. A bomb either uses a deflect or ends the game. Burned and frozen
    /// models are only counted, and balloons do nothing. A fruit hit while an order is open counts
    /// as a wrong hit. Other models give score and apply their bonus type, and pumpkins call this
    /// method again for each item they cut.
    /// </summary>
    void OnModelHit(ScriptBlade sender, ScriptModel modelScript)
    {
        if (modelScript.isBomb)
        {
            VibrationManager.Vibrate(200);
            bombHits++;

            if (levelController.BombDeflectCount > 0)
            {
                // The pre-decrement shows the deflects left after this hit; for example, 2
                // deflects show 1.
                textController.CreateDeflectText(modelScript.transform.position, --levelController.BombDeflectCount);
            }
            else
            {
                // The double effect is switched off directly, while freeze and freedom are ended
                // through Finish.
                levelController.bonusDoubleEffect.gameObject.SetActive(false);
                levelController.bonusFreezeEffect.Finish();
                levelController.bonusFreedomEffect.Finish();
				blitzEffect.Break();
				levelController.GameOver(LevelController.GameOverType.BombCut);
                ScriptScreenFlash flash = (ScriptScreenFlash)Instantiate(screenFlashPrefab);
                flash.Flash(Color.white, 0.17f, 0.6f, null);
                cameraShake.Shake(20f, 0.6f);
				levelController.Background.Disperse(0f, 0.6f);
				levelController.ClearItems();
			}
        }
        else if (modelScript.isBurned)
        {
            burnedModelHit++;
        }
        else if (modelScript.isFreezed)
        {
            freezedModelHit++;
        }
        else if(modelScript.ItemType == FormationItem.ItemType.Balloon)
        {
            // do nothing
        }
        else if (modelScript.isFruit)
        {
			// A wrong hit counts only while some order is open and the current one is not done. It
			// pauses and clears the screen; after the flash, OrderByCount takes the item into the
			// order and resets it before resuming. The true flag is passed only on levels 5 and 6.
			if (!levelController.OrderBar.isCompletedAll && !levelController.OrderBar.CurrentOrder.isCompleted)
            {
                VibrationManager.Vibrate(200);
                wrongHits++;
                levelController.Pause();
				levelController.ClearItems();
                ScriptScreenFlash flash = (ScriptScreenFlash)Instantiate(screenFlashPrefab);
                flash.Flash(Color.white, 0.17f, 0.6f, delegate()
                {
					if (levelController.LevelMode == LevelController.ModeType.OrderByCount && !levelController.OrderBar.CurrentOrder.isCompleted)
					{
						levelController.OrderBar.TakeIn(modelScript.ItemType);
						levelController.OrderBar.ResetOrder(delegate ()
						{
							levelController.Resume();
						}, levelNumber == 5 || levelNumber == 6);

					}
					else
					{
						levelController.Resume();
					}
				});
			}
        }
        else
        {
            switch (modelScript.BonusType)
            {
                case FormationItem.BonusType.DragonEgg:
					levelController.ThrowSpringWave();
					break;
                case FormationItem.BonusType.MoneyBag:
                    moneyBagCount++;
					if (SwordController.GetSword().HasFeature(SwordController.Type.Money, levelController.LevelNumber))
                    {
                        
                        // The coin amount comes from the sword's Money feature and is added to the
                        // player's money at once.
                        int money = SwordController.GetSword().GetFeature(SwordController.Type.Money).GetIntValue(-1);
						PlayerData.AddMoney(money);
						textController.CreateCoinsText(modelScript.transform.position, money);
					}
					break;
                case FormationItem.BonusType.Pumpkin:
                    // A pumpkin cuts every sliceable item on screen that is not a bomb, a fruit or
                    // a balloon. In OrderByCount mode, items outside the orders are spared unless
                    // they are bonuses. Each cut item other than a pumpkin goes through OnModelHit
                    // for its own score and bonus. More than two cuts count as a combo; for
                    // example, 4 cut items call OnCombo with 4.
                    int count = 0;
                    pumpkinCount++;
                    for (int i = 0; i < LevelController.ActiveItems.Count; i++) 
                    {
                        ScriptModel item = LevelController.ActiveItems[i]; 
                        if (item != null 
                            && !item.isBomb 
                            && !item.isFruit
                            && item.ItemType != FormationItem.ItemType.Balloon
                            && item.canSlice
                        )
                        {
                            if(levelController.LevelMode == LevelController.ModeType.OrderByCount && !levelController.OrderBar.Contain(item.ItemType) && !item.isBonus)
                            {
                                // do nothing
                            }
                            else
                            {
                                item.Cut(Vector3.zero, 0);
                                if (item.BonusType != FormationItem.BonusType.Pumpkin)
                                {
                                    OnModelHit(sender, item);
                                }
                                count++;
                            }
                        }
                    }
                    if (count > 2)
                    {
                        OnCombo(modelScript.transform.position, count);
                    }
                    break;
                case FormationItem.BonusType.Freeze:
                    // Each bonus type sets the blade type, starts its effect and records which
                    // other effects are already active, for the at-once rewards. The last bonus
                    // cut owns the blade type.
                    freezeCount++;
                    ScriptBlade.DefaultType = ScriptBlade.BladeType.Freeze;
                    levelController.StartBonusFreeze();
                    if (levelController.bonusDoubleEffect.gameObject.activeSelf)
                    {
                        FreezeDoubleAtOnce = true;
                    }
                    if (levelController.bonusFreedomEffect.gameObject.activeSelf)
                    {
                        FreezeFreedomAtOnce = true;
                    }
                    if (levelController.bonusDoubleEffect.gameObject.activeSelf && levelController.bonusFreedomEffect.gameObject.activeSelf)
                    {
                        FreezeFreedomDoubleAtOnce = true;
                    }
                    break;
                case FormationItem.BonusType.Freedom:
                    freedomCount++;
                    ScriptBlade.DefaultType = ScriptBlade.BladeType.Freedom;
                    levelController.StartBonusFreedom();
                    if (levelController.bonusDoubleEffect.gameObject.activeSelf)
                    {
                        FreedomDoubleAtOnce = true;
                    }
                    if (levelController.bonusFreezeEffect.gameObject.activeSelf)
                    {
                        FreezeFreedomAtOnce = true;
                    }
                    if (levelController.bonusDoubleEffect.gameObject.activeSelf && levelController.bonusFreezeEffect.gameObject.activeSelf)
                    {
                        FreezeFreedomDoubleAtOnce = true;
                    }
                    break;
                case FormationItem.BonusType.Double:
                    doubleCount++;
                    ScriptBlade.DefaultType = ScriptBlade.BladeType.Double;
                    levelController.StartBonusDouble();
                    if (levelController.bonusFreezeEffect.gameObject.activeSelf)
                    {
                        FreezeDoubleAtOnce = true;
                    }
                    if (levelController.bonusFreedomEffect.gameObject.activeSelf)
                    {
                        FreedomDoubleAtOnce = true;
                    }
                    if (levelController.bonusFreedomEffect.gameObject.activeSelf && levelController.bonusFreezeEffect.gameObject.activeSelf)
                    {
                        FreezeFreedomDoubleAtOnce = true;
                    }
                    break;
            }

            // Every model that reaches here adds ScorePerItem. During the frenzy it also counts as
            // bonus score. During the double effect it is added to the double effect's score and,
            // during the frenzy, to BonusScore once more.
            levelController.ScoreBar.Score += ScriptScorebar.ScorePerItem;

            if (levelController.bonusFrenzyEffect.gameObject.activeSelf)
            {
                bonusIngredientsCut ++;
                levelController.ScoreBar.BonusScore += ScriptScorebar.ScorePerItem;
            }

            if (levelController.bonusDoubleEffect.gameObject.activeSelf)
            {
                levelController.bonusDoubleEffect.Score += ScriptScorebar.ScorePerItem;
                if (levelController.bonusFrenzyEffect.gameObject.activeSelf)
                {
                    levelController.ScoreBar.BonusScore += ScriptScorebar.ScorePerItem;
                }
            }

            // Bonus models are not taken into orders and do not count toward the sliced totals.
            if (!modelScript.isBonus)
            {
				levelController.OrderBar.TakeIn(modelScript.ItemType);
				if (modelScript.ItemType == FormationItem.ItemType.Oliva)
				{
					oliveCut++;
				}
                totalItemsCut++;
			}

            // A critical hit starts a delayed flash and score at the model's position, with the
            // blade's z and rotation.
            if (modelScript.isCritical)
            {
                criticalCount++;
                StartCoroutine(AnimCritical(new Vector3(modelScript.transform.position.x, modelScript.transform.position.y, sender.transform.position.z), 
                    Quaternion.Euler(0, 0, sender.transform.rotation.eulerAngles.z)));
            }
        }
    }

    /// <summary>
    /// After 0.06 seconds, plays the sound, shows the flash and adds the critical score: the
    /// sword's Critical feature value if it has one, otherwise 7.
    /// </summary>
    IEnumerator AnimCritical(Vector3 position, Quaternion rotation)
    {
        yield return new WaitForSeconds(0.06f);
        ScriptAudio.PlaySound(CriticalSound);        
        int scorePerScritical = SwordController.GetSword().HasFeature(SwordController.Type.Critical) ? 
            SwordController.GetSword().GetFeature(SwordController.Type.Critical).GetIntValue(-1) : 7;
        Instantiate(criticalFlash, position, rotation);
        textController.CreateCriticalText(position, scorePerScritical);
        AddScore(scorePerScritical);
    }

    void OnCombo(ScriptBlade sender)
    {
        OnCombo(sender.LastCutPosition, sender.ItemsInCombo);
    }

    /// <summary>
    /// Records the combo, adds its items to the blitz chain and scores it. Example: 4 items with
    /// ScorePerItem 10 and a Combo feature worth 5 show 40 and 5 and add 45. Only a combo of
    /// exactly 5 items raises combo5Count.
    /// </summary>
    void OnCombo(Vector3 CutPosition, int ItemsInCombo)
    {
		comboCount ++;
		if (ItemsInCombo == 5) {
			combo5Count ++;
		}
		if (ItemsInCombo > maxCombo)
        {
			maxCombo = ItemsInCombo;
		}

        blitzEffect.ItemsInChain += ItemsInCombo;
        int featureScore = 0;
        if(SwordController.GetSword().HasFeature(SwordController.Type.Combo, levelController.LevelNumber))
        {
            featureScore = SwordController.GetSword().GetFeature(SwordController.Type.Combo).GetIntValue(-1);            
        }
        textController.CreateComboText(
            CutPosition,
            ItemsInCombo * ScriptScorebar.ScorePerItem,
            featureScore
        );

        AddScore(ItemsInCombo * ScriptScorebar.ScorePerItem + featureScore);
    }

    /// <summary>
    /// Each chain level above 0 shows a text keyed "Game.ComboChain" plus the level and gives the
    /// level times 50 points; level 3 gives "Game.ComboChain3" and 150.
    /// </summary>
    void OnChainLevelChanged(ScriptBlitzEffect sender)
    {
        if(sender.Level > 0)
        {
            ScriptChainText comboChain = 
                (ScriptChainText)Instantiate(chainTextPrefab, new Vector3(0f, 0f, -250f), Quaternion.identity);
            comboChain.LocalizedKey = "Game.ComboChain" + sender.Level;
            comboChain.scoreBonus = sender.Level * 50;
            AddScore(sender.Level * 50);
        }
    }

    void OnFeatureHit(ScriptBlade sender, ScriptFeature featureScript)
    {
    }

    /// <summary>
    /// Shared score path for combos, criticals and chains. Example with the frenzy and the double
    /// effect both active and 10 points: Score +10, double effect score +10, BonusScore +20.
    /// </summary>
    void AddScore(int score)
    {
        levelController.ScoreBar.Score += score;
        if (levelController.bonusFrenzyEffect.gameObject.activeSelf)
        {
            levelController.ScoreBar.BonusScore += score;
        }
        if (levelController.bonusDoubleEffect.gameObject.activeSelf)
        {
            levelController.bonusDoubleEffect.Score += score;
            if (levelController.bonusFrenzyEffect.gameObject.activeSelf)
            {
                levelController.ScoreBar.BonusScore += score;
            }
        }
    }

    /// <summary>
    /// Tutorials that run once play has started, only when this level is the player's current
    /// level: slicing on level 1, the double bonus on the level after the sword's Double unlock
    /// level, and a text on level 8.
    /// </summary>
    IEnumerator TutorialController1()
    {
        if(levelNumber == PlayerData.currentLevel)
        {
            if (levelNumber == 1)
            {
                yield return new WaitForSeconds(0.5f);
                if (LevelController.ActiveItems.Count > 0)
                {
                    // The tutorial item scores nothing because ScorePerItem is 0. The 10 points
                    // are added by hand after the star animation, and ScorePerItem is then set
                    // back to 10.
                    levelController.ScoreBar.EnableStarAnim = true;
                    ScriptScorebar.ScorePerItem = 0;
                    disableBlades = false;
                    levelController.Pause();
                    foreach (ScriptModel model in LevelController.ActiveItems)
                    {
                        // Items are made kinematic so that they stay in place while the hand
                        // points at the first one.
                        model.GetComponent<Rigidbody>().isKinematic = true;
                    }
                    Vector3 modelPositon = LevelController.ActiveItems[0].transform.position;

                    popupDialog.Text = LanguageManager.Instance.GetTextValue("Game.Tutorial1");
                    popupDialog.TimeToHide = 0;
                    popupDialog.ShowDialog();

                    ScriptTutorialHand tutorialHand = 
                        (ScriptTutorialHand)Instantiate(tutorialHandPrefab, LevelController.ActiveItems[0].transform.position, Quaternion.identity);
                    // Waits until the player has cut every item on screen.
                    while(LevelController.ActiveItems.Count > 0)
                    {
                        yield return null;
                    }
                    Destroy(tutorialHand.gameObject);

                    CoinsScript Anim = (CoinsScript)Instantiate(CoinsAnimPrefab, modelPositon, Quaternion.identity);
                    Anim.Init(CoinsScript.Type.Stars, true, levelController.ScoreBar.TargetSpritePosition, 12);
                    popupDialog.CloseDialog();
                    yield return new WaitForSeconds(.9f);
                    levelController.ScoreBar.Score += 10;
                    yield return new WaitForSeconds(.6f);
                    levelController.ScoreBar.EnableStarAnim = false;
                    ScriptScorebar.ScorePerItem = 10;
                    tutorialKuchar.Init(ScriptCook.Type.RukaHore, 250f, false);
                    tutorialKuchar.AddBubble(LanguageManager.Instance.GetTextValue("TutorialSliceMore"), null);
                    tutorialKuchar.ShowCook(delegate(ScriptCook sender)
                    {
                        if(sender.CurrentState == ScriptCook.State.Off)
                        {
                            levelController.Resume();
                        }
                    });
                }
            }
            else if (SwordController.GetSword().HasFeature(SwordController.Type.Double, levelController.LevelNumber) 
                && levelNumber == (SwordController.GetSword().GetFeature(SwordController.Type.Double).UnlockLevel + 1) )
            {
                ScriptModel bonusModel = null;
                // Polls each frame until a Double bonus item appears among the active items.
                while(true)
                {
                    foreach(ScriptModel model in LevelController.ActiveItems)
                    {
                        if(model.BonusType == FormationItem.BonusType.Double)
                        {
                            bonusModel = model;
                            break;
                        }
                    }
                    if(bonusModel != null)
                    {
                        break;
                    }
                    yield return null;
                }
                // The bonus is made uncuttable during the 1.3-second wait. Afterwards only it gets
                // its collider back, so nothing else can be cut.
                bonusModel.SetColliderActive(false);
                levelController.Pause();
                yield return new WaitForSeconds(1.3f);
                foreach (ScriptModel model in LevelController.ActiveItems)
                {
                    model.GetComponent<Rigidbody>().isKinematic = true;
                    if (model.BonusType != FormationItem.BonusType.Double)
                        model.SetColliderActive(false);
                }

                popupDialog.Text = LanguageManager.Instance.GetTextValue("Game.Tutorial2");
                popupDialog.TimeToHide = 0;
                popupDialog.ShowDialog();
                bonusModel.SetColliderActive(true);
                ScriptTutorialHand tutorialHand = (ScriptTutorialHand)Instantiate(tutorialHandPrefab, bonusModel.transform.position, Quaternion.identity);
                // A destroyed Unity object compares equal to null, so this waits until the bonus
                // model has been destroyed.
                while(bonusModel != null)
                {
                    yield return null;
                }

                Destroy(tutorialHand.gameObject);
                // Restores physics and colliders on all items before play resumes.
                foreach (ScriptModel model in LevelController.ActiveItems)
                {
                    model.GetComponent<Rigidbody>().isKinematic = false;
                    model.SetColliderActive(true);
                }
                popupDialog.CloseDialog();
                yield return new WaitForSeconds(0.5f);
                levelController.Resume();
            }
            else if (levelNumber == 8)
            {
                // On level 8 the hint appears 5.3 seconds into play and closes 3 seconds later,
                // and play is not paused.
                yield return new WaitForSeconds(5.3f);
                popupDialog.Text = LanguageManager.Instance.GetTextValue("TutorialGame.DontSlice2");                
                popupDialog.TimeToHide = 0;
                popupDialog.ShowDialog();
                yield return new WaitForSeconds(3f);
                popupDialog.CloseDialog();
            }
        }
    }
}
