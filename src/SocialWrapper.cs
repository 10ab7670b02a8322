/*
 * Connects the game to the Facebook SDK through static state and callbacks. Init keeps the dialog,
 * subscribes to its status changes and starts the SDK; if the user is already logged in when
 * initialisation completes, the logged-in path runs at once. A user-driven Login shows the
 * connecting dialog first, and FB.Login starts only once that dialog reports it is fully shown.
 * FB.Login's callback either continues to OnLoggedIn or shows the failure dialog. OnLoggedIn
 * requests the profile with friends, whose response fills PlayerData, and app requests report back
 * through shared cancelled and sent callbacks.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using Facebook;
using SimpleJSON;

public static class SocialWrapper {

	public enum ConnectLocation { Undefined, NoLives, Gate, FriendsList, Settings, Menu, RewardDialog, Leaderboard }
	/// <summary>
	/// Set by Login and read when logging the connect, so it names where the last click-initiated
	/// login came from.
	/// </summary>
	static ConnectLocation connectLocation;

	// делегаты
	public delegate void CallbackFunctionVoid();
	public delegate void CallbackFunctionWithStringArray(string[] str);

	public static CallbackFunctionVoid LoggedInCallback;
	public static CallbackFunctionVoid LoggedOutCallback;
	public static CallbackFunctionVoid GotPlayerInfoCallback;
	public static CallbackFunctionWithStringArray RequestsSentCallback;
	public static CallbackFunctionVoid RequestsCancelledCallback;

	private static bool isInitialised;
	/// <summary>
	/// isLoginClicked marks a login begun by Login; isLogin carries that mark into the profile
	/// response so analytics run only for user-initiated connects.
	/// </summary>
	private static bool isLoginClicked, isLogin;
	public static bool isFacebookActive { get; private set; }
	public static FacebookDialog facebookDialog { get; private set; }

	public static SettingsDialog DialogSettings;
	public static GameObject btnFacebook;

	static SocialWrapper() {
		isFacebookActive = false;
	}

	public static void Init(FacebookDialog facebookDialog) {
		SocialWrapper.facebookDialog = facebookDialog;
		facebookDialog.OnStatusChanged += OnFacebookDialogStatusChange;
		if (btnFacebook != null)
			btnFacebook.SetActive(!FB.IsLoggedIn);
		FB.Init(onInitComplete, onHideUnity);
	}
	
	static void onInitComplete() {
		// Guards against a repeated completion notice running the logged-in path twice.
		if (isInitialised)
			return;
		isInitialised = true;
		if (FB.IsLoggedIn) {
			OnLoggedIn();
		}
	}
	
	static void onHideUnity(bool isGameShown) {

	}
	
	static void OnLoggedIn() {
		FB.API("/me?fields=id,first_name,last_name,birthday,gender,email,location,friends.fields(first_name,last_name,id,installed)", HttpMethod.GET, GetPlayerAndFriendsCallback);
		if (LoggedInCallback != null)
			LoggedInCallback();
		// A session restored at start-up leaves isLoginClicked false, so isLogin is false and the
		// analytics block is skipped.
		isLogin = isLoginClicked;
		isLoginClicked = false;

		if (btnFacebook != null)
			btnFacebook.SetActive(false);
		PlayerPrefs.SetInt("facebook_connect", 1);
	}

	static void GetPlayerAndFriendsCallback(FBResult result) {
		if(result.Error != null) {
			FbDebug.Error(result.Error);
			return;
		}
		
		#region Analytics
		if(isLogin) {
			Analytics.LogFacebookConnect(connectLocation.ToString(), Facebook.MiniJSON.Json.Deserialize(result.Text) as Dictionary<string, object>);
			Achievement.Unlock("YOUR_ACHIEVEMENT_ID");
			isLogin = false;
		}
		#endregion

		Dictionary<string, string> profile = Util.DeserializeJSONProfile(result.Text);
		PlayerData.uid = profile["id"].ToUpper();
		PlayerData.first_name = profile["first_name"];
		PlayerData.SynchronizeUnconnectedPlayerProgress();
		PlayerData.ResetUnconnectedPlayerProgress();
		PlayerData.LoadFacebookPicture(PlayerData.uid);

		PlayerData.Friends = Util.DeserializeJSONFriendsFirstNames(result.Text);
		PlayerData.AllFriends = Util.DeserializeJSONFriendsFirstNames(result.Text, false);
		PlayerData.LoadPlayersPictures();
		if (GotPlayerInfoCallback != null)
			GotPlayerInfoCallback();

		PlayerData.FullSynchronization(false);
	}
	
	public static void Logout() {
		FB.Logout();
		if (LoggedOutCallback != null)
			LoggedOutCallback();
	}

	public static void Login(ConnectLocation location) {
		connectLocation = location;
		isLoginClicked = true;
		facebookDialog.wasShowed = true;
		facebookDialog.ShowDialog(FacebookDialog.DialogType.Connecting);
	}

	static void LoginCallback(FBResult result) {
		isFacebookActive = false;
		if (FB.IsLoggedIn) {
			OnLoggedIn();
		} else {
			if(facebookDialog != null)
				facebookDialog.ShowDialog(FacebookDialog.DialogType.Failed);
		}
	}
	
	public static void InviteFriends(string Message, string Title, string[] To = null, string[] Exclude = null) {
		FB.AppRequest(Message, To, Exclude, Title, InviteFriendsCallback);
	}

	public static void AskLives(string Message, string Title, string[] To = null, string[] Exclude = null) {
		FB.AppRequest(Message, To, Exclude, Title, SendRequestCallback);
	}

	public static void AskUnlock(string Message, string Title, string[] To = null, string[] Exclude = null) {
		FB.AppRequest(Message, To, Exclude, Title, SendRequestCallback);
	}

	public static void SendRequest(string Message, string Title, string[] To = null, string[] Exclude = null) {
		FB.AppRequest(Message, To, Exclude, Title, SendRequestCallback);
	}

	static void InviteFriendsCallback(FBResult result) {
		isFacebookActive = false;
		if (result != null) {
			var myData = JSON.Parse(result.Text);
			// A null parse result is reported as a cancel and nothing else runs.
			if (myData == null) {
				if(RequestsCancelledCallback != null) RequestsCancelledCallback();
				return;
			}

			// The cancelled and request checks are independent, so a response holding both fires
			// both callbacks.
			if (myData["cancelled"] != null) {
				if(RequestsCancelledCallback != null) RequestsCancelledCallback();
			}
			if (myData["request"] != null) {
				List<string> toList = new List<string>();
				if (myData["to"] != null) {
					// Recipients are read by index from the "to" array; when it is absent, the
					// sent callback gets an empty array.
					for (int i = 0; i < myData["to"].Count; i++) {
						toList.Add(myData["to"][i]);
					}
				}
				if(RequestsSentCallback != null) 
					RequestsSentCallback(toList.ToArray());
			}
		}
	}

	static void SendRequestCallback(FBResult result) {
		isFacebookActive = false;
		if (result != null) {
			var myData = JSON.Parse(result.Text);
			if (myData == null) {
				if(RequestsCancelledCallback != null) RequestsCancelledCallback();
				return;
			}
			
			if (myData["cancelled"] != null) {
				if(RequestsCancelledCallback != null) RequestsCancelledCallback();
			}
			if (myData["request"] != null) {
				List<string> toList = new List<string>();
				if (myData["to"] != null) {
					for (int i = 0; i < myData["to"].Count; i++) {
						toList.Add(myData["to"][i]);
					}
				}
				if(RequestsSentCallback != null) 
					RequestsSentCallback(toList.ToArray());
			}
		}
	}

	static void OnFacebookDialogStatusChange(Dialog sender) {
		// Only the settled states matter here: Off ends a dialog, and On means it has finished
		// sliding in.
		if (sender.CurrentState == Dialog.State.Off) {
			Dialog.Result result = sender.ResultState;
			switch (result) {
				case Dialog.Result.Close:
					// Closing the connecting dialog returns to settings when one was registered;
					// closing the success dialog after a login started from the map reloads
					// through the loading scene into the map and clears the flag.
					if ((sender as FacebookDialog).Type == FacebookDialog.DialogType.Connecting) {
						if(DialogSettings != null)
							DialogSettings.ShowDialog();
					}
					else if ((sender as FacebookDialog).Type == FacebookDialog.DialogType.Success) {
						if (PlayerData.LoginFromMap) {
							LoadingScript.ixsavikLoading = true;
							LoadingScript.LevelName = "sceneMap";
							LoadingScript.prevScene = LoadingScript.sceneType.Menu;
							Application.LoadLevel("sceneLoading");
							PlayerData.LoginFromMap = false;
						}
					}
					break;
			}
		} else if (sender.CurrentState == Dialog.State.On) {
			// FB.Login waits until the connecting dialog is fully shown, and starts only for a
			// login begun by Login; isFacebookActive stays true until a login or request callback
			// resets it.
			if (isLoginClicked) {
				isFacebookActive = true;
				FB.Login("email,user_birthday,user_friends,public_profile", LoginCallback);
			}
		}
	}

} // end of SocialWrapper
