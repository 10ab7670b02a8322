/*
 * Decides, for a map level, which one-time tutorials are still pending, then walks the player
 * through each one as a small state machine. InitTutorial scans TutorialController.tutorialMap and
 * the sword feature list. For each kind of tutorial it records a pending flag, the matching entry
 * and the PlayerPrefs key that marks it done. Callers ask TutorialComming, call a Start method,
 * and then call NextState(type) for each step. NextState advances the sword and first-level
 * sub-states, or on a final step writes 1 to the key and clears the flag and entry. PanelSword
 * events, subscribed here and removed when the sword tutorial ends, also drive the sword steps.
 */
using UnityEngine;
using System.Collections;
using SmartLocalization;

public class TutorialScript : MonoBehaviour {

	[SerializeField]
	private ScriptDimm Dimm;

	[SerializeField]
	public ScriptCook Cook;
	[SerializeField]
	private TutorialHand Hand;

	[SerializeField]
	private NewFeatureDialog DialogNewFeature;

	[SerializeField]
	private UnlockDialog DialogUnlock;

	[SerializeField]
	private WayPointsController Waypoints;

	[SerializeField]
	private SwordPanel PanelSword;

	[SerializeField]
	private GameObject InputBlocker;

	[SerializeField]
	private FBConnectDialog DialogFacebookReward;

	/// <summary>
	/// ActualTutorialType holds one of these while a tutorial runs, and NextState sets it back to
	/// None when that tutorial finishes.
	/// </summary>
	public enum TutorialType{
		None,
		Simple,
		Socials,
		Gate,
		Enviroment,
		SwordDialog,
		FirstLevel,
		Sword,
		Flag,
		PizzaMenu,
		RateDialog,
        LastLevel
	}

	/// <summary>
	/// Sword steps in order are: the Cook bubble (only when the entry's Xclick is set), the feature
	/// click, the upgrade click, then the X click (again only with Xclick).
	/// </summary>
	public enum SwordTutorialState
	{
		None,
		Cook,
		FeatureClick,
		UpgradeClick,
		XClick
	}

	/// <summary>
	/// First-level steps: the cook bubble first, then a hand pointing at waypoint 2 that the player
	/// must click.
	/// </summary>
	public enum FirstLevelState
	{
		None,
		Cook,
		ClickWaypoint
	}



	/// <summary>
	/// Pending flags are set by InitTutorial and cleared by NextState when the tutorial finishes,
	/// or by Reset; InitTutorial only ever sets them to true.
	/// </summary>
	[HideInInspector]
	public bool IsSimple;

	[HideInInspector]
	public bool IsFlag;

	[HideInInspector]
	public bool IsSocial;
	
	[HideInInspector]
	public bool IsGate;
	
	[HideInInspector]
	public bool IsEnviroment;
	
	[HideInInspector]
	public bool IsSwordDialog;

	[HideInInspector]
	public bool IsFirstLevel;

	[HideInInspector]
	public bool IsSword;

	[HideInInspector]
	public bool IsPizzaMenu;

	[HideInInspector]
	public bool IsRateDialog;

	[HideInInspector]
	public TutorialType ActualTutorialType = TutorialType.None;

	[HideInInspector]
	public FirstLevelState ActualFirstLevelState = FirstLevelState.None;

	[HideInInspector]
	public SwordTutorialState ActualSwordState = SwordTutorialState.None;



	/// <summary>
	/// These are the entries InitTutorial picked for this level, or null when none is pending; the
	/// Start methods read them without null checks, so call a Start method only while its Is flag
	/// is set.
	/// </summary>
	private Tutorial CurrentSimpleTutorial;
	private GateTutorial CurrentGateTutorial;
	private EnviromentTutorial CurrentEnviromentTutorial;
	private FirstLevelTutorial CurrentFirstLevelTutorial;
	private SocialTutorial CurrentSocialTutorial;
	private SwordFeature CurrentSwordDialogTutorial;
	private SwordTutorial CurrentSwordTutorial;
	private FlagTutorial CurrentFlagTutorial;


