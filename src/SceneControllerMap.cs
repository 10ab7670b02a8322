/*
 * Runs the level-map scene. On start it places the player token and any friends' avatars on
 * waypoints, scrolls the map and picks which buttons, dialog or tutorial step comes next. Dialogs
 * and panels report state changes through events subscribed in OnEnable. Most handlers hide the
 * map buttons when a dialog starts sliding on and show them again once it is Off. After a level, a
 * chain of coroutines runs: NextLevel closes the finished box in StarParticleAnim, then starts a
 * tutorial step or MovePlayerToWayPoint, which walks the token to the next box or to a gate.
 * InputBlocker stays active during these animations, and Update ignores Escape while it is.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SceneControllerMap : MonoBehaviour
{
	[SerializeField]
	private GameObject Player;

	[SerializeField]
	private GameObject FriendOnMap;

	[SerializeField]
	private tk2dUIScrollableArea ScrollMap;

	[SerializeField]
	private WayPointsController WayPointsControllerScript;

	[SerializeField]
	private TutorialScript Tutorial;

	/// <summary>
	/// Active while moves, box animations and the flag animation run. Update checks activeSelf so
	/// that Escape does nothing during them.
	/// </summary>
	[SerializeField]
	private GameObject InputBlocker;

	[SerializeField]
	private EasyFontTextMesh textMoreLevels;

	[SerializeField]
	private AudioClip[] soundStarBoom;

	[SerializeField]
	private AudioClip BoxOpen;

	[SerializeField]
	private AudioClip BoxClose;

	[SerializeField]
	private AudioClip MusicMenu;

	[SerializeField]
	private AudioClip SoundCup;

	[SerializeField]
	private ScriptMenuButton ButtonSettings;

	[SerializeField]
	private ScriptMessage ButtonMessage;

	[SerializeField]
	private SmallMapButton ButtonLeaderboard;

	[SerializeField]
	private SmallMapButton ButtonSwords;

	[SerializeField]
	private ScriptAchivements ButtonAchievements;

	[SerializeField]
	private ScriptPizzaMenuButton ButtonPizzaMenu;

	[SerializeField]
	private ScriptMenuBar MenuBar;

	[SerializeField]
	private CoinsScript CoinsAnimPrefab;

	[SerializeField]
	private PanelArea PanelGoldLives;

	[SerializeField]
	private LeaderboardCountryPanel PanelLeaderboardCountry;

	[SerializeField]
	private SwordPanel PanelSword;

	[SerializeField]
	private GooglePlayErrorDialog DialogGooglePlay;

	[SerializeField]
	private PlayDialog DialogPlay;

	[SerializeField]
	private NoLivesDialog DialogNoLives;

	[SerializeField]
	private BuyDialog DialogBuy;

	[SerializeField]
	private UnlockDialog DialogUnlock;

	[SerializeField]
	private MessageDialog DialogMessage;

	[SerializeField]
	private SendLivesDialog DialogSendLives;

	[SerializeField]
	private AskDialog DialogAsk;

	[SerializeField]
	private InfoLevelDialog DialogInfoLevel;

	[SerializeField]
	private NewFeatureDialog DialogNewFeature;

	[SerializeField]
	private FBConnectDialog DialogFacebookReward;

	[SerializeField]
	private FacebookDialog DialogFacebook;

	[SerializeField]
	private PizzaMenuDialog DialogPizzaMenu;

	[SerializeField]
	private RateDialog DialogRate;

	[SerializeField]
	public ScriptCook Kuchar;

	public static int PizzaRewardNotifySeconds;

	/// <summary>
	/// Stored from NewFeatureDialog while that dialog slides off. It is handed to PanelSword only
	/// later, once the dialog reaches Off, which is why it is kept in a field.
	/// </summary>
	private SwordFeature unlockedFeature;

	/// <summary>
	/// Set on the first SetPlayerPos call made while logged in to Facebook. SetFriendOnMap
	/// instantiates a new avatar per friend on every call, so a second run would stack duplicates.
	/// </summary>
	private bool friendsOnMap;

	/// <summary>
	/// ScrollMapTo subtracts from the current scroll Value rather than setting it. That makes the 1
	/// set here the baseline for the first SetPlayerPos in Start.
	/// </summary>
	private void Awake()
	{
		if (FB.IsLoggedIn)
		{
			setPlayerAvatar();
		}
		ScrollMap.Value = 1f;
	}

	/// <summary>
	/// Handlers named ...Hide receive every state change of their dialog, not only hiding, and each
	/// one checks CurrentState itself. OnDisable removes the same set.
	/// </summary>
	private void OnEnable()
	{
		DialogPlay.OnStatusChanged += OnPlayDialogHide;
		DialogNoLives.OnStatusChanged += OnNoLivesDialogHide;
		DialogBuy.OnStatusChanged += OnBuyDialogHide;
		DialogUnlock.OnStatusChanged += OnUnlockDialogHide;
		DialogSendLives.OnStatusChanged += OnSendLivesDialogHide;
		DialogAsk.OnStatusChanged += OnAskDialogHide;
		DialogMessage.OnStatusChanged += OnMessageDialogHide;
		DialogNewFeature.OnStatusChanged += OnBoosterDialogHide;
		DialogFacebookReward.OnStatusChanged += OnFacebookRewardDialogHide;
		DialogFacebook.OnStatusChanged += OnFacebookDialogHide;
		DialogPizzaMenu.OnStatusChanged += OnPizzaMenuDialogHide;
		DialogRate.OnStatusChanged += OnRateDialogHide;
		PanelLeaderboardCountry.OnStatusChanged += OnLeaderboardPanelHide;
		PanelGoldLives.OnButtonClick += OnPanelGoldLivesButtonClick;
		PanelSword.OnStatusChanged += OnPanelSwordStateChange;
		Tutorial.Cook.OnStatusChanged += OnCookStateChanged;
	}

	private void OnDisable()
	{
		DialogPlay.OnStatusChanged -= OnPlayDialogHide;
		DialogNoLives.OnStatusChanged -= OnNoLivesDialogHide;
		DialogBuy.OnStatusChanged -= OnBuyDialogHide;
		DialogUnlock.OnStatusChanged -= OnUnlockDialogHide;
		DialogSendLives.OnStatusChanged -= OnSendLivesDialogHide;
		DialogAsk.OnStatusChanged -= OnAskDialogHide;
		DialogMessage.OnStatusChanged -= OnMessageDialogHide;
		DialogNewFeature.OnStatusChanged -= OnBoosterDialogHide;
		DialogFacebookReward.OnStatusChanged -= OnFacebookRewardDialogHide;
		DialogFacebook.OnStatusChanged -= OnFacebookDialogHide;
		PanelSword.OnStatusChanged -= OnPanelSwordStateChange;
		PanelLeaderboardCountry.OnStatusChanged -= OnLeaderboardPanelHide;
		PanelGoldLives.OnButtonClick -= OnPanelGoldLivesButtonClick;
		DialogPizzaMenu.OnStatusChanged -= OnPizzaMenuDialogHide;
		DialogRate.OnStatusChanged -= OnRateDialogHide;
		Tutorial.Cook.OnStatusChanged -= OnCookStateChanged;
	}

	/// <summary>
	/// Runs over three frames. The first places the player and sets notification flags, the second
	/// deactivates the dialogs, and the third resolves progress in InitPlayerPosition, which
	/// advances currentLevel and so must run once per scene load.
	/// </summary>
	private IEnumerator Start()
	{
		ScriptAudio.PlayMusic(MusicMenu);
		SocialWrapper.Init(DialogFacebook);
		SetPlayerPos(PlayerData.CurrentLevel);
		// Sets the pizza-menu key to 1 once menu progress reaches 1 while the key is still 0.
		// ShowPizzaMenuDialog sets it back to 0.
		if (DialogPizzaMenu.GetProgress() >= 1f && PlayerPrefs.GetInt("not_pizzanmeu") == 0)
		{
			PlayerPrefs.SetInt("not_pizzanmeu", 1);
		}
		// The sword button's notification key becomes 1 when gold covers the cheapest item,
		// otherwise 0. The same check runs again when the sword panel slides off.
		if (SwordController.GetCheapestItem() <= PlayerData.gold)
		{
			PlayerPrefs.SetInt(ButtonSwords.KEY_NOTIFICATION, 1);
		}
		else
		{
			PlayerPrefs.SetInt(ButtonSwords.KEY_NOTIFICATION, 0);
		}
		DialogPizzaMenu.InitValues();
		// The dialogs are deactivated only after one frame has passed, so each of them is active
		// for that first frame.
		yield return null;
		DialogNoLives.gameObject.SetActive(false);
		DialogBuy.gameObject.SetActive(false);
		DialogUnlock.gameObject.SetActive(false);
		DialogMessage.gameObject.SetActive(false);
		DialogSendLives.gameObject.SetActive(false);
		DialogAsk.gameObject.SetActive(false);
		DialogInfoLevel.gameObject.SetActive(false);
		DialogNewFeature.gameObject.SetActive(false);
		DialogFacebookReward.gameObject.SetActive(false);
		DialogPizzaMenu.gameObject.SetActive(false);
		DialogRate.gameObject.SetActive(false);
		PanelLeaderboardCountry.gameObject.SetActive(false);
		// One more frame passes before progress is resolved, so the deactivations above have been
		// applied.
		yield return null;
		InitPlayerPosition();
		textMoreLevels.gameObject.SetActive(value: false);
	}

	/// <summary>
	/// Escape is handled only when no input block, video or tutorial lock is in place. A dialog is
	/// closed first, then a running tutorial cook, then the sword panel, and only with none of
	/// these open does the scene go back to the menu.
	/// </summary>
	private void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape) && !InputBlocker.activeSelf && !VideoButton.VideoOnScreen && !Tutorial.LockBackButton())
		{
			Dialog activeDialog = Dialog.GetActiveDialog();
			if (activeDialog == null)
			{
				if (Tutorial.ActualTutorialType != TutorialScript.TutorialType.None)
				{
					Tutorial.HideCook();
				}
				else if (PanelSword.CurrentState != SwordPanel.State.Off)
				{
					// Escape is ignored while the sword scale animation is running.
					if (!PanelSword.isScaleSwordAnimation)
					{
						if (SwordPanel.newFeatureDialog || SwordPanel.isOpenedFromMap)
						{
							PanelSword.OnCloseAfterNewFeatureDialog();
						}
						else
						{
							PanelSword.Hide();
						}
					}
				}
				else
				{
					// The target scene and the origin are put into LoadingScript's static fields
					// before sceneLoading is loaded. OnPlayDialogHide follows the same pattern for
					// the game scene.
					LoadingScript.zemegulaLoading = true;
					LoadingScript.LevelName = "sceneMenu";
					LoadingScript.prevScene = LoadingScript.sceneType.Map;
					Application.LoadLevel("sceneLoading");
				}
			}
			else if (activeDialog is PlayDialog)
			{
				(activeDialog as PlayDialog).onXPressed();
			}
			else
			{
				activeDialog.OnClosePressed();
			}
		}
	}

	/// <summary>
	/// Finds the child "PictureLoading" under the player token and fills its sprite with the
	/// logged-in user's picture.
	/// </summary>
	private void setPlayerAvatar()
	{
		tk2dSprite pictureSprite = Player.transform.FindChild("PictureLoading").GetComponent<tk2dSprite>();
		PlayerData.CreatePlayerSprite(pictureSprite, PlayerData.uid);
	}

	/// <summary>
	/// Compares currentLevel with the number of stored scores. For example, with 5 scores and
	/// currentLevel 5, a level has just been won: currentLevel becomes 6 and NextLevel(6) closes
	/// box 5 and moves on. With currentLevel already 6, nothing advances.
	/// </summary>
	private void InitPlayerPosition()
	{
		if (PlayerData.currentLevel <= PlayerData.scores.Count)
		{
			PlayerData.currentLevel++;
			PlayerData.ResetTryCharge();
			// A single score means level 1 has just been finished. The map is put at 0, and the
			// first-level tutorial may take over; once its cook closes, AnimMapAfterFirstLevel
			// scrolls the map back up.
			if (PlayerData.scores.Count == 1)
			{
				ScrollMap.Value = 0f;
				Tutorial.InitTutorial(PlayerData.CurrentLevel);
				if (Tutorial.IsFirstLevel)
				{
					Tutorial.StartFirstLevelTutorial();
				}
			}
			else
			{
				Tutorial.InitTutorial(PlayerData.CurrentLevel);
				InitUIOnStart(checkTutorial: true);
				NextLevel(PlayerData.currentLevel);
			}
		}
		else
		{
			Tutorial.InitTutorial(PlayerData.CurrentLevel);
			InitUIOnStart(checkTutorial: false);
			// A player with no scores is moved to level 1 and placed there.
			if (PlayerData.scores.Count == 0)
			{
				UnlockLevel(1);
				SetPlayerPos(1);
			}
		}
		if (!Tutorial.IsFlag)
		{
			SetFlags();
		}
	}

	/// <summary>
	/// Enables a flag on at most one waypoint, and only once the flag tutorial's level is reached.
	/// It walks PizzaList in list order and stops at the first entry whose unlockLevel is at or
	/// above CurrentLevel. For unlock levels 10, 20, 30 and CurrentLevel 15, waypoint 20 gets the
	/// flag; at CurrentLevel 20 the equal entry stops the loop and no flag is set.
	/// </summary>
	private void SetFlags()
	{
		FlagTutorial flagTutorial = Tutorial.GetFlagTutorial();
		if (PlayerData.CurrentLevel < flagTutorial.Level)
		{
			return;
		}
		for (int i = 0; i < PizzaMenuController.PizzaList.Count; i++)
		{
			if (PlayerData.CurrentLevel != PizzaMenuController.PizzaList[i].unlockLevel)
			{
				if (PlayerData.CurrentLevel < PizzaMenuController.PizzaList[i].unlockLevel)
				{
					WayPointsControllerScript.GetWayPoint(PizzaMenuController.PizzaList[i].unlockLevel).EnableFlag();
					break;
				}
				continue;
			}
			break;
		}
	}

	/// <summary>
	/// Removes the tutorial dimming, waits until the scroll from 0 to 1 finishes, then runs the
	/// normal post-level sequence for CurrentLevel.
	/// </summary>
	private IEnumerator AnimMapAfterFirstLevel()
	{
		Tutorial.HideDimm();
		yield return StartCoroutine(ScrollMapOnFirstLevel(0f, 1f));
		NextLevel(PlayerData.CurrentLevel);
	}

	private void InitUIOnStart(bool checkTutorial)
	{
		if (FB.IsLoggedIn)
		{
			InitUIWhenFB();
		}
		else
		{
			InitUI(checkTutorial);
		}
	}

	/// <summary>
	/// The send-lives or invite flow runs only when arriving from the menu scene, and only once,
	/// guarded by IsDialogSendLivesWasShown. With more than 7 friends, the send-lives dialog opens
	/// and the map buttons come back when it reaches Off; otherwise the invite runs and the buttons
	/// show at once.
	/// </summary>
	private void InitUIWhenFB()
	{
		if (LoadingScript.prevScene == LoadingScript.sceneType.Menu)
		{
			if (!PlayerData.IsDialogSendLivesWasShown)
			{
				if (PlayerData.Friends.Count > 7)
				{
					OnSendLivesDialog();
				}
				else
				{
					OnInviteDialog();
					ShowMapItems(GoldLivesBar: true);
				}
				PlayerData.IsDialogSendLivesWasShown = true;
			}
			else
			{
				ShowMapItems(GoldLivesBar: true);
			}
		}
		else
		{
			ShowMapItems(GoldLivesBar: true);
		}
	}

	/// <summary>
	/// The map buttons stay hidden only when checkTutorial is true, the previous scene was the game
	/// and a tutorial is coming. Every other case shows them.
	/// </summary>
	private void InitUI(bool checkTutorial)
	{
		if (!checkTutorial)
		{
			ShowMapItems(GoldLivesBar: true);
		}
		else if (LoadingScript.prevScene != LoadingScript.sceneType.Game)
		{
			ShowMapItems(GoldLivesBar: true);
		}
		else if (!Tutorial.TutorialComming())
		{
			ShowMapItems(GoldLivesBar: true);
		}
	}

	/// <summary>
	/// Puts the token on the waypoint for level and marks every lower waypoint Complete. Levels
	/// past LAST_LEVEL use waypoint 127. A waypoint that is not open is a gate: the token stands at
	/// its GatePlayerPosition instead of its PlayerPosition.
	/// </summary>
	private void SetPlayerPos(int level)
	{
		// Friends are placed once, though a player with no scores is placed twice.
		if (FB.IsLoggedIn && !friendsOnMap)
		{
			friendsOnMap = true;
			SetFriendOnMap();
		}
		if (level > WayPointsController.LAST_LEVEL)
		{
			level = 127;
		}
		WayPointAttribs wayPointAttribs = WayPointsControllerScript.GetWayPoint(level);
		// The last waypoint is switched to Inactive and corrected before the open check below
		// reads it.
		if (wayPointAttribs.IsLast())
		{
			wayPointAttribs.SetState(WayPointAttribs.PointState.Inactive);
			wayPointAttribs.CorrectLast();
		}
		if (!wayPointAttribs.IsOpen())
		{
			wayPointAttribs = WayPointsControllerScript.GetWayPoint(level - 1);
			wayPointAttribs.SetState(WayPointAttribs.PointState.Active);
			wayPointAttribs = WayPointsControllerScript.GetWayPoint(level);
			Player.transform.position = wayPointAttribs.GatePlayerPosition.transform.position;
			ScrollMapTo(wayPointAttribs.transform.position.y);
			// Waypoint level-1 was set Active just above, but this loop includes it, so it ends up
			// Complete.
			for (int i = 1; i < level; i++)
			{
				wayPointAttribs = WayPointsControllerScript.GetWayPoint(i);
				wayPointAttribs.SetState(WayPointAttribs.PointState.Complete);
			}
		}
		else
		{
			wayPointAttribs.SetState(WayPointAttribs.PointState.Active);
			for (int j = 1; j < level; j++)
			{
				wayPointAttribs = WayPointsControllerScript.GetWayPoint(j);
				wayPointAttribs.SetState(WayPointAttribs.PointState.Complete);
			}
			wayPointAttribs = WayPointsControllerScript.GetWayPoint(level);
			Player.transform.position = wayPointAttribs.PlayerPosition.transform.position;
			ScrollMapTo(wayPointAttribs.transform.position.y);
		}
	}

	/// <summary>
	/// Eases the scroll from startPos to endPos. With a range of 1, t1 is about 0.143 and t2 about
	/// 0.857. Below t1 the speed is multiplied by 1+t every frame, so it speeds up; above t2 it is
	/// multiplied by the remaining fraction, with a floor of 0.1. Each frame t grows by speed ×
	/// deltaTime × 0.25, and the value snaps to endPos at the end.
	/// </summary>
	private IEnumerator ScrollMapOnFirstLevel(float startPos, float endPos)
	{
		float totalDiff = endPos - startPos;
		float speed = 0.1f;
		float t1 = totalDiff / 7f;
		float t2 = totalDiff - t1;
		float t = 0f;
		while (t < totalDiff)
		{
			ScrollMap.Value = startPos + t;
			if (t < t1)
			{
				speed *= 1f + t;
			}
			if (t > t2)
			{
				speed *= 1f - (totalDiff - t);
				if (speed < 0.1f)
				{
					speed = 0.1f;
				}
			}
			yield return null;
			t += speed * Time.deltaTime * 0.25f;
		}
		ScrollMap.Value = endPos;
	}

	/// <summary>
	/// Moves the scroll at a constant 0.2 units per second in either direction, so a full range of
	/// 1 takes about 5 s. There is no final snap: the last value written is the last step before
	/// endPos is crossed.
	/// </summary>
	private IEnumerator ScrollMapFromTo(float startPos, float endPos)
	{
		if (startPos > endPos)
		{
			float t = startPos;
			while (t > endPos)
			{
				ScrollMap.Value = t;
				yield return null;
				t -= 0.2f * Time.deltaTime;
			}
		}
		else
		{
			float t = startPos;
			while (t < endPos)
			{
				ScrollMap.Value = t;
				yield return null;
				t += 0.2f * Time.deltaTime;
			}
		}
	}

	private void ShowMenu()
	{
		StartCoroutine(ShowMenuAnim());
	}

	private void HideMenu()
	{
		StartCoroutine(HideMenuAnim());
	}

	/// <summary>
	/// Shows the menu bar only after the settings button has fully deactivated. HideMenuAnim does
	/// the reverse.
	/// </summary>
	private IEnumerator ShowMenuAnim()
	{
		ButtonSettings.Hide();
		while (ButtonSettings.gameObject.activeInHierarchy)
		{
			yield return null;
		}
		MenuBar.Show();
	}

	private IEnumerator HideMenuAnim()
	{
		MenuBar.Close();
		while (MenuBar.gameObject.activeInHierarchy)
		{
			yield return null;
		}
		ButtonSettings.Show();
	}

	/// <summary>
	/// Fans out up to four avatars stacked on a friend slot, and only while they are still
	/// collapsed, which is when child 1 sits at the x offset of 3 given by SetFriendOnMap. Children
	/// 1–3 move to (62,0), (0,62) and (62,62) and return to x,y offsets of 3, 6 and 9; child 0
	/// stays in place.
	/// </summary>
	private void OnFriendOnMap(tk2dUIItem clickedUIItem)
	{
		int stackedFriends = clickedUIItem.transform.childCount;
		if (stackedFriends > 4)
		{
			stackedFriends = 4;
		}
		for (int i = 0; i < stackedFriends; i++)
		{
			if (stackedFriends > 1 && clickedUIItem.transform.GetChild(1).transform.localPosition.x == 3f)
			{
				if (i == 1)
				{
					StartCoroutine(OnFriendOnMapAnim(clickedUIItem.transform.GetChild(i).gameObject, new Vector3(62f, 0f, 1f), new Vector3(3f, 3f, 1f)));
				}
				else if (i == 2)
				{
					StartCoroutine(OnFriendOnMapAnim(clickedUIItem.transform.GetChild(i).gameObject, new Vector3(0f, 62f, 2f), new Vector3(6f, 6f, 2f)));
				}
				else if (i == 3)
				{
					StartCoroutine(OnFriendOnMapAnim(clickedUIItem.transform.GetChild(i).gameObject, new Vector3(62f, 62f, 3f), new Vector3(9f, 9f, 3f)));
				}
			}
		}
	}

	/// <summary>
	/// The outward leg lerps from the avatar's current position every frame, so it slows as it
	/// nears vectorTo, for about 1 s. It then holds for 0.75 s, returns linearly in about 0.5 s and
	/// snaps to startPos.
	/// </summary>
	private IEnumerator OnFriendOnMapAnim(GameObject Friend, Vector3 vectorTo, Vector3 startPos)
	{
		float t = 0f;
		while (t < 1f)
		{
			Friend.transform.localPosition = Vector3.Lerp(Friend.transform.localPosition, vectorTo, t);
			yield return null;
			t += 1f * Time.deltaTime;
		}
		yield return new WaitForSeconds(0.75f);
		t = 0f;
		while (t < 1f)
		{
			Friend.transform.localPosition = Vector3.Lerp(vectorTo, startPos, t);
			yield return null;
			t += 2f * Time.deltaTime;
		}
		Friend.transform.localPosition = startPos;
	}

	private void OnPlusLivesClick()
	{
		OnNoLivesDialog();
	}

	/// <summary>
	/// Sets the leaderboard notification key to 0; UnlockGateAndMove sets it back to 1 after a gate
	/// opens.
	/// </summary>
	private void ShowLeaderboardDialog()
	{
		HideMapItems(GoldLivesBar: false);
		PlayerPrefs.SetInt("not_leaderboard", 0);
		PanelLeaderboardCountry.Initialize(WayPointsControllerScript);
		PanelLeaderboardCountry.Show();
	}

	private void ShowPizzaMenuDialog()
	{
		HideMapItems(GoldLivesBar: false);
		PlayerPrefs.SetInt("not_pizzanmeu", 0);
		DialogPizzaMenu.Init(null);
		DialogPizzaMenu.ShowDialog();
	}

	private void ShowSwordPanel()
	{
		HideMapItems(GoldLivesBar: false);
		PanelSword.Show(true, false, null, true, 0f);
	}

	/// <summary>
	/// The flag only decides whether the gold/lives panel hides. Every other map button and the
	/// menu bar always hide, and the message button only when logged in to Facebook.
	/// </summary>
	private void HideMapItems(bool GoldLivesBar)
	{
		if (GoldLivesBar)
		{
			PanelGoldLives.HidePanel();
		}
		HideSettings();
		if (FB.IsLoggedIn)
		{
			ButtonMessage.Hide();
		}
		ButtonLeaderboard.Hide();
		ButtonAchievements.Hide();
		ButtonPizzaMenu.Hide();
		ButtonSwords.Hide();
		MenuBar.Close();
	}

	/// <summary>
	/// Side buttons are laid out leftward from x = -50 in steps of -90. Leaderboard is always at
	/// -50, pizza goes to -140 once unlocked, and swords goes to -140 or -230 depending on whether
	/// pizza is shown. Reading GetFeatureList()[1] needs that list to have at least two entries.
	/// </summary>
	private void ShowMapItems(bool GoldLivesBar)
	{
		if (GoldLivesBar)
		{
			PanelGoldLives.ShowPanel();
		}
		ShowSettings();
		if (FB.IsLoggedIn && ButtonMessage.ShouldShow())
		{
			ButtonMessage.Show(ButtonMessage.transform.localPosition.x);
		}
		ButtonAchievements.Show(ButtonAchievements.transform.localPosition.x);
		int shownButtons = 0;
		ButtonLeaderboard.Show(-50f + shownButtons * -90f);
		if (PlayerData.CurrentLevel > PizzaMenuController.FIRST_PIZZAUNLOCKED)
		{
			shownButtons++;
			ButtonPizzaMenu.Show(-50f + shownButtons * -90f);
		}
		if (PlayerData.CurrentLevel > SwordController.GetFeatureList()[1].UnlockLevel)
		{
			shownButtons++;
			ButtonSwords.Show(-50f + shownButtons * -90f);
		}
		shownButtons = 0;
	}

	/// <summary>
	/// Reads the level from the WayPointAttribs on the clicked item's parent. During the
	/// first-level tutorial only level 2 reacts, and clicking it advances the tutorial and enables
	/// swipe scrolling.
	/// </summary>
	private void OnPlayDialog(tk2dUIItem clickedUIItem)
	{
		int level = (clickedUIItem.transform.parent.GetComponent("WayPointAttribs") as WayPointAttribs).Level;
		if (!Tutorial.IsFirstLevel)
		{
			ShowNextLevelWindow(level);
		}
		else if (level == 2)
		{
			Tutorial.NextState(TutorialScript.TutorialType.FirstLevel);
			ScrollMap.allowSwipeScrolling = true;
			ShowNextLevelWindow(level);
		}
	}

	public void OnMessageDialog()
	{
		Analytics.LogShareViewNotifications();
		DialogMessage.Init();
		DialogMessage.SetMessageList();
		DialogMessage.ShowDialog();
		HideMapItems(GoldLivesBar: false);
	}

	private void OnSendLivesDialog()
	{
		DialogSendLives.Init();
		DialogSendLives.ShowDialog();
	}

	/// <summary>
	/// Passes every friend's UID to InviteFriends as an array.
	/// </summary>
	private void OnInviteDialog()
	{
		List<string> list = new List<string>();
		for (int i = 0; i < PlayerData.Friends.Count; i++)
		{
			list.Add(PlayerData.Friends[i].UID);
		}
		SocialWrapper.InviteFriends("Invite your friends to the game", "Invite Friends", null, list.ToArray());
	}

	private void OnAskLivesDialog()
	{
		DialogAsk.Init(AskDialog.TYPE_ASK_LIVES);
		DialogAsk.ShowDialog();
	}

	private void OnAskUnlockDialog()
	{
		DialogAsk.Init(AskDialog.TYPE_ASK_UNLOCK);
		DialogAsk.ShowDialog();
	}

	private void OnBuyDialog()
	{
		HideMapItems(GoldLivesBar: false);
		DialogBuy.ShowDialog(BuyDialog.StoreLocation.Map);
	}

	private void OnNoLivesDialog()
	{
		HideMapItems(GoldLivesBar: false);
		DialogNoLives.ShowDialog();
	}

	/// <summary>
	/// Example with one stored player: keptPlayers is 1 and Players becomes [p0, null, null]. The
	/// loop then writes "1" into slot 2 and "2" into slot 1, and sends one request for each of
	/// those ids, using the player's own uid as FriendUID.
	/// </summary>
	private void SetVirtualFriendToUnlock(WayPointAttribs waypoint)
	{
		RequestData requestData = new RequestData();
		requestData.PlayerUID = PlayerData.uid;
		requestData.FriendUID = PlayerData.uid;
		requestData.Type = 5;
		int keptPlayers = 0;
		// Pads waypoint.Players to three slots with placeholder ids and sends one request per
		// placeholder. With more than three players, keptPlayers is 3 and nothing is added.
		if (waypoint.Players.Length > 3)
		{
			keptPlayers = 3;
		}
		else
		{
			keptPlayers = waypoint.Players.Length;
			string[] oldPlayers = new string[keptPlayers];
			for (int i = 0; i < keptPlayers; i++)
			{
				oldPlayers[i] = waypoint.Players[i];
			}
			waypoint.Players = new string[3];
			for (int j = 0; j < keptPlayers; j++)
			{
				waypoint.Players[j] = oldPlayers[j];
			}
		}
		if (waypoint.Players.Length == 0)
		{
			waypoint.Players = new string[3];
		}
		for (int k = 1; k <= 3 - keptPlayers; k++)
		{
			waypoint.Players[3 - k] = string.Empty + k;
			PlayerData.SendRequest(string.Empty + k, requestData.FriendUID, requestData.Type, PlayerData.currentLevel.ToString());
		}
	}

	/// <summary>
	/// When the current waypoint is not the last, it fills the gate with placeholder players and
	/// opens it at once. At the last waypoint it only scrolls the map down to 0 over time.
	/// </summary>
	private void OnUnlockDialog()
	{
		if (!WayPointsControllerScript.GetWayPoint(PlayerData.currentLevel).IsLast())
		{
			Debug.Log(PlayerData.currentLevel);
			WayPointAttribs waypoint = WayPointsControllerScript.GetWayPoint(PlayerData.currentLevel);
			SetVirtualFriendToUnlock(waypoint);
			UnlockGateAndMove();
		}
		else
		{
			StartCoroutine(ScrollMapFromTo(ScrollMap.Value, 0f));
		}
	}

	/// <summary>
	/// Does nothing for the last waypoint or for levels past LAST_LEVEL. For the current level, a
	/// pending simple, social or rate tutorial runs instead of the play dialog. Otherwise it shows
	/// the play dialog when lives remain, or the no-lives dialog.
	/// </summary>
	public void ShowNextLevelWindow(int level)
	{
		WayPointAttribs wayPoint = WayPointsControllerScript.GetWayPoint(level);
		if (wayPoint.IsLast() || level > WayPointsController.LAST_LEVEL)
		{
			return;
		}
		if (level == PlayerData.CurrentLevel)
		{
			if (Tutorial.IsSimple)
			{
				HideMapItems(GoldLivesBar: true);
				Tutorial.StartSimpleTutorial();
				return;
			}
			if (Tutorial.IsSocial)
			{
				HideMapItems(GoldLivesBar: true);
				Tutorial.StartSocialTutorial();
				return;
			}
			if (Tutorial.IsRateDialog)
			{
				HideMapItems(GoldLivesBar: true);
				Tutorial.StartRateDialog();
				DialogRate.ShowDialog();
				return;
			}
		}
		HideMapItems(GoldLivesBar: false);
		PanelGoldLives.ShowPanel();
		if (PlayerData.lives > 0)
		{
			DialogPlay.Init(level);
			DialogPlay.ShowDialog();
			// The stored level is read back in OnPlayDialogHide to take a life for that level
			// before the game loads.
			PlayerPrefs.SetInt("level", level);
		}
		else
		{
			OnNoLivesDialog();
		}
	}

	/// <summary>
	/// Acts only when the current level is a locked gate. The target is waypoint scores.Count+1;
	/// the gate date is cleared and saved before the animation runs. Three specific gate levels
	/// also unlock achievements.
	/// </summary>
	private void UnlockGateAndMove()
	{
		if (IsCurrentLevelGate())
		{
			InputBlocker.SetActive(value: true);
			WayPointAttribs wayPoint = WayPointsControllerScript.GetWayPoint(PlayerData.scores.Count + 1);
			PlayerData.GateDate = DateTime.MinValue;
			PlayerData.Save();
			GameObject playerPosition = wayPoint.PlayerPosition;
			PlayerPrefs.SetInt("not_leaderboard", 1);
			StartCoroutine(AnimAfterGateUnlock(playerPosition, wayPoint));
			if (wayPoint.Level == 19)
			{
				Achievement.Unlock("ACHIEVEMENT_ID_GATE_1");
			}
			else if (wayPoint.Level == 37)
			{
				Achievement.Unlock("ACHIEVEMENT_ID_GATE_2");
			}
			else if (wayPoint.Level == 55)
			{
				Achievement.Unlock("ACHIEVEMENT_ID_GATE_3");
			}
		}
	}

	/// <summary>
	/// Shows the waypoint as complete, waits for the gate animation, then walks the token through.
	/// wait=true adds 0.3 s before input is unblocked.
	/// </summary>
	private IEnumerator AnimAfterGateUnlock(GameObject PlayerPos, WayPointAttribs waypoint)
	{
		waypoint.SetStateFakeComplete();
		yield return StartCoroutine(waypoint.UnlockGate());
		yield return new WaitForSeconds(0.25f);
		yield return StartCoroutine(MovePlayerToPos(Player.transform.position, waypoint.PlayerPosition.transform.position, true));
		InputBlocker.SetActive(value: false);
	}

	/// <summary>
	/// A gate is a waypoint that is neither open nor last. Levels past 127 are checked against
	/// waypoint 127.
	/// </summary>
	private bool IsCurrentLevelGate()
	{
		if (PlayerData.currentLevel > 127)
		{
			WayPointAttribs lastWayPoint = WayPointsControllerScript.GetWayPoint(127);
			if (!lastWayPoint.IsOpen())
			{
				return !lastWayPoint.IsLast();
			}
		}
		else
		{
			WayPointAttribs currentWayPoint = WayPointsControllerScript.GetWayPoint(PlayerData.currentLevel);
			if (!currentWayPoint.IsOpen())
			{
				return !currentWayPoint.IsLast();
			}
		}
		return false;
	}

	/// <summary>
	/// Level is the level to play next, so Level-1 is the one just finished. A locked gate still
	/// plays the close animation, whose final MovePlayerToWayPoint then takes the gate path. The
	/// last waypoint instead runs the last-level box and cook.
	/// </summary>
	private void NextLevel(int Level)
	{
		WayPointAttribs finishedWayPoint = WayPointsControllerScript.GetWayPoint(Level - 1);
		WayPointAttribs nextWayPoint = WayPointsControllerScript.GetWayPoint(Level);
		if (nextWayPoint.gameObject == null)
		{
			nextWayPoint = finishedWayPoint;
		}
		if (!nextWayPoint.IsLast())
		{
			if (!nextWayPoint.IsOpen())
			{
				Debug.Log("GateIsLocked!");
				StartCoroutine(StarParticleAnim(Level - 1));
			}
			else
			{
				ScrollMapTo(nextWayPoint.transform.position.y);
				StartCoroutine(StarParticleAnim(Level - 1));
			}
		}
		else
		{
			StartCoroutine(LastLevel(Level - 1));
		}
	}

	private IEnumerator LastLevel(int lvl)
	{
		yield return StartCoroutine(StartCloseBoxAnim(lvl));
		Tutorial.LastLevelCook();
	}

	/// <summary>
	/// Shifts the scroll by world y over ContentLength, relative to the current value. With Value
	/// 1, Position 500 and ContentLength 2000, Value becomes 0.75. Negative positions leave the
	/// scroll unchanged.
	/// </summary>
	private void ScrollMapTo(float Position)
	{
		if (!(Position < 0f))
		{
			tk2dUIScrollableArea scrollableArea = ScrollMap.GetComponent<tk2dUIScrollableArea>();
			float contentLength = scrollableArea.ContentLength;
			scrollableArea.Value -= Position / contentLength;
		}
	}

	/// <summary>
	/// Reaches the same target as ScrollMapTo, but steps down at 0.2 per second and only for
	/// positive pos.
	/// </summary>
	private IEnumerator AnimScrollMapTo(float pos)
	{
		if (pos > 0f)
		{
			tk2dUIScrollableArea ScrollableArea = ScrollMap.GetComponent<tk2dUIScrollableArea>();
			float contentLength = ScrollableArea.ContentLength;
			float endpos = ScrollableArea.Value - pos / contentLength;
			float t = ScrollableArea.Value;
			while (t > endpos)
			{
				ScrollMap.Value = t;
				yield return null;
				t -= 0.2f * Time.deltaTime;
			}
		}
		yield return null;
	}

	/// <summary>
	/// An open waypoint means the token walks into its box and the gate date is cleared. Otherwise
	/// the token walks to the gate, which then opens.
	/// </summary>
	public void MovePlayerToWayPoint()
	{
		WayPointAttribs wayPoint = WayPointsControllerScript.GetWayPoint(PlayerData.currentLevel);
		if (wayPoint.IsOpen())
		{
			UnlockLevel(PlayerData.currentLevel);
			PlayerData.GateDate = DateTime.MinValue;
			PlayerData.Save();
		}
		else
		{
			StartCoroutine(MovePlayerToGatePosition(wayPoint));
		}
	}

	/// <summary>
	/// Walks from the previous waypoint's PlayerPosition to the current one's GatePlayerPosition at
	/// 1.2 per second, about 0.83 s. It then refreshes the waypoint and calls OnUnlockDialog, which
	/// fills the gate and opens it.
	/// </summary>
	private IEnumerator MovePlayerToGatePosition(WayPointAttribs WayPoint)
	{
		InputBlocker.SetActive(value: true);
		GameObject endPos = WayPointsControllerScript.GetWayPoint(PlayerData.currentLevel).GatePlayerPosition;
		GameObject startPos = WayPointsControllerScript.GetWayPoint(PlayerData.currentLevel - 1).PlayerPosition;
		float t = 0f;
		while (t < 1f)
		{
			Player.transform.position = Vector3.Lerp(startPos.transform.position, endPos.transform.position, t);
			yield return null;
			t += 1.2f * Time.deltaTime;
		}
		ScrollMap.allowSwipeScrolling = true;
		WayPoint.UpdateWaypoint();
		PanelGoldLives.ShowPanel();
		OnUnlockDialog();
		InputBlocker.SetActive(value: false);
	}

	/// <summary>
	/// Level only picks the destination. MovePlayerToPos animates the box of
	/// PlayerData.currentLevel, not of Level.
	/// </summary>
	private void UnlockLevel(int Level)
	{
		GameObject wayPointObject = WayPointsControllerScript.GetWayPoint(Level).gameObject;
		if (!(wayPointObject == null))
		{
			WayPointAttribs wayPoint = wayPointObject.GetComponent<WayPointAttribs>();
			StartCoroutine(MovePlayerToPos(Player.transform.position, wayPoint.PlayerPosition.transform.position));
		}
	}

	/// <summary>
	/// Moves the token in about 0.83 s and plays the open sound. It marks the waypoint Complete
	/// while the lid turns from -120° to 0° in about 0.25 s, then sets it Active. After 0.3 s, or
	/// 0.6 s with wait, input is unblocked and the next step is chosen by tutorial state and the
	/// "next" preference.
	/// </summary>
	private IEnumerator MovePlayerToPos(Vector3 from, Vector3 to, bool wait = false)
	{
		InputBlocker.SetActive(value: true);
		GameObject WayPoint = WayPointsControllerScript.GetWayPoint(PlayerData.currentLevel).gameObject;
		float t = 0f;
		while (t < 1f)
		{
			Player.transform.position = Vector3.Lerp(from, to, t);
			yield return null;
			t += 1.2f * Time.deltaTime;
		}
		Player.transform.position = to;
		ScriptAudio.PlaySound(BoxOpen);
		WayPointAttribs wayPointAttr = WayPoint.GetComponent<WayPointAttribs>();
		wayPointAttr.SetState(WayPointAttribs.PointState.Complete);
		wayPointAttr.InitAnim(-120f);
		GameObject Vrchnak = wayPointAttr.GetVrchnak();
		Quaternion quaternionStart = Quaternion.Euler(-120f, 0f, 0f);
		Quaternion quaternionEnd = Quaternion.Euler(0f, 0f, 0f);
		t = 0f;
		while (t < 1f)
		{
			Vrchnak.transform.localRotation = Quaternion.Lerp(quaternionStart, quaternionEnd, t);
			yield return null;
			t += 4f * Time.deltaTime;
		}
		Vrchnak.transform.localRotation = quaternionEnd;
		yield return null;
		wayPointAttr.SetState(WayPointAttribs.PointState.Active);
		yield return new WaitForSeconds(0.3f);
		if (wait)
		{
			yield return new WaitForSeconds(0.3f);
		}
		InputBlocker.SetActive(value: false);
		if (!Tutorial.IsFirstLevel)
		{
			if (Tutorial.IsSword)
			{
				ShowNextLevelWindow(PlayerData.scores.Count + 1);
			}
			else if (Tutorial.IsEnviroment)
			{
				HideMapItems(GoldLivesBar: true);
				Tutorial.StartEnviromentTutorial();
			}
			else
			{
				ScrollMap.allowSwipeScrolling = true;
				// With the "next" preference at 1, the play dialog for the following level opens
				// at once; otherwise the map buttons come back.
				if (PlayerPrefs.GetInt("next") == 1)
				{
					ShowNextLevelWindow(PlayerData.scores.Count + 1);
				}
				else
				{
					ShowMapItems(GoldLivesBar: true);
				}
			}
		}
		else
		{
			Tutorial.NextState(TutorialScript.TutorialType.FirstLevel);
		}
		yield return null;
	}

	/// <summary>
	/// Closes the lid from 0° to -120° in about 0.25 s and marks the box Complete. For a top player
	/// the cup pops in with an overshoot ease over about 0.25 s after a 0.35 s pause. Input and
	/// swipe scrolling are released 0.8 s later.
	/// </summary>
	private IEnumerator StartCloseBoxAnim(int Level)
	{
		InputBlocker.gameObject.SetActive(value: true);
		ScrollMap.allowSwipeScrolling = false;
		WayPointAttribs WayPoint = WayPointsControllerScript.GetWayPoint(Level);
		WayPoint.InitAnim(0f);
		GameObject Vrchnak = WayPoint.GetVrchnak();
		Quaternion quaternionStart = Quaternion.Euler(0f, 0f, 0f);
		Quaternion quaternionEnd = Quaternion.Euler(-120f, 0f, 0f);
		float t = 0f;
		while (t < 1f)
		{
			Vrchnak.transform.localRotation = Quaternion.Lerp(quaternionStart, quaternionEnd, t);
			yield return null;
			t += 4f * Time.deltaTime;
		}
		ScriptAudio.PlaySound(BoxClose);
		Vrchnak.transform.localRotation = quaternionEnd;
		WayPoint.SetState(WayPointAttribs.PointState.Complete);
		WayPoint.InitCupAnim();
		if (PlayerData.IsTopPlayer(Level))
		{
			yield return new WaitForSeconds(0.35f);
			tk2dSprite Cup = WayPoint.GetCup();
			WayPoint.GetCupParticles().gameObject.SetActive(value: true);
			WayPoint.GetCupParticles().Play();
			ScriptAudio.PlaySound(SoundCup);
			t = 0f;
			while (t < 1f)
			{
				Cup.transform.localScale = myTween.easeOutBack(Vector3.zero, Vector3.one, t);
				yield return null;
				t += 4f * Time.deltaTime;
			}
			Cup.transform.localScale = Vector3.one;
		}
		yield return new WaitForSeconds(0.8f);
		InputBlocker.gameObject.SetActive(value: false);
		ScrollMap.allowSwipeScrolling = true;
	}

	/// <summary>
	/// Plays the same close-and-cup sequence as StartCloseBoxAnim, then takes the first pending
	/// step in order: sword dialog, pizza menu, flag tutorial, or else moving to the next waypoint.
	/// </summary>
	private IEnumerator StarParticleAnim(int Level)
	{
		InputBlocker.gameObject.SetActive(value: true);
		ScrollMap.allowSwipeScrolling = false;
		WayPointAttribs WayPoint = WayPointsControllerScript.GetWayPoint(Level);
		WayPoint.InitAnim(0f);
		GameObject Vrchnak = WayPoint.GetVrchnak();
		Quaternion quaternionStart = Quaternion.Euler(0f, 0f, 0f);
		Quaternion quaternionEnd = Quaternion.Euler(-120f, 0f, 0f);
		float t = 0f;
		while (t < 1f)
		{
			Vrchnak.transform.localRotation = Quaternion.Lerp(quaternionStart, quaternionEnd, t);
			yield return null;
			t += 4f * Time.deltaTime;
		}
		ScriptAudio.PlaySound(BoxClose);
		Vrchnak.transform.localRotation = quaternionEnd;
		WayPoint.SetState(WayPointAttribs.PointState.Complete);
		WayPoint.InitCupAnim();
		if (PlayerData.IsTopPlayer(Level))
		{
			yield return new WaitForSeconds(0.35f);
			tk2dSprite Cup = WayPoint.GetCup();
			WayPoint.GetCupParticles().gameObject.SetActive(value: true);
			WayPoint.GetCupParticles().Play();
			ScriptAudio.PlaySound(SoundCup);
			t = 0f;
			while (t < 1f)
			{
				Cup.transform.localScale = myTween.easeOutBack(Vector3.zero, Vector3.one, t);
				yield return null;
				t += 4f * Time.deltaTime;
			}
			Cup.transform.localScale = Vector3.one;
		}
		yield return new WaitForSeconds(0.8f);
		InputBlocker.gameObject.SetActive(value: false);
		if (Tutorial.IsSwordDialog)
		{
			Tutorial.StartSwordDialog();
		}
		else if (Tutorial.IsPizzaMenu)
		{
			Tutorial.StartPizzaMenu();
			// Showing and then hiding with false leaves only the gold/lives panel visible while
			// the pizza dialog opens.
			ShowMapItems(GoldLivesBar: true);
			HideMapItems(GoldLivesBar: false);
			DialogPizzaMenu.Init(PizzaMenuController.GetNewUnlockedPizza());
			DialogPizzaMenu.ShowDialog();
		}
		else if (Tutorial.IsFlag)
		{
			Tutorial.StartFlagTutorial();
		}
		else
		{
			MovePlayerToWayPoint();
		}
	}

	/// <summary>
	/// Puts each friend on the waypoint after their MaxLevel. A MaxLevel below 1 uses waypoint 1,
	/// and one past LAST_LEVEL uses waypoint 127.
	/// </summary>
	public void SetFriendOnMap()
	{
		int count = PlayerData.Friends.Count;
		if (PlayerData.Friends.Count <= 0)
		{
			return;
		}
		for (int i = 0; i < count; i++)
		{
			GameObject wayPointObject;
			if (PlayerData.Friends[i].MaxLevel < 1)
			{
				wayPointObject = WayPointsControllerScript.GetWayPoint(1).gameObject;
			}
			else if (PlayerData.Friends[i].MaxLevel > WayPointsController.LAST_LEVEL)
			{
				wayPointObject = WayPointsControllerScript.GetWayPoint(127).gameObject;
			}
			else
			{
				wayPointObject = WayPointsControllerScript.GetWayPoint(PlayerData.Friends[i].MaxLevel + 1).gameObject;
			}
			GameObject friendPos = wayPointObject.transform.FindChild("FriendPos").gameObject;
			tk2dUIItem friendPosItem = friendPos.GetComponent<tk2dUIItem>();
			// Subscribes once per slot, however many friends are placed here.
			friendPosItem.OnClickUIItem -= OnFriendOnMap;
			friendPosItem.OnClickUIItem += OnFriendOnMap;
			GameObject friend = (GameObject)UnityEngine.Object.Instantiate(FriendOnMap.gameObject, friendPos.transform.position, Quaternion.identity);
			friend.transform.parent = friendPos.transform;
			tk2dSprite pictureSprite = friend.transform.FindChild("PictureLoading").GetComponent<tk2dSprite>();
			PlayerData.CreatePlayerSprite(pictureSprite, PlayerData.Friends[i].UID);
			// Each new avatar re-spaces every child of the slot to (3j, 3j, -100+3j), so three
			// friends on one waypoint sit at offsets 0, 3 and 6. From the fifth child on, the
			// avatar just added is deactivated.
			for (int j = 0; j < friendPos.transform.childCount; j++)
			{
				if (j < 4)
				{
					GameObject stackedFriend = friendPos.transform.GetChild(j).gameObject;
					stackedFriend.transform.localPosition = new Vector3(0f, 0f, -100f);
					stackedFriend.transform.localPosition = new Vector3(stackedFriend.transform.localPosition.x + 3 * j, stackedFriend.transform.localPosition.y + 3 * j, stackedFriend.transform.localPosition.z + 3 * j);
				}
				else
				{
					friend.gameObject.SetActive(value: false);
				}
			}
		}
	}

	public void ShowSettings()
	{
		ButtonSettings.Show();
	}

	public void HideSettings()
	{
		ButtonSettings.Hide();
	}

	/// <summary>
	/// Closes the active dialog through the path its type needs, and then, independently, closes
	/// the sword panel if it is active.
	/// </summary>
	private void OnDimmClicked()
	{
		Dialog activeDialog = Dialog.GetActiveDialog();
		if (activeDialog != null)
		{
			if (activeDialog is PlayDialog)
			{
				(activeDialog as PlayDialog).onXPressed();
			}
			else if (activeDialog is LeaderboardDialog)
			{
				(activeDialog as LeaderboardDialog).OnClosePressed();
			}
			else if (activeDialog is UnlockDialog)
			{
				(activeDialog as UnlockDialog).OnClosePressed();
			}
			else
			{
				activeDialog.CloseDialog();
			}
		}
		if (SwordPanel.isActive)
		{
			PanelSword.OnTopClickedClose();
		}
	}

	private void OnLeaderboardPanelHide(object sender)
	{
		Area area = sender as Area;
		if (area.CurrentState == Area.State.Off)
		{
			ShowMapItems(GoldLivesBar: true);
		}
		else if (area.CurrentState == Area.State.SlidingOn)
		{
			HideMapItems(GoldLivesBar: false);
		}
	}

	private void OnPanelGoldLivesButtonClick()
	{
		HideMapItems(GoldLivesBar: false);
		if (PanelLeaderboardCountry.gameObject.activeInHierarchy)
		{
			PanelLeaderboardCountry.Hide();
		}
	}

	/// <summary>
	/// SlidingOff is when the unlocked feature is saved. On Off, a Close during the SwordDialog
	/// tutorial advances the tutorial and opens the sword panel with that feature.
	/// </summary>
	private void OnBoosterDialogHide(object sender)
	{
		NewFeatureDialog newFeatureDialog = sender as NewFeatureDialog;
		if (newFeatureDialog.CurrentState == Dialog.State.SlidingOff)
		{
			unlockedFeature = newFeatureDialog.unlockedFeature;
		}
		else if (newFeatureDialog.CurrentState == Dialog.State.Off)
		{
			if (newFeatureDialog.ResultState == Dialog.Result.Close && Tutorial.ActualTutorialType == TutorialScript.TutorialType.SwordDialog)
			{
				PanelGoldLives.ShowPanel();
				Tutorial.NextState(TutorialScript.TutorialType.SwordDialog);
				PanelSword.Show(true, true, unlockedFeature, false, 0f);
			}
		}
		else if (newFeatureDialog.CurrentState == Dialog.State.SlidingOn)
		{
			HideMapItems(GoldLivesBar: false);
		}
	}

	private void OnFacebookDialogHide(object sender)
	{
		Dialog dialog = sender as Dialog;
		if (dialog.CurrentState == Dialog.State.Off)
		{
			ShowMapItems(GoldLivesBar: true);
		}
		else if (dialog.CurrentState == Dialog.State.SlidingOn)
		{
			HideMapItems(GoldLivesBar: false);
		}
	}

	/// <summary>
	/// Closing the reward dialog completes the social tutorial and opens the play dialog for the
	/// current level.
	/// </summary>
	private void OnFacebookRewardDialogHide(object sender)
	{
		Dialog dialog = sender as Dialog;
		if (dialog.CurrentState == Dialog.State.Off && dialog.ResultState == Dialog.Result.Close)
		{
			Tutorial.NextState(TutorialScript.TutorialType.Socials);
			ShowMapItems(GoldLivesBar: true);
			ShowNextLevelWindow(PlayerData.CurrentLevel);
		}
		else if (dialog.CurrentState == Dialog.State.SlidingOn)
		{
			HideMapItems(GoldLivesBar: false);
		}
	}

	/// <summary>
	/// On opening, the map buttons hide and a pending sword tutorial starts. On sliding off, the
	/// tutorial advances and the player may move on. The sword notification is then recomputed, and
	/// the buttons return only if the panel was opened from the map.
	/// </summary>
	private void OnPanelSwordStateChange(SwordPanel panel)
	{
		if (panel.CurrentState == SwordPanel.State.On)
		{
			HideMapItems(GoldLivesBar: false);
			if (Tutorial.IsSword)
			{
				Tutorial.StartSwordTutorial();
			}
		}
		else if (panel.CurrentState == SwordPanel.State.SlidingOff)
		{
			if (Tutorial.IsSword)
			{
				Tutorial.NextState(TutorialScript.TutorialType.Sword);
			}
			if (SwordPanel.newFeatureDialog && !SwordPanel.panelButtonClick)
			{
				MovePlayerToWayPoint();
			}
			if (SwordController.GetCheapestItem() <= PlayerData.gold)
			{
				PlayerPrefs.SetInt(ButtonSwords.KEY_NOTIFICATION, 1);
			}
			else
			{
				PlayerPrefs.SetInt(ButtonSwords.KEY_NOTIFICATION, 0);
			}
			if (SwordPanel.isOpenedFromMap)
			{
				ShowMapItems(GoldLivesBar: true);
			}
		}
	}

	private void OnMessageDialogHide(object sender)
	{
		Dialog dialog = sender as Dialog;
		if (dialog.CurrentState == Dialog.State.Off)
		{
			// The map buttons return only after a plain close with no PrevDialog set; the other
			// close handlers use the same check.
			if (dialog.ResultState == Dialog.Result.Close && dialog.PrevDialog == null)
			{
				ShowMapItems(GoldLivesBar: true);
			}
		}
		else if (dialog.CurrentState == Dialog.State.SlidingOn)
		{
			HideMapItems(GoldLivesBar: false);
		}
	}

	/// <summary>
	/// Blocks input while the flag animation runs, advances the flag tutorial, and moves the player
	/// on after 0.25 s.
	/// </summary>
	private IEnumerator ShowFlag()
	{
		InputBlocker.gameObject.SetActive(value: true);
		yield return StartCoroutine(Tutorial.FlagAnim());
		Tutorial.NextState(TutorialScript.TutorialType.Flag);
		yield return new WaitForSeconds(0.25f);
		InputBlocker.gameObject.SetActive(value: false);
		MovePlayerToWayPoint();
	}

	/// <summary>
	/// Reacts only when the cook reaches Off, then continues whichever tutorial is active. The flag
	/// check is a separate if, so the else-if chain below is still evaluated.
	/// </summary>
	public void OnCookStateChanged(ScriptCook cook)
	{
		if (cook.CurrentState != ScriptCook.State.Off)
		{
			return;
		}
		if (Tutorial.ActualTutorialType == TutorialScript.TutorialType.Flag)
		{
			StartCoroutine(ShowFlag());
		}
		if (Tutorial.ActualTutorialType == TutorialScript.TutorialType.Simple)
		{
			Tutorial.NextState(TutorialScript.TutorialType.Simple);
			ShowMapItems(GoldLivesBar: true);
			ShowNextLevelWindow(PlayerData.CurrentLevel);
		}
		else if (Tutorial.ActualTutorialType == TutorialScript.TutorialType.FirstLevel)
		{
			if (Tutorial.ActualFirstLevelState == TutorialScript.FirstLevelState.Cook)
			{
				StartCoroutine(AnimMapAfterFirstLevel());
			}
		}
		else if (Tutorial.ActualTutorialType == TutorialScript.TutorialType.Gate)
		{
			DialogUnlock.Init(WayPointsControllerScript.GetWayPoint(PlayerData.currentLevel));
			DialogUnlock.ShowDialog();
		}
		else if (Tutorial.ActualTutorialType == TutorialScript.TutorialType.Sword)
		{
			Tutorial.NextState(TutorialScript.TutorialType.Sword);
		}
		else if (Tutorial.ActualTutorialType == TutorialScript.TutorialType.Enviroment)
		{
			ShowMapItems(GoldLivesBar: true);
			Tutorial.NextState(TutorialScript.TutorialType.Enviroment);
			ShowNextLevelWindow(PlayerData.CurrentLevel);
		}
		else if (Tutorial.ActualTutorialType == TutorialScript.TutorialType.LastLevel)
		{
			Tutorial.NextState(TutorialScript.TutorialType.LastLevel);
		}
	}

	private void OnRateDialogHide(object sender)
	{
		Dialog dialog = sender as Dialog;
		if (dialog.CurrentState == Dialog.State.Off)
		{
			if (Tutorial.IsRateDialog)
			{
				Tutorial.NextState(TutorialScript.TutorialType.RateDialog);
				ShowNextLevelWindow(PlayerData.CurrentLevel);
			}
			else
			{
				ShowMapItems(GoldLivesBar: true);
			}
		}
		else if (dialog.CurrentState == Dialog.State.SlidingOn)
		{
			HideMapItems(GoldLivesBar: false);
		}
	}

	/// <summary>
	/// On Off, a pending pizza-menu tutorial advances and moves the player on; the map buttons show
	/// in both cases.
	/// </summary>
	private void OnPizzaMenuDialogHide(object sender)
	{
		Dialog dialog = sender as Dialog;
		if (dialog.CurrentState == Dialog.State.Off)
		{
			if (Tutorial.IsPizzaMenu)
			{
				Tutorial.NextState(TutorialScript.TutorialType.PizzaMenu);
				MovePlayerToWayPoint();
			}
			ShowMapItems(GoldLivesBar: true);
		}
		else if (dialog.CurrentState == Dialog.State.SlidingOn)
		{
			HideMapItems(GoldLivesBar: false);
		}
	}

	private void OnBuyDialogHide(object sender)
	{
		Dialog dialog = sender as Dialog;
		if (dialog.CurrentState == Dialog.State.Off)
		{
			// The map buttons also stay hidden when the sword panel is due to show.
			if (dialog.ResultState == Dialog.Result.Close && dialog.PrevDialog == null && !SwordPanel.ShouldShow)
			{
				ShowMapItems(GoldLivesBar: true);
			}
		}
		else if (dialog.CurrentState == Dialog.State.SlidingOn)
		{
			HideMapItems(GoldLivesBar: false);
		}
	}

	private void OnNoLivesDialogHide(object sender)
	{
		Dialog dialog = sender as Dialog;
		if (dialog.CurrentState == Dialog.State.Off)
		{
			switch (dialog.ResultState)
			{
			case Dialog.Result.PlayOn:
				ShowMapItems(GoldLivesBar: true);
				break;
			case Dialog.Result.Close:
				if (dialog.PrevDialog == null)
				{
					ShowMapItems(GoldLivesBar: true);
				}
				break;
			// Retry asks friends for lives, or opens the invite flow when there are no friends.
			case Dialog.Result.Retry:
				if (PlayerData.Friends.Count > 0)
				{
					OnAskLivesDialog();
				}
				else
				{
					OnInviteDialog();
				}
				break;
			}
		}
		else if (dialog.CurrentState == Dialog.State.SlidingOn)
		{
			HideMapItems(GoldLivesBar: false);
		}
	}

	private void OnUnlockDialogHide(object sender)
	{
		Dialog dialog = sender as Dialog;
		if (dialog.CurrentState == Dialog.State.Off)
		{
			switch (dialog.ResultState)
			{
			case Dialog.Result.PlayOn:
				UnlockGateAndMove();
				break;
			case Dialog.Result.Close:
				if (dialog.PrevDialog == null)
				{
					ShowMapItems(GoldLivesBar: true);
				}
				break;
			case Dialog.Result.Retry:
				if (PlayerData.Friends.Count > 0)
				{
					OnAskUnlockDialog();
				}
				else
				{
					OnInviteDialog();
				}
				break;
			}
		}
		else if (dialog.CurrentState == Dialog.State.On)
		{
			if (Tutorial.IsGate)
			{
				PanelGoldLives.ShowPanel();
				Tutorial.NextState(TutorialScript.TutorialType.Gate);
			}
		}
		else if (dialog.CurrentState == Dialog.State.SlidingOn)
		{
			HideMapItems(GoldLivesBar: false);
		}
	}

	private void OnSendLivesDialogHide(object sender)
	{
		Dialog dialog = sender as Dialog;
		if (dialog.CurrentState == Dialog.State.Off)
		{
			switch (dialog.ResultState)
			{
			// Close and PlayOn are handled alike: pending received requests open the message
			// dialog, otherwise the map buttons return.
			case Dialog.Result.Close:
			case Dialog.Result.PlayOn:
				if (PlayerData.ReceivedRequests.Count > 0)
				{
					OnMessageDialog();
				}
				else
				{
					ShowMapItems(GoldLivesBar: true);
				}
				break;
			}
		}
		else if (dialog.CurrentState == Dialog.State.SlidingOn)
		{
			HideMapItems(GoldLivesBar: false);
		}
	}

	private void OnAskDialogHide(object sender)
	{
		Dialog dialog = sender as Dialog;
		if (dialog.CurrentState == Dialog.State.Off)
		{
			if (dialog.ResultState == Dialog.Result.Close && dialog.PrevDialog == null)
			{
				ShowMapItems(GoldLivesBar: true);
			}
		}
		else if (dialog.CurrentState == Dialog.State.SlidingOn)
		{
			HideMapItems(GoldLivesBar: false);
		}
	}

	private void OnPlayDialogHide(object sender)
	{
		Dialog dialog = sender as Dialog;
		if (dialog.CurrentState == Dialog.State.Off)
		{
			switch (dialog.ResultState)
			{
			case Dialog.Result.PlayOn:
				// Takes a life for the level stored by ShowNextLevelWindow, then loads the game
				// through sceneLoading.
				PlayerData.RemoveLifeBefore(PlayerPrefs.GetInt("level"));
				LoadingScript.LevelName = "sceneGame";
				LoadingScript.prevScene = LoadingScript.sceneType.Map;
				Application.LoadLevel("sceneLoading");
				break;
			case Dialog.Result.Close:
				if (dialog.PrevDialog == null)
				{
					ShowMapItems(GoldLivesBar: true);
				}
				break;
			}
		}
		else if (dialog.CurrentState == Dialog.State.SlidingOn)
		{
			HideMapItems(GoldLivesBar: false);
		}
	}
}
