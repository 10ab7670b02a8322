/*
 * Runs the main menu scene. Awake hides the Facebook button, passes it and the settings dialog to
 * SocialWrapper, and picks texture quality, physics rate and frame rate from the device. Start
 * sets the language and does first-visit work: the version check, the level download, a pending
 * money credit and the cross-scene controller. It then starts the social layer and the music. Menu
 * actions (play, opening and closing the menu bar, the back key, a background tap) run coroutine
 * sequences that tween the play and Facebook buttons, the logo and the clouds. The isAnimation
 * flag, together with StopAllCoroutines, keeps a new sequence from starting over one that is still
 * running.
 */
using UnityEngine;
using System;
using System.Collections;
using SmartLocalization;
using Facebook.MiniJSON;

public class SceneMenuController : MonoBehaviour 
{		
	[SerializeField] private FacebookDialog facebookDialog;
	[SerializeField] private ResetDataDialog resetDataDialog;
	[SerializeField] private QuitDialog quitDialog;
	[SerializeField] private ScriptMenuBar menuBar;
	[SerializeField] private ScriptMenuButton settingsButton;
	[SerializeField] private GameObject playButton;
	[SerializeField] private GameObject facebookButton;
	[SerializeField] private GameObject gameLogo;
	[SerializeField] private GameObject clouds;
	[SerializeField] private ScriptDimm dimm;
	[SerializeField] private AudioClip music;
	
	
	/// <summary>
	/// Set when a sequence starts. The menu bar sequences clear it when they finish. Play never
	/// clears it, because its sequence ends by loading another scene.
	/// </summary>
	private bool isAnimation;
	/// <summary>
	/// This is an instance field, so it is false again on every menu load. Only the first connected
	/// Start can set it. While it is true, the back key is ignored and SocialWrapper.Init is
	/// skipped.
	/// </summary>
	private bool isOldVersion;
	
	[SerializeField] private SettingsDialog DialogSettings;
	
	/// <summary>
	/// Static, so it survives scene reloads. It is cleared only after a Start that had a
	/// connection, so offline visits repeat the first-visit block.
	/// </summary>
	private static bool bFirstStart = true;
	
	private void Awake () 
	{		
		facebookButton.SetActive(false);
		SocialWrapper.btnFacebook = facebookButton;
		SocialWrapper.DialogSettings = DialogSettings;
		
		SetAutoQualityLevel();		
	}
	
	/// <summary>
	/// Chooses a tier from graphics memory (MB) and core count. At 128 or less: textures drop one
	/// mip level, physics runs at 60 Hz, and the frame target is 30 fps. Above 256: full textures,
	/// 120 Hz physics and 60 fps. Between those, the high tier needs more than two cores. For
	/// example, 256 MB with 2 cores gets the low tier.
	/// </summary>
	private void SetAutoQualityLevel()
	{		

		if(SystemInfo.graphicsMemorySize <= 128)
		{
			QualitySettings.masterTextureLimit = 1;
			Time.fixedDeltaTime = 1f/60f;
			Application.targetFrameRate = 30;
		}
		else if(SystemInfo.graphicsMemorySize <= 256)
		{
			if (SystemInfo.processorCount > 2)
			{
				QualitySettings.masterTextureLimit = 0;	
				Time.fixedDeltaTime = 1f/120f;
				Application.targetFrameRate = 60;
			}
			else
			{
				QualitySettings.masterTextureLimit = 1;	
				Time.fixedDeltaTime = 1f/60f;
				Application.targetFrameRate = 30;
			}				
		}
		else
		{
			QualitySettings.masterTextureLimit = 0;
			Time.fixedDeltaTime = 1f/120f;
			Application.targetFrameRate = 60;		
		}
	}
	