	/// <summary>
	/// NextState writes these PlayerPrefs keys with 1 on completion. Simple and social both use
	/// "tut"+index. Gate and environment keys embed the entry's Level instead of its index, and the
	/// sword dialog key is the feature type's name.
	/// </summary>
	string keySimpleTutorial;
	string keySwordDialog;
	string keySocial;
	string keyGate;
	string keyEnviroment;
	string keyFirstLevel;
	string keySwordTutorial;
	string keyFlag;

	/// <summary>
	/// Clears the chosen entries and the current type, then runs each Check method for level. For
	/// every check that finds an index, it sets the flag, builds the done-key and stores the entry.
	/// Example: if entry 4 is a FlagTutorial for level 7 and "flagTut4" reads 0, calling with level
	/// 7 while on level 7 sets IsFlag and keyFlag = "flagTut4".
	/// </summary>
	public void InitTutorial(int level)
	{
		CurrentEnviromentTutorial =null;
		CurrentGateTutorial =null;
		CurrentSimpleTutorial = null;
		CurrentSocialTutorial = null;
		CurrentFirstLevelTutorial = null;
		CurrentSwordDialogTutorial = null;
		CurrentSwordTutorial = null;
		CurrentFlagTutorial = null;

		ActualTutorialType = TutorialType.None;

		int index;

		index = CheckFirstLevel (level);
		if (index >= 0) {
			IsFirstLevel = true;
			keyFirstLevel = "flvltut"+index;
			// The "as" cast cannot yield null here because CheckFirstLevel matched only
			// FirstLevelTutorial entries.
			CurrentFirstLevelTutorial = TutorialController.tutorialMap [index] as FirstLevelTutorial;
		}

		index = CheckFlag (level);
		if (index >= 0) {
			IsFlag = true;
			keyFlag = "flagTut"+index;
			CurrentFlagTutorial = TutorialController.tutorialMap [index] as FlagTutorial;
		}

		index = CheckSimple (level);
		if (index >= 0) {
			IsSimple = true;
			keySimpleTutorial = "tut"+index;
			CurrentSimpleTutorial = TutorialController.tutorialMap [index];
		}

		index = CheckSword (level);
		if (index >= 0) {
			IsSword = true;
			keySwordTutorial = "swordTut"+index;
			CurrentSwordTutorial = TutorialController.tutorialMap[index] as SwordTutorial;
		}
		
		index = CheckSocial (level);
		if (index >= 0) {
			IsSocial = true;
			keySocial = "tut"+index;
			CurrentSocialTutorial = TutorialController.tutorialMap [index] as SocialTutorial;
		}
		
		index = CheckGate (level);
		if (index >= 0) {
			IsGate = true;
			// The key uses the entry's Level, matching what CheckGate reads; e.g. a gate entry for
			// level 12 gives "tut_gate12".
			keyGate = "tut_gate"+TutorialController.tutorialMap [index].Level;
			CurrentGateTutorial = TutorialController.tutorialMap [index] as GateTutorial;
		}
		
		index = CheckEnviroment (level);
		if (index >= 0) {
			IsEnviroment = true;
			keyEnviroment = "tut_env"+TutorialController.tutorialMap [index].Level;
			CurrentEnviromentTutorial = TutorialController.tutorialMap [index] as EnviromentTutorial;
		}
		
		index = CheckSwordDialog (level);
		if (index >= 0) {
			IsSwordDialog = true;
			// Here index refers to SwordController's feature list, not to tutorialMap, and the key
			// is the feature's Type name.
			keySwordDialog = SwordController.GetFeatureList()[index].Type.ToString();
			CurrentSwordDialogTutorial = SwordController.GetFeatureList()[index];
		}

		// The pizza-menu prompt concerns the previous level and ignores the level argument: if a
		// new pizza unlocked at CurrentLevel - 1 and "tut_pizmnu"+that level is not 1, it is
		// pending; NextState writes that same key.
		if (PizzaMenuController.IsNewPizzaUnlocked (PlayerData.CurrentLevel - 1)) {
			int i = PlayerData.CurrentLevel - 1;
			if (PlayerPrefs.GetInt ("tut_pizmnu" + i, 0) != 1) {
				IsPizzaMenu = true;
			}
		}

	
	}
	
	/// <summary>
	/// Advances the tutorial of the given type by one step. Single-step types finish at once: they
	/// persist their key, clear their flag and entry, and reset ActualTutorialType to None.
	/// FirstLevel and Sword move through sub-states and finish only on their last step.
	/// </summary>
	public void NextState(TutorialType type)
	{
		switch (type) {
			
		case TutorialType.Simple:
			
			ActualTutorialType = TutorialType.None;
			PlayerPrefs.SetInt(keySimpleTutorial, 1);
			IsSimple = false;
			CurrentSimpleTutorial = null;
			
			break;

			
		// The last-level message has no done-key, so nothing is persisted; only the dimmer is
		// hidden.
		case TutorialType.LastLevel:

			ActualTutorialType = TutorialType.None;
			Dimm.Hide();
			
			break;


		case TutorialType.PizzaMenu:
			
			int prevLevel =  PlayerData.CurrentLevel-1;
			
			PlayerPrefs.SetInt("tut_pizmnu"+prevLevel,1);
			
			ActualTutorialType = TutorialType.None;
			
			IsPizzaMenu = false;
			
			break;

		case TutorialType.RateDialog:
			
			int lvl = PlayerData.CurrentLevel;
			
			// Unlike the pizza key, the rate key uses the current level, e.g. "rate9" on level 9.
			PlayerPrefs.SetInt("rate"+lvl,1);
			
			ActualTutorialType = TutorialType.None;
			
			IsRateDialog = false;
			
			break;

		case TutorialType.FirstLevel:

			// From Cook this points the hand at waypoint 2 and waits; from ClickWaypoint it
			// finishes; with state None it does nothing.
			if(ActualFirstLevelState == FirstLevelState.Cook)
			{

				// The hand sits 20 units left of and 39 units above waypoint 2, keeping the
				// waypoint's z.
				Vector3 pos = new Vector3(Waypoints.GetWayPoint(2).gameObject.transform.position.x - 20,
				                          Waypoints.GetWayPoint(2).gameObject.transform.position.y + 39,
				                          Waypoints.GetWayPoint(2).gameObject.transform.position.z);
				Hand.Show(pos,false);
				ActualFirstLevelState = FirstLevelState.ClickWaypoint;
				
			}
			else if(ActualFirstLevelState == FirstLevelState.ClickWaypoint)
			{
				Hand.Hide();
				ActualTutorialType = TutorialType.None;
				IsFirstLevel = false;
				PlayerPrefs.SetInt(keyFirstLevel, 1);
				CurrentFirstLevelTutorial = null;
				ActualFirstLevelState = FirstLevelState.None;
			}

			break;

		case TutorialType.Flag:
			IsFlag = false;
			PlayerPrefs.SetInt(keyFlag, 1);
			CurrentFlagTutorial = null;
			ActualTutorialType = TutorialType.None;
			break;

		case TutorialType.Sword:
			
			if(ActualSwordState == SwordTutorialState.Cook)
			{
				
				// StartSwordTutorial enters Cook only when Xclick is set, so this repeats the
				// feature-highlight setup it does for tutorials without Xclick, after moving the
				// dimmer from local z 21 to 120.
				if(CurrentSwordTutorial.Xclick)
				{
					Dimm.transform.localPosition = new Vector3(Dimm.transform.localPosition.x, Dimm.transform.localPosition.y, 120);
					Hand.Show(PanelSword.GetFeaturePosition(CurrentSwordTutorial.Type),false);
					PanelSword.BringFeatureToTop(CurrentSwordTutorial.Type);
					PanelSword.ShowSelector();
					// The next feature item click calls OnSwordItemClick, which calls NextState
					// again to reach UpgradeClick.
					PanelSword.OnItemClicked += OnSwordItemClick;
					ActualSwordState = SwordTutorialState.FeatureClick;
					InputBlocker.gameObject.SetActive(true);
				}

				
			}
			else if(ActualSwordState == SwordTutorialState.FeatureClick)
			{
				
				// The highlighted feature is lowered and the upgrade button brought forward
				// instead; both upgrade events are subscribed so that the upgrade click drives the
				// next step.
				PanelSword.ShowSelector();
				PanelSword.BringFeatureBack(CurrentSwordTutorial.Type);
				PanelSword.OnUpgradeClicked += HandleOnUpgradeClicked;
				PanelSword.OnBeforeUpgradeClicked += HandleOnBeforeUpgradeClicked;
				PanelSword.UpgradeBtnToTopZ();
				Hand.MoveTo(PanelSword.GetUpgradeBtnPosition());
				ActualSwordState = SwordTutorialState.UpgradeClick;
			}
			else if(ActualSwordState == SwordTutorialState.UpgradeClick)
			{
				
				// Without Xclick the tutorial ends right after the upgrade; with it, the hand
				// moves to the X button and one more step remains.
				if(CurrentSwordTutorial.Xclick)
				{
					Hand.MoveTo(PanelSword.GetXBtnPosition());
					PanelSword.BringXToTop();
					InputBlocker.SetActive(true);
					ActualSwordState = SwordTutorialState.XClick;
				}
				else
				{
					// Finishing removes all three PanelSword handlers and the input blocker, then
					// persists the done-key.
					Hand.Hide();
					ActualTutorialType = TutorialType.None;
					ActualSwordState = SwordTutorialState.None;
					IsSword = false;
					CurrentSwordTutorial = null;
					PanelSword.OnItemClicked -= OnSwordItemClick;
					PanelSword.OnBeforeUpgradeClicked -= HandleOnBeforeUpgradeClicked;
					PanelSword.OnUpgradeClicked -= HandleOnUpgradeClicked;
					InputBlocker.SetActive(false);
					PlayerPrefs.SetInt (keySwordTutorial, 1);
				}

				
			}
			else if(ActualSwordState == SwordTutorialState.XClick)
			{
				
				Hand.Hide();
				ActualTutorialType = TutorialType.None;
				ActualSwordState = SwordTutorialState.None;
				PanelSword.BringXBack();
				IsSword = false;
				CurrentSwordTutorial = null;
				PanelSword.OnItemClicked -= OnSwordItemClick;
				PanelSword.OnBeforeUpgradeClicked -= HandleOnBeforeUpgradeClicked;
				PanelSword.OnUpgradeClicked -= HandleOnUpgradeClicked;
				InputBlocker.SetActive(false);
				PlayerPrefs.SetInt (keySwordTutorial, 1);
				
			}
			
			break;

		case TutorialType.Socials:
			ActualTutorialType = TutorialType.None;
			PlayerPrefs.SetInt(keySocial, 1);
			IsSocial = false;
			CurrentSocialTutorial = null;
			break;

		case TutorialType.SwordDialog:
			PlayerPrefs.SetInt(keySwordDialog, 1);
			ActualTutorialType = TutorialType.None;
			IsSwordDialog = false;
			CurrentSwordDialogTutorial = null;
			break;

		case TutorialType.Gate:
			// OnGateCookHide passes the tutorial keys to the unlock dialog before the gate
			// tutorial is marked done.
			OnGateCookHide();
			ActualTutorialType = TutorialType.None;
			PlayerPrefs.SetInt(keyGate, 1);
			CurrentGateTutorial = null;
			IsGate = false;
			break;

		case TutorialType.Enviroment:
			Dimm.Hide();
			ActualTutorialType = TutorialType.None;
			PlayerPrefs.SetInt(keyEnviroment, 1);
			CurrentEnviromentTutorial = null;
			IsEnviroment = false;
			break;


		}
	}