	private void Start()
	{			
		if(bFirstStart)
		{
			SetLanguage();
			
			if(Common.IsInternetConnection)
			{
				// Read before Download starts and before the first-start flag is cleared. The
				// reset dialog itself is started further down.
				isOldVersion = resetDataDialog.isOldVersion();
				
				ScriptLevelUpdater.Download();			
				
				bFirstStart = false;
			}
			
			// Offline this block runs on each visit; the start is logged and the controller made
			// once, and kept across scenes, so there is one instance.
			if (FindObjectOfType<CrossSceneController>() == null)
			{
				Analytics.LogApplicationStart();
				
				GameObject obj = new GameObject("CrossSceneController");
				obj.AddComponent<CrossSceneController>();
				DontDestroyOnLoad(obj);
			}
			
			// This block is also reached offline, but isOldVersion can only be true when the
			// connected branch above has set it.
			if(isOldVersion)
			{
				StartCoroutine(ShowResetDataDialog());
			}
			
			// A positive amount stored under this key is credited to the player once. It is then
			// set to zero, so later starts add nothing.
			if(PlayerPrefs.GetInt("compfrupdte",0)>0){
				PlayerData.AddMoney(PlayerPrefs.GetInt("compfrupdte",0));
				PlayerPrefs.SetInt("compfrupdte",0);
			}

		}
		
		// On later visits isOldVersion is false, so Init runs on every menu load except the one
		// that shows the reset dialog.
		if(!isOldVersion)
		{
			SocialWrapper.Init(facebookDialog);
		}
				
		ScriptAudio.PlayMusic(music);
	}
	
	private IEnumerator ShowResetDataDialog()
	{
		// Waits two frames before the dialog is set up, so it opens after the scene's first frames
		// have run.
		yield return null;
		yield return null;
		
		resetDataDialog.Init();
		resetDataDialog.ShowDialog();
		// The data is reset as soon as the dialog is shown, not in response to a choice in it.
		resetDataDialog.resetData();
	}

	/// <summary>
	/// Priority order: the language saved under user_lang, then the system language if it is
	/// supported, then English. The chosen code also becomes defaultLanguage. A missing key reads
	/// back empty and falls through to the system language.
	/// </summary>
	private void SetLanguage()
	{		
		LanguageManager.SetDontDestroyOnLoad();
		
		
		
		string	cachedLanguage	=	PlayerPrefs.GetString("user_lang",string.Empty);
		
		if (!cachedLanguage.Equals(string.Empty))
		{
				LanguageManager.Instance.ChangeLanguage(cachedLanguage);				
				LanguageManager.Instance.defaultLanguage = cachedLanguage;
		}
		else
		{			
			string gameLanguage = LanguageManager.Instance.GetSupportedSystemLanguageCode();
			
			if(LanguageManager.Instance.IsLanguageSupported(gameLanguage))
			{
				LanguageManager.Instance.ChangeLanguage(gameLanguage);
				
				LanguageManager.Instance.defaultLanguage = gameLanguage;
			}
			else
			{  
                LanguageManager.Instance.ChangeLanguage("en");
                LanguageManager.Instance.defaultLanguage = "en";
			}
        }
    }
		
	private void Update() 
	{
		// An open dialog is closed first. With no dialog, an open menu bar is hidden. Any other
		// bar state except Showing opens the quit dialog, so a bar that is still sliding in
		// ignores the key.
		if(Input.GetKeyDown(KeyCode.Escape) && !isOldVersion)
		{
			Dialog dialog = Dialog.GetActiveDialog();
			
			if(dialog == null)
			{
				if(menuBar.state == ScriptMenuBar.State.On)
				{
					HideMenuBar();
				}
				else if(menuBar.state != ScriptMenuBar.State.Showing)
				{
					quitDialog.ShowDialog();
				}
			}
			else
			{
				dialog.CloseDialog();
			}
		}
	}
	
	/// <summary>
	/// Same as the back key, except it never opens the quit dialog and it is not blocked by
	/// isOldVersion.
	/// </summary>
	private void BackgroundTap()
	{
		Dialog dialog = Dialog.GetActiveDialog();
		
		if(dialog == null)
		{
			if(menuBar.state == ScriptMenuBar.State.On)
			{
				HideMenuBar();
			}
		}
		else
		{
			dialog.CloseDialog();
		}		
	}
	