	/// <summary>
	/// True while any listed flag is set; IsSocial and IsSword are not part of this check.
	/// </summary>
	public bool TutorialComming()
	{
		return IsSimple || IsGate || IsEnviroment || IsPizzaMenu || IsSwordDialog || IsFirstLevel || IsFlag || IsRateDialog;
	}

	/// <summary>
	/// True during sword, flag and gate tutorials and during the waypoint-click step of the
	/// first-level tutorial; its cook step and all other types return false.
	/// </summary>
	public bool LockBackButton()
	{
		if(ActualTutorialType == TutorialType.Sword || ActualTutorialType == TutorialType.Flag || ActualTutorialType == TutorialType.Gate || (ActualTutorialType == TutorialType.FirstLevel && ActualFirstLevelState == FirstLevelState.ClickWaypoint))
		{
			return true;
		}

		return false;
	}

	public void HideDimm()
	{
		Dimm.Hide();
	}
	/// <summary>
	/// Returns the index of the first tutorialMap entry that is none of the six specialised types,
	/// belongs to the current level and still reads 0 at "tut"+index. GetInt returns 0 for a
	/// missing key, so an unseen tutorial counts as pending. Returns -1 if nothing matches or if
	/// level is not the current level.
	/// </summary>
	private int CheckSimple(int level)
	{
		for (int i = 0; i<TutorialController.tutorialMap.Count; i++) {

			if (!(TutorialController.tutorialMap [i] is GateTutorial) &&
			    !(TutorialController.tutorialMap [i] is FirstLevelTutorial) &&
			    !(TutorialController.tutorialMap [i] is FlagTutorial) &&
			    !(TutorialController.tutorialMap [i] is EnviromentTutorial) &&
			    !(TutorialController.tutorialMap [i] is SocialTutorial) &&
			    !(TutorialController.tutorialMap [i] is SwordTutorial) &&
			    PlayerData.CurrentLevel == TutorialController.tutorialMap [i].Level && 
			    PlayerData.CurrentLevel == level &&
			    PlayerPrefs.GetInt ("tut" + i) == 0) {
				return i;
			}
		}
		
		return -1;
	}

	/// <summary>
	/// True when level appears in TutorialController.rateDialogLevels; false for an empty array.
	/// </summary>
	private bool CheckRateDialog(int level)
	{
		for (int i = 0; i<TutorialController.rateDialogLevels.Length; i++) {
					
			if(level == TutorialController.rateDialogLevels[i])
			{
				return true;
			}
		}
		
		return false;
	}

	/// <summary>
	/// Same scan as CheckSimple, restricted to FlagTutorial entries and the "flagTut"+index key.
	/// </summary>
	private int CheckFlag(int level)
	{
		for (int i = 0; i<TutorialController.tutorialMap.Count; i++) {
			if (TutorialController.tutorialMap [i] is FlagTutorial && 
			    PlayerData.CurrentLevel == TutorialController.tutorialMap [i].Level &&
			    PlayerData.CurrentLevel == level && 
			    PlayerPrefs.GetInt ("flagTut" + i) == 0) {
				return i;
			}
		}
		
		return -1;
	}

	/// <summary>
	/// Same scan for SwordTutorial entries and the "swordTut"+index key.
	/// </summary>
	private int CheckSword(int level)
	{
		for (int i = 0; i<TutorialController.tutorialMap.Count; i++) {
			if (TutorialController.tutorialMap [i] is SwordTutorial && 
			    PlayerData.CurrentLevel == TutorialController.tutorialMap [i].Level &&
			    PlayerData.CurrentLevel == level && 
			    PlayerPrefs.GetInt ("swordTut" + i) == 0) {
				return i;
			}
		}
		
		return -1;
	}