	private void ConnectToFacebook()
	{
		SocialWrapper.Login(SocialWrapper.ConnectLocation.Menu);
	}
	
	private void Play()
	{		
		// The flag and the disabled collider stop a second tap from restarting. StopAllCoroutines
		// ends any tween left over from an earlier sequence.
		if(!isAnimation)
		{
			isAnimation = true;
	
			playButton.GetComponent<Collider>().enabled= false;
		
			StopAllCoroutines();
			StartCoroutine(AnimPlay());
		}	
	}
	
	/// <summary>
	/// Timeline: the settings and play buttons leave at 0 s, the Facebook button at 0.2 s, and the
	/// clouds and logo at 0.5 s. The scene choice waits for the logo tween, which takes about 0.36
	/// s at rate 2.8.
	/// </summary>
	private IEnumerator AnimPlay()
	{
		settingsButton.Hide();
		
		StartCoroutine(HidePlayButton());	
		
		yield return new WaitForSeconds(0.2f);
		StartCoroutine(HideFacebookButton());
		
		yield return new WaitForSeconds(0.3f);
		StartCoroutine(AnimClouds());
		yield return StartCoroutine(MoveGameLogo(new Vector3(0, gameLogo.transform.localPosition.y, gameLogo.transform.localPosition.z)));				
		
		// A player with no scores yet is charged one try, logged, and sent straight to level 1 in
		// the game scene. Everyone else goes to the map. Both routes set LoadingScript's static
		// fields before loading the loading scene.
		if(PlayerData.scores.Count < 1)
		{
			PlayerData.AddTryCharge(1);
			Analytics.LogLevelPlay(1, 0);
			
			LoadingScript.zemegulaLoading = true;
			LoadingScript.LevelName = "sceneGame";
			LoadingScript.prevScene = LoadingScript.sceneType.Menu;
			
			PlayerPrefs.SetInt("level", 1);
		}
		else
		{
			LoadingScript.zemegulaLoading = true;
			LoadingScript.LevelName = "sceneMap";
			LoadingScript.prevScene = LoadingScript.sceneType.Menu;
		}
		Application.LoadLevel("sceneLoading");
	}
	
	private void ShowSettingsDialog()
	{
		DialogSettings.ShowDialog();
	}
	
	private void ShowMenuBar()
	{
		if(!isAnimation)
		{
			isAnimation = true;
			
			StopAllCoroutines();
			StartCoroutine(AnimShowMenuBar());
		}
	}
	
	/// <summary>
	/// The same exit as Play with shorter gaps, but the menu bar slides in instead of a scene load.
	/// isAnimation is cleared only when the logo tween ends.
	/// </summary>
	private IEnumerator AnimShowMenuBar()
	{
		settingsButton.Hide();
		
		StartCoroutine(HidePlayButton());
		
		yield return new WaitForSeconds(0.1f);
		StartCoroutine(HideFacebookButton());
		
		yield return new WaitForSeconds(0.2f);
		menuBar.Show();
		yield return StartCoroutine(MoveGameLogo(new Vector3(0, gameLogo.transform.localPosition.y, gameLogo.transform.localPosition.z)));
		
		isAnimation = false;
	}
	
	private void HideMenuBar()
	{
		if(!isAnimation)
		{
			isAnimation = true;
		
			StopAllCoroutines();
			StartCoroutine(AnimHideMenuBar());
		}
	}
	
	/// <summary>
	/// Reverses AnimShowMenuBar. The bar closes, the logo returns to x -200 after 0.1 s, the play
	/// button comes back at 0.3 s, and the settings and Facebook buttons at 0.4 s. The flag clears
	/// after the Facebook tween.
	/// </summary>
	private IEnumerator AnimHideMenuBar()
	{
		menuBar.Close();
		
		yield return new WaitForSeconds(0.1f);
		StartCoroutine(MoveGameLogo(new Vector3(-200, gameLogo.transform.localPosition.y, gameLogo.transform.localPosition.z)));
		
		yield return new WaitForSeconds(0.2f);
		StartCoroutine(ShowPlayButton());
		
		yield return new WaitForSeconds(0.1f);
		settingsButton.Show();
		yield return StartCoroutine(ShowFacebookButton());
		
		isAnimation = false;
	}	
		