	/// <summary>
	/// Same scan for FirstLevelTutorial entries and the "flvltut"+index key.
	/// </summary>
	private int CheckFirstLevel(int level)
	{
		for (int i = 0; i<TutorialController.tutorialMap.Count; i++) {
			if (TutorialController.tutorialMap [i] is FirstLevelTutorial && 
			    PlayerData.CurrentLevel == TutorialController.tutorialMap [i].Level &&
			    PlayerData.CurrentLevel == level && 
			    PlayerPrefs.GetInt ("flvltut" + i) == 0) {
				return i;
			}
		}
		
		return -1;
	}

	/// <summary>
	/// Matches a feature whose UnlockLevel is one below the current level, so the dialog comes on
	/// the level after the unlock: a feature unlocking at 5 shows on level 6 if its Type-named key
	/// is 0.
	/// </summary>
	private int CheckSwordDialog(int level)
	{
		for (int i = 0; i<SwordController.GetFeatureList().Count; i++) {
			if (
				PlayerData.CurrentLevel == SwordController.GetFeatureList()[i].UnlockLevel+1 && 
			    PlayerData.CurrentLevel == level && 
			    PlayerPrefs.GetInt (SwordController.GetFeatureList()[i].Type.ToString()) == 0) {
				return i;
			}
		}
		
		return -1;
	}

	/// <summary>
	/// Skipped entirely while FB.IsLoggedIn is true; otherwise it matches a SocialTutorial for this
	/// level whose "tut"+index key is 0.
	/// </summary>
	private int CheckSocial(int level)
	{
		for (int i = 0; i<TutorialController.tutorialMap.Count; i++) {
			if(TutorialController.tutorialMap[i] is SocialTutorial && !FB.IsLoggedIn &&
			    TutorialController.tutorialMap[i].Level == level && 
			    PlayerData.CurrentLevel == level && 
			   PlayerPrefs.GetInt("tut"+i) == 0)
			{
				return i;
			}
		}
		
		return -1;
	}

	/// <summary>
	/// Reads the done-key by the entry's Level, so two gate entries on the same level share one
	/// key.
	/// </summary>
	private int CheckGate(int level)
	{
		for (int i = 0; i<TutorialController.tutorialMap.Count; i++) {
			if(TutorialController.tutorialMap[i] is GateTutorial && 
			    TutorialController.tutorialMap[i].Level == level && 
				PlayerData.CurrentLevel == level &&
				PlayerPrefs.GetInt("tut_gate"+TutorialController.tutorialMap[i].Level, 0)==0)
			{
				return i;
			}
		}
		
		return -1;
	}

	private int CheckEnviroment(int level)
	{
		for (int i = 0; i<TutorialController.tutorialMap.Count; i++) {
			if(TutorialController.tutorialMap[i] is EnviromentTutorial && 
			    TutorialController.tutorialMap[i].Level == level && 
			   PlayerData.CurrentLevel == level &&
				PlayerPrefs.GetInt("tut_env"+TutorialController.tutorialMap[i].Level, 0)==0)
			{
				return i;
			}
		}
		
		return -1;
	}