	/// <summary>
	/// The four button tweens share one pattern. t rises by 4 per second, so each takes about a
	/// quarter second; x 880 is the hidden spot and x 380 the shown spot. y and z are kept.
	/// </summary>
	private IEnumerator HidePlayButton()
	{
		Vector3 startPosition = playButton.transform.localPosition;
		Vector3 finalPosition = new Vector3(880, startPosition.y, startPosition.z);
		
		float t = 0;
		
		// t is advanced after the yield, so the first frame draws t = 0. Because t can pass 1
		// inside the loop, the last drawn frame is below 1, and the assignment after the loop
		// snaps to the exact target.
		while(t < 1)
		{			
			playButton.transform.localPosition = myTween.easeInBack(startPosition, finalPosition, t);
			
			yield return null;
			
			t += 4*Time.deltaTime;
		}
		
		playButton.transform.localPosition = finalPosition;
	}
	
	private IEnumerator ShowPlayButton()
	{
		Vector3 startPosition = playButton.transform.localPosition;
		Vector3 finalPosition = new Vector3(380, startPosition.y, startPosition.z);
		
		float t = 0;
		
		while(t < 1)
		{			
			playButton.transform.localPosition = myTween.easeOutBack(startPosition, finalPosition, t);
			
			yield return null;
			
			t += 4*Time.deltaTime;
		}
		
		playButton.transform.localPosition = finalPosition;
	} 
	
	private IEnumerator HideFacebookButton()
	{
		Vector3 startPosition = facebookButton.transform.localPosition;
		Vector3 finalPosition = new Vector3(880, startPosition.y, startPosition.z);
		
		float t = 0;
		
		while(t < 1)
		{			
			facebookButton.transform.localPosition = myTween.easeInBack(startPosition, finalPosition, t);
			
			yield return null;
			
			t += 4*Time.deltaTime;
		}
		
		facebookButton.transform.localPosition = finalPosition;
	}
	
	private IEnumerator ShowFacebookButton()
	{
		Vector3 startPosition = facebookButton.transform.localPosition;
		Vector3 finalPosition = new Vector3(380, startPosition.y, startPosition.z);
		
		float t = 0;
		
		while(t < 1)
		{			
			facebookButton.transform.localPosition = myTween.easeOutBack(startPosition, finalPosition, t);
			
			yield return null;
			
			t += 4*Time.deltaTime;
		}
		
		facebookButton.transform.localPosition = finalPosition;
	}
	
	/// <summary>
	/// Starts from wherever the logo is now, so a tween started part-way through another begins
	/// from the current position instead of jumping.
	/// </summary>
	private IEnumerator MoveGameLogo(Vector3 finalPosition)
	{
		Vector3 startPosition = gameLogo.transform.localPosition;
		
		float t = 0;
		
		while(t < 1)
		{			
			gameLogo.transform.localPosition = myTween.easeOutBack(startPosition, finalPosition, t);
			
			yield return null;
			
			t += 2.8f*Time.deltaTime;
		}
		
		gameLogo.transform.localPosition = finalPosition;
	}
	
	/// <summary>
	/// Fades the cloud alpha to 0 in half a second (rate 2). Reading Renderer.material gives the
	/// clouds their own material instance.
	/// </summary>
	private IEnumerator AnimClouds()
	{
		Color startColor = clouds.GetComponent<Renderer>().material.color;
		Color finalColor = new Color(startColor.r, startColor.g, startColor.b, 0);
		
		float t = 0;
		
		while(t < 1)
		{
			clouds.GetComponent<Renderer>().material.color = Color.Lerp(startColor, finalColor, t);
			
			yield return null;
			
			t += 2*Time.deltaTime;
		}	
		
		clouds.GetComponent<Renderer>().material.color = finalColor;
	}	
}