	/// <summary>
	/// Each Start method sets ActualTutorialType first so that later NextState and LockBackButton
	/// calls see the running tutorial; this one dims the screen and shows the cook with the simple
	/// entry's text.
	/// </summary>
	public void StartSimpleTutorial()
	{
		ActualTutorialType = TutorialType.Simple;
		Dimm.Show(0.5f);
		Cook.Init(ScriptCook.Type.Tutorial,640f, false);
		Cook.AddBubble(CurrentSimpleTutorial.Text);
		Cook.ShowCook();
	}
	
	
	/// <summary>
	/// Only records the type and shows nothing itself; NextState(PizzaMenu) later persists the key.
	/// </summary>
	public void StartPizzaMenu()
	{
		ActualTutorialType = TutorialType.PizzaMenu;
	}
	
	
	public void StartRateDialog()
	{
		ActualTutorialType = TutorialType.RateDialog;
	}
	/// <summary>
	/// The flag bubble also carries the entry's icons besides its text.
	/// </summary>
	public void StartFlagTutorial()
	{
		ActualTutorialType = TutorialType.Flag;
		Dimm.Show(0.5f);
		Cook.Init(ScriptCook.Type.Tutorial, 640f, false);
		Cook.AddBubble(CurrentFlagTutorial.Text, CurrentFlagTutorial.icons);
		Cook.ShowCook();
	}

	/// <summary>
	/// The text comes from the localisation key MapPremium.LastLevelText rather than from a
	/// tutorial entry.
	/// </summary>
	public void LastLevelCook()
	{
		ActualTutorialType = TutorialType.LastLevel;
		Dimm.Show(0.5f);
		Cook.Init(ScriptCook.Type.Tutorial, 640f, false);
		Cook.AddBubble(LanguageManager.Instance.GetTextValue("MapPremium.LastLevelText"));
		Cook.ShowCook();
	}
	
	public void StartFirstLevelTutorial()
	{
		ActualTutorialType = TutorialType.FirstLevel;
		ActualFirstLevelState = FirstLevelState.Cook;
		Dimm.Show(0.5f);
		Cook.Init(ScriptCook.Type.Tutorial,640f, false);
		Cook.AddBubble(CurrentFirstLevelTutorial.Text);
		Cook.ShowCook();
	}

	/// <summary>
	/// The social tutorial uses the Facebook reward dialog in place of the cook bubble.
	/// </summary>
	public void StartSocialTutorial()
	{
		ActualTutorialType = TutorialType.Socials;

		DialogFacebookReward.Init(true);
		DialogFacebookReward.ShowDialog();
	}

	/// <summary>
	/// Fills the new-feature dialog with the chosen sword feature and the tutorial cook, then shows
	/// and animates it.
	/// </summary>
	public void StartSwordDialog()
	{
		ActualTutorialType = TutorialType.SwordDialog;
		
		DialogNewFeature.InitBlade(CurrentSwordDialogTutorial);
		DialogNewFeature.InitCook(new ScriptCook.Type[]{ScriptCook.Type.Tutorial});
		DialogNewFeature.ShowDialog();
		DialogNewFeature.AnimAfterShow();
	}

	public void StartGateTutorial()
	{
		ActualTutorialType = TutorialType.Gate;
		Cook.Init(ScriptCook.Type.Tutorial, 640f, false);
		Cook.AddBubble(CurrentGateTutorial.Text);
		Dimm.Show(0.5f);
		Cook.ShowCook();
	}

	private void OnGateCookHide()
	{
		DialogUnlock.AddKeysOnTutorial();
	}

	/// <summary>
	/// The cook type, x position and flip come from the environment entry rather than the fixed
	/// values used by the other bubbles.
	/// </summary>
	public void StartEnviromentTutorial()
	{
		ActualTutorialType = TutorialType.Enviroment;
		Dimm.Show(0.5f);
		Cook.Init(CurrentEnviromentTutorial.CookType, CurrentEnviromentTutorial.PosX, CurrentEnviromentTutorial.Flip);
		Cook.AddBubble(CurrentEnviromentTutorial.Text);
		Cook.ShowCook();
	}

	/// <summary>
	/// With Xclick it shows the cook bubble first, with the dimmer at local z 21, and waits in Cook
	/// for NextState. Without Xclick it goes straight to highlighting the feature in PanelSword,
	/// subscribing to item clicks and enabling the input blocker in FeatureClick.
	/// </summary>
	public void StartSwordTutorial()
	{
		ActualTutorialType = TutorialType.Sword;

		if(CurrentSwordTutorial.Xclick)
		{
			ActualSwordState = SwordTutorialState.Cook;
			Cook.Init(ScriptCook.Type.Tutorial,640f, false);
			Cook.AddBubble(CurrentSwordTutorial.Text);
			Dimm.Show(0.5f);
			Dimm.transform.localPosition = new Vector3(Dimm.transform.localPosition.x, Dimm.transform.localPosition.y, 21);
			Cook.ShowCook();
		}
		else
		{
			Hand.Show(PanelSword.GetFeaturePosition(CurrentSwordTutorial.Type), false);
			PanelSword.BringFeatureToTop(CurrentSwordTutorial.Type);
			PanelSword.ShowSelector();

			PanelSword.OnItemClicked +=OnSwordItemClick;
			ActualSwordState = SwordTutorialState.FeatureClick;
			InputBlocker.gameObject.SetActive(true);
		}

	}

	/// <summary>
	/// Any item click advances the tutorial, whichever feature f is.
	/// </summary>
	private void OnSwordItemClick(FeatureSetter f)
	{
		NextState(TutorialType.Sword);
	}

    /// <summary>
    /// In the sword tutorial's FeatureClick or UpgradeClick state, this returns the upgrade button
    /// to its default z and fades the hand; HandleOnUpgradeClicked then advances the step.
    /// </summary>
    private void HandleOnBeforeUpgradeClicked()
    {
		if(ActualTutorialType == TutorialType.Sword)
		{
	        if (ActualSwordState == SwordTutorialState.UpgradeClick)
	        {
	            PanelSword.UpgradeBtnBackToDefaultZ();
	            Hand.HideToAlpha();
	        }

			if (ActualSwordState == SwordTutorialState.FeatureClick)
	        {
	            PanelSword.UpgradeBtnBackToDefaultZ();
	            Hand.HideToAlpha();
	        }
		}
    }

    private void HandleOnUpgradeClicked()
    {
		NextState (TutorialType.Sword);
    }

	/// <summary>
	/// Hides only while the cook is on, so repeated calls do nothing further.
	/// </summary>
	public void HideCook()
	{
		if (Cook.CurrentState == ScriptCook.State.On)
		{
			Cook.HideCook();
		}
	}

	/// <summary>
	/// Hides the dimmer, then waits for the flag animation on the waypoint numbered by flagOnLevel;
	/// CurrentFlagTutorial must still be set, i.e. this must run before NextState(Flag) clears it.
	/// </summary>
	public IEnumerator FlagAnim()
	{
		Dimm.Hide();
		WayPointAttribs flagLevel = Waypoints.GetWayPoint(CurrentFlagTutorial.flagOnLevel);
		yield return StartCoroutine(flagLevel.AnimShowFlag());
	}

	/// <summary>
	/// Returns the first FlagTutorial in tutorialMap regardless of level or completion, or null if
	/// there is none.
	/// </summary>
	public FlagTutorial GetFlagTutorial()
	{
		for (int i = 0; i<TutorialController.tutorialMap.Count; i++) {
			if (TutorialController.tutorialMap [i] is FlagTutorial) {
				return TutorialController.tutorialMap [i] as FlagTutorial;
			}
		}

		return null;
	}

	/// <summary>
	/// Clears every pending flag but leaves the chosen entries, keys, sub-states and
	/// ActualTutorialType unchanged.
	/// </summary>
	public void Reset()
	{
		IsFirstLevel = false;
		IsSimple = false;
		IsSocial = false;
		IsGate = false;
		IsEnviroment = false;
		IsSwordDialog = false;
		IsPizzaMenu = false;
		IsSword = false;
		IsFlag = false;
		IsRateDialog = false;
	}
}
