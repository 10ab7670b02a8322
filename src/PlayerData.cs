/*
 * Holds the player's whole profile as static state: identity, lives, gold, per-level scores and
 * stars, friend requests and friend avatars. It keeps that state in step with an encrypted local
 * save file and with a Sync component. The static constructor loads the save, or seeds guest
 * defaults, before any member is used. Most changes save through Save() and, unless the player has
 * the guest uid, queue a matching call on the component that GetSyncScript() finds or creates.
 * Server replies reach OnSyncSuccess, which merges each section with local data, then rebuilds the
 * message lists and saves. Lives are not stored as a counter: lifelosttime marks when lives are
 * full again, and UpdatePlayerLives turns the gap to now into a count.
 */
using SmartLocalization;
using SmartLocalization.Editor;
using Facebook;
using Facebook.MiniJSON;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using SimpleJSON;
using UnityEngine;

public static class PlayerData
{
	/// <summary>
	/// Default and guest uid; playerIsGuest compares against this literal, and any other value
	/// counts as a signed-in player whose changes are sent to the server.
	/// </summary>
	public static string uid = "1979";
	
	
	
	/// <summary>
	/// Saved and loaded next to uid; ResetUnconnectedPlayerProgress sets it back to the guest uid
	/// whenever it differs from uid.
	/// </summary>
	public static string uid_prev;
	
	/// <summary>
	/// The moment lives become full again; each failed level moves it TIME_TO_NEXT_LIFE seconds
	/// later, and UpdatePlayerLives derives the life count from how far it lies ahead of now.
	/// </summary>
	public static DateTime lifelosttime;
	
	/// <summary>
	/// A life-loss time recorded by LevelFailedBefore without touching lifelosttime; Load() adopts
	/// it as lifelosttime when it is the later of the two.
	/// </summary>
	public static DateTime lifelosttime_old;

	public static int lives;
	public static int maxlives;
	
	public static int gold;
	
	public static int stars;
	
	public static int total_scores;
	
	/// <summary>
	/// Untyped list of RequestData shared by every request method; Reset() creates it,
	/// AddRequestInternal keeps exact duplicates out, and Save()/Load() store it under "requests".
	/// </summary>
	public static ArrayList PlayerRequests = null;

	/// <summary>
	/// Avatar textures keyed by uid; the first texture stored for a uid stays, because
	/// AddPlayerTexture never replaces an entry.
	/// </summary>
	private static Dictionary<string, Texture2D> PlayersTextures = null;
	
	/// <summary>
	/// Atlas of all avatars with sprite names equal to uids; CreatePlayerSprite builds it only
	/// while it is null, so it reflects PlayersTextures as they were at that moment.
	/// </summary>
	public static tk2dSpriteCollectionData PlayersSpriteCollection = null;
	
	public static DateTime servertime;

	/// <summary>
	/// Raised with the raw reply text after OnSyncSuccess has applied it, or at once when the reply
	/// does not parse as JSON.
	/// </summary>
	public static event Action<string> EventSyncSuccess;
	public static event Action<string> EventSyncFailed;
	
	/// <summary>
	/// Raised by Load() and by the "UPG" reply section only; AddMoney, RemoveMoney and UpdateGold
	/// change gold without raising it.
	/// </summary>
	public static event Action EventGoldChanged; 
	/// <summary>
	/// Called with a uid after that player's picture has been fetched, stored in memory and written
	/// to the texture cache.
	/// </summary>
	public static Action<string> EventPictureLoaded;
	
	public static bool LoginFromMap = false;
	public static string first_name = string.Empty;
	
	public static string lastName = string.Empty;


	
	private static tk2dTextMesh currencyMesh;
	/// <summary>
	/// Load() and a sync of the player's own scores set this to scores.Count + 1, the first level
	/// without a stored score.
	/// </summary>
	public static int currentLevel = 1;
	public static int CurrentLevel
	{	
		get { return currentLevel; }
		set { currentLevel = value; }
	}
	/// <summary>
	/// Best score per level with index level - 1; its Count is the number of completed levels,
	/// which currentLevel and the try-charge methods rely on.
	/// </summary>
	public static List<int> scores = new List<int>();
	/// <summary>
	/// Stars per level, parallel to scores; read from the save and from the server, and appended by
	/// SetScore for a new level.
	/// </summary>
	public static List<int> dbStars = new List<int>();
	
	/// <summary>
	/// Seconds needed to regain one life; setTimeToNextLive replaces it with the sword's value when
	/// the sword has the Lives feature.
	/// </summary>
	public static int TIME_TO_NEXT_LIFE = 600;
	
	/// <summary>
	/// Friends whose scores and pictures this class fills in; GetPlayersUIDs, getFriendsByUID and
	/// the leaderboard methods read it.
	/// </summary>
	public static List<Friend> Friends = new List<Friend>();
	public static List<Friend> FriendsInvite = new List<Friend>();
	public static List<Friend> AllFriends;
	public static int Lives
	{
		get
		{
			return lives;
		}
	} 
	private static bool isLivesFull;

	/// <summary>
	/// Most update methods return before calling the Sync component when this is true.
	/// </summary>
	public static bool playerIsGuest() 
	{
		return (uid == "1979");
	}

	/// <summary>
	/// Must run before Load(), because Load adds requests and pictures into these two collections.
	/// </summary>
	private static void Reset()
	{
		PlayerRequests    = new ArrayList();
		PlayersTextures   = new Dictionary<string, Texture2D>();
	}

	public static bool IsSyncing() 
	{
		return GetSyncScript().IsSyncing();
	}
	
	/// <summary>
	/// Set true together with MoneyCount and MoneyPosition by AddMoney(count, position) and
	/// RemoveMoney; nothing in this class sets it back to false.
	/// </summary>
	public static bool moneyUpdate = false;

	public static int UnlockLevel;

	/// <summary>
	/// Read from PlayerPrefs and incremented in the static constructor; this class does not write
	/// it back.
	/// </summary>
	public static int AnalyticsSession;

	/// <summary>
	/// Runs once, on the first use of any PlayerData member, so Reset, Sync setup and Load happen
	/// before callers see any field.
	/// </summary>
	static PlayerData()
	{		
		UnityEngine.Debug.Log("PlayerData.STATIC");
		bool bReset = true;
		Reset();
		GetSyncScript().Init();
		// Load() fails when the save file is missing or its decrypted text does not parse; the
		// guest defaults then start with five lives and lifelosttime set to now.
		if(!Load())
		{
			UnityEngine.Debug.Log("PlayerData.Constr.");
			uid_prev  			= "1979";
			uid  							= "1979";
			first_name  					= "Common.Player";
			lives						= 5;
			maxlives    				= 5;
			lifelosttime 				= System.DateTime.Now;
			gold 						= 0;
			servertime = System.DateTime.Now;
		}

		bReset = false;

		setTimeToNextLive ();
		
		// Builds ReceivedRequests and SentRequests from whatever requests exist after loading.
		InitMessages();
		if (bReset)
		{
			ResetUnconnectedPlayerProgress();
		}
		AnalyticsSession = PlayerPrefs.GetInt ("analytics_session");
		AnalyticsSession++;
	}
	

	/// <summary>
	/// Takes the interval from the equipped sword's Lives feature when it has one, otherwise 600
	/// seconds.
	/// </summary>
	public static void setTimeToNextLive(){
		if (SwordController.GetSword().HasFeature(SwordController.Type.Lives)) {
			TIME_TO_NEXT_LIFE = SwordController.GetSword ().GetFeature (SwordController.Type.Lives).GetIntValue (-1);
		} else {
			TIME_TO_NEXT_LIFE = 600;
		}
	}

	/// <summary>
	/// Costs one life by moving the full-lives time one interval later. When lifelosttime has
	/// already passed (lives full), counting restarts from now: with an interval of 600,
	/// lifelosttime becomes now + 600, which UpdatePlayerLives reads as 4 lives. When it is still
	/// ahead, another 600 is added to it. The change is saved locally; only signed-in players send
	/// it to the server, in UTC.
	/// </summary>
	public static void LevelFailed(int Level)
	{	
		//check lives
			
		if(lives < 0)lives = 0;
		
		if (lifelosttime.Ticks < GetServerTime ().Ticks) {	
			lifelosttime = GetServerTime ().AddSeconds (TIME_TO_NEXT_LIFE);	
		}
		else{
			lifelosttime = lifelosttime.AddSeconds (TIME_TO_NEXT_LIFE);	
		}		
		Save ();
		if (playerIsGuest ()) {
			return;
		}
		GetSyncScript ().LevelFailed (uid, lifelosttime.ToUniversalTime(),Level);
	}
	/// <summary>
	/// Computes the same next time as LevelFailed but stores it in lifelosttime_old, leaving
	/// lifelosttime and the server untouched; Load() applies it later if it is still the later
	/// time.
	/// </summary>
	public static void LevelFailedBefore(int Level)
	{	
		if(lives < 0)lives = 0;
			
		if (lifelosttime.Ticks < GetServerTime ().Ticks) {	
				lifelosttime_old = GetServerTime ().AddSeconds (TIME_TO_NEXT_LIFE);	
			}
			else{
				lifelosttime_old = lifelosttime.AddSeconds (TIME_TO_NEXT_LIFE);	
			}		
			
		Save ();
	}
	/// <summary>
	/// Sets the pending time to now, so at the next Load() it only takes effect if lifelosttime is
	/// earlier than that moment.
	/// </summary>
	public static void ResetLifeTimeBefore()
	{
			lifelosttime_old = GetServerTime ();
		Save();
	}

	
	// Requests

	public static void LoadNewRequests()
	{
		if (playerIsGuest())
		{
			return;
		}

		// Only asks the Sync component for the requests; the "GRS" section of a later sync reply
		// is what refills PlayerRequests.
		GetSyncScript().GetRequests(uid);
	}

	/// <summary>
	/// Treats the four fields together as a key, so a request identical to a stored one is ignored.
	/// SendRequest, Load() and the "GRS" sync section all add through here.
	/// </summary>
	private static void AddRequestInternal(string PlayerUID, string FriendUID, int Type, string Reserved = "")
	{
		foreach (RequestData request in PlayerRequests)
		{
			if (request.PlayerUID == PlayerUID && 
				request.FriendUID == FriendUID &&
				request.Type == Type &&
				request.Reserved == Reserved)
			{
				return;
			}
		}

		RequestData Request = new RequestData();
		Request.PlayerUID = PlayerUID;
		Request.FriendUID = FriendUID;
		Request.Type = Type;
		Request.Reserved = Reserved;
		PlayerRequests.Add(Request);
	}

	public static int GetGold()
	{
		return gold;
	}
	
	public static void UpdateBlade(string bladename){
		if (playerIsGuest()) {
			return;
		}
	}
	
	/// <summary>
	/// Saves first so that guests keep their gold on the device, then pushes the amount to the
	/// server for signed-in players.
	/// </summary>
	public static void UpdateGold()
	{
		UnityEngine.Debug.Log ("UpdateGold  " + gold);
		Save();

		if (playerIsGuest())
		{
			return;
		}

		GetSyncScript().UpdatePlayerGold(uid, gold);
	}
	
	/// <summary>
	/// Sends the gate time in UTC; nothing is saved locally here, because Save() writes GateDate
	/// itself.
	/// </summary>
	public static void UpdateGateTime(DateTime time)
	{
		if (playerIsGuest()) {
			return;
		}

		GetSyncScript().UpdateGate(uid, time.ToUniversalTime());
	}
	
	/// <summary>
	/// The request is stored and saved before the guest check, so guests keep requests locally and
	/// only signed-in players send them to the server.
	/// </summary>
	public static void SendRequest(string PlayerUID, string FriendUID, int Type, string Reserved = "")
	{
		UnityEngine.Debug.Log("PlayerData.SendRequest Player: " + PlayerUID + " Type:" + Type + " FriendUid: " + FriendUID);
		AddRequestInternal(PlayerUID, FriendUID, Type, Reserved);
		Save();
		
        if (playerIsGuest())
		{
			return;
		}


		GetSyncScript().SendRequest(PlayerUID, FriendUID, Type, Reserved);
	}
	
	/// <summary>
	/// Looks the request up with ArrayList.Contains. Unlike the string overload, it contacts the
	/// server only when the request is in the list, and it does so for guests too.
	/// </summary>
	public static void DisableRequest(RequestData Request)
	{
		
		if (!PlayerRequests.Contains(Request))
		{
			return;
		}

		GetSyncScript().DisableRequest(Request.PlayerUID, Request.FriendUID, Request.Type, Request.Reserved);
		PlayerRequests.Remove(Request);
		Save();
	}

	/// <summary>
	/// Walks backwards so that RemoveAt(i) does not skip the element after a removed one. An empty
	/// Reserved acts as a wildcard: every request matching the other three fields is removed. The
	/// server is told even when nothing matched.
	/// </summary>
	public static void DisableRequest(string PlayerUID, string FriendUID, int Type, string Reserved = "")
	{
		for (int i = PlayerRequests.Count-1; i >= 0; i--)
		{
			RequestData request = (PlayerRequests[i] as RequestData);
			if (request.PlayerUID != PlayerUID) continue;
			if (request.FriendUID != FriendUID) continue;
			if (request.Type != Type) continue;
			if (Reserved.Length > 0 && request.Reserved != Reserved) continue;

			PlayerRequests.RemoveAt(i);
		}
		Save();
		
		GetSyncScript().DisableRequest(PlayerUID, FriendUID, Type, Reserved);
	}

	/// <summary>
	/// Uses the same matching rule as DisableRequest, including an empty Reserved matching any
	/// value.
	/// </summary>
	public static bool RequestExists(string PlayerUID, string FriendUID, int Type, string Reserved = "")
	{
		for (int i = PlayerRequests.Count-1; i >= 0; i--)
		{
			RequestData request = (PlayerRequests[i] as RequestData);
			if (request.PlayerUID != PlayerUID) continue;
			if (request.FriendUID != FriendUID) continue;
			if (request.Type != Type) continue;
			if (Reserved.Length > 0 && request.Reserved != Reserved) continue;

			return true;
		}

		return false;	
	}
	
	/// <summary>
	/// True when any request is addressed to this player (FriendUID equals uid), REQUEST_UNLOCK
	/// requests excepted.
	/// </summary>
	public static bool PlayerGotRequests()
	{
		UnityEngine.Debug.Log("PlayerGotRequests()");
		for (int i = PlayerRequests.Count-1; i >= 0; i--)
		{
			RequestData request = (PlayerRequests[i] as RequestData);
			if(request.Type == RequestData.REQUEST_UNLOCK){
				continue;
			}
			if (request.FriendUID == uid)
			{
				return true;	
			}
		}
		return false;		
	}


	
	public static void ListRequests()
	{
		UnityEngine.Debug.Log("ListRequests()");
		for (int i = PlayerRequests.Count-1; i >= 0; i--)
		{
			RequestData request = (PlayerRequests[i] as RequestData);
			Debug.Log(request.PlayerUID + ", " + request.FriendUID + ", " + request.Type);
		}
	}
	
	/// <summary>
	/// Because the loop runs from the end, results come back in reverse order of insertion; an
	/// empty Reserved returns every request of the type.
	/// </summary>
	public static List<RequestData> GetRequestsOfType(int Type, string Reserved = "")
	{
		List<RequestData> Result = new List<RequestData>();

		for (int i = PlayerRequests.Count-1; i >= 0; i--)
		{
			RequestData request = (PlayerRequests[i] as RequestData);
			if (request.Type != Type) continue;
			if (Reserved.Length > 0)
			{
				if (request.Reserved != Reserved) continue;
			}
			Result.Add(request);
		}

		return Result;
	}

	/// <summary>
	/// Same filter as GetRequestsOfType, but returns each match's FriendUID in the same reversed
	/// order.
	/// </summary>
	public static string[] GetRequestOfTypeUIDs(int Type, string Reserved = "")
	{
		List<string> Result = new List<string>();

		for (int i = PlayerRequests.Count-1; i >= 0; i--)
		{
			RequestData request = (PlayerRequests[i] as RequestData);
			if (request.Type != Type) continue;
			if (Reserved.Length > 0)
			{
				if (request.Reserved != Reserved) continue;
			}

			Result.Add(request.FriendUID);
		}

		return Result.ToArray();
	}


	
	/// <summary>
	/// Builds a comma-separated list of single-quoted uids, friends first and the player last;
	/// friends "a" and "b" with uid "c" give 'a','b','c'. With no friends it is just the player's
	/// quoted uid, and FullSynchronization passes it to GetScores.
	/// </summary>
	public static string GetPlayersUIDs()
	{
		string Result = string.Empty;
		for (int i = 0; i < Friends.Count; i++)
		{
			if (Result.Length > 0)
			{
				Result += ",";
			}

			Result += "'" + Friends[i].UID + "'";
		}

		if (Result.Length > 0)
		{
			Result += ",";
		}
		Result += "'" + uid + "'";

		return Result;
	}


	
	public static void LoadPlayersPictures()
	{
		// get all friends' pictures, from the local cache or from Facebook
		for (int i = 0; i < Friends.Count; i++)
		{
			Texture2D tex = Util.loadTexture(Friends[i].UID);
			if(tex != null){
				AddPlayerTexture(Friends[i].UID, tex);
			}else{
				LoadFacebookPicture(Friends[i].UID);
			}
		}
	}

	/// <summary>
	/// Returns at once when there is no Facebook login or the picture is already in memory.
	/// Otherwise it asks the Facebook API for a 64 by 64 picture; on success it stores the texture,
	/// writes it to the local cache and raises EventPictureLoaded.
	/// </summary>
	public static void LoadFacebookPicture(string UID, bool retry = true)
	{
		if (!FB.IsLoggedIn) return;

		if (PlayerTextureExists(UID))
		{
			return;
		}

		FB.API(Util.GetPictureURL(UID, 64, 64, "normal"), Facebook.HttpMethod.GET, delegate(FBResult pictureResult)
		{
			if (pictureResult.Error != null)
			{	
				FbDebug.Error(pictureResult.Error);
				FbDebug.Error(pictureResult.ToString());
				// On error the same request is retried once; the next login or start asks again.
				if (retry) LoadFacebookPicture(UID, false);
			}
			else
			{
				AddPlayerTexture(UID, pictureResult.Texture);
				Util.saveTexture(pictureResult.Texture,UID);
				if (EventPictureLoaded != null)
				{
					EventPictureLoaded(UID);		
				}
			}
		});

	}

	public static bool PlayerTextureExists(string sID)
	{
		return PlayersTextures.ContainsKey(sID);
	}

	/// <summary>
	/// Keeps the first texture for a uid, so a later download never replaces an avatar already in
	/// memory.
	/// </summary>
	public static void AddPlayerTexture(string sID, Texture2D PlayerTexture)
	{
		if (!PlayerTextureExists(sID)) 
		{
			PlayersTextures.Add(sID, PlayerTexture);
		}
	}
	
	/// <summary>
	/// Packs every avatar into one texture and builds a tk2d sprite collection whose sprite names
	/// are the uids; with no textures it returns and leaves the collection as it was.
	/// </summary>
	public static void GeneratePlayersSpriteCollection() 
	{
		UnityEngine.Debug.Log("GameData.GeneratePlayersSpriteCollection()");
		int TexturesCount = PlayersTextures.Count;
		
		if (TexturesCount == 0) return;

		Texture2D[] Textures = new Texture2D[TexturesCount];
		// Dictionary Keys and Values enumerate in matching order, so Names and Textures line up
		// index by index with the packed rects.
		PlayersTextures.Values.CopyTo(Textures, 0);
		
		// get the optimal size of our atlas, and likely atlas count
		int SpriteSize = 64 * TexturesCount;
		int SpriteHeight = 64;
		// The atlas starts one avatar high and as wide as all of them, then halves its width and
		// doubles its height until the width is at most 2048. For 10 avatars that is 640 by 64;
		// for 40 avatars, 2560 becomes 1280 by 128.
		while (SpriteSize > 2048) 
		{
			SpriteSize = SpriteSize / 2; 
			SpriteHeight *= 2;
		}
		
		Rect[] Rects = new Rect[TexturesCount];
		Texture2D tempTexture = new Texture2D(SpriteSize, SpriteHeight);
		// PackTextures may resize tempTexture, which is why the loop below scales by its width and
		// height after packing rather than by SpriteSize.
		Rects = tempTexture.PackTextures(Textures, 0, SpriteSize);
		
		string[] Names = new string[PlayersTextures.Count];
		PlayersTextures.Keys.CopyTo(Names, 0);
		
		Vector2[] Anchors = new Vector2[TexturesCount];
		for(int i=0; i < Anchors.Length; i++)
		{
			Anchors[i] = new Vector2(0, 0); // bottom left anchor
		}
		
		// PackTextures returns rects normalised to 0..1; this loop turns them into pixels. A rect
		// with y 0.5 and height 0.25 in a 128-pixel-high atlas becomes y 64 and height -32.
		for(int i=0; i < Rects.Length; i++) 
		{
			Rects[i].y = 1.0f - Rects[i].y; // y coords not flipped. needed for atlas
			
			Rects[i].x *= tempTexture.width;
			Rects[i].y *= tempTexture.height;
			Rects[i].width *= tempTexture.width;
			Rects[i].height *= -tempTexture.height;
		}
		PlayersSpriteCollection = tk2dSpriteCollectionData.CreateFromTexture(tempTexture, tk2dSpriteCollectionSize.ForTk2dCamera(), Names, Rects, Anchors);
	}
	
	/// <summary>
	/// Returns null when there are no avatars at all or this uid has no sprite in the atlas;
	/// otherwise it creates a sprite object under ParentObject with the given local position and
	/// scale.
	/// </summary>
	public static GameObject CreatePlayerSprite(GameObject ParentObject, string sPlayerID, Vector3 Position, Vector3 Scale) 
	{
		if (PlayersSpriteCollection == null) 
		{
			GeneratePlayersSpriteCollection();
			if (PlayersSpriteCollection == null)
			{
				return null;
			}
		}
		
		if (PlayersSpriteCollection.GetSpriteIdByName(sPlayerID) == -1) 
		{
			return null;
		}
		
		GameObject go = new GameObject();
		
		tk2dSprite.AddComponent(go, PlayersSpriteCollection, sPlayerID);
		
		go.transform.parent = ParentObject.transform;
		go.transform.localPosition = Position;
		go.transform.localScale = Scale;
		
		return go;
	}
	
	/// <summary>
	/// Returns now minus lifelosttime: positive once the full-lives moment has passed, negative by
	/// the number of seconds still to wait.
	/// </summary>
	public static double GetTotalSecondsToFullLives()
	{
		return GetServerTime().Subtract(lifelosttime).TotalSeconds;
	}
	
	/// <summary>
	/// Recomputes lives from the clock and from TIME_TO_NEXT_LIFE; each full interval still to wait
	/// before lifelosttime removes one life. DeltaTime is only updated while lives are below full.
	/// </summary>
	public static void UpdatePlayerLives()
	{
		double TotalSecondsToFullLives = GetTotalSecondsToFullLives();

		lives = maxlives;
		if (TotalSecondsToFullLives > 0) 
		{
				lives = maxlives;
		}
		else
		{
			if(TotalSecondsToFullLives >=0)
			{
				lives = 5;
			}
			else if(TotalSecondsToFullLives <0 && TotalSecondsToFullLives > -TIME_TO_NEXT_LIFE)
			{
				lives = 4;	
			}
			else if(TotalSecondsToFullLives < -TIME_TO_NEXT_LIFE && TotalSecondsToFullLives > -2 * TIME_TO_NEXT_LIFE)
			{
				lives = 3;	
			}
			else if(TotalSecondsToFullLives < -2 * TIME_TO_NEXT_LIFE && TotalSecondsToFullLives > -3 * TIME_TO_NEXT_LIFE)
			{
				lives = 2;	
			}
			else if(TotalSecondsToFullLives < -3 * TIME_TO_NEXT_LIFE && TotalSecondsToFullLives > -4 * TIME_TO_NEXT_LIFE)
			{
				lives = 1;	
			}
			else
			{
				lives = 0;	
			}
			
			// Example with an interval of 600 and lifelosttime 900 seconds ahead: the value is
			// -900, which gives 3 lives. Then totalSecLeft = |-900 + 2 * 600| = 300 and DeltaTime
			// = 600 - 300 = 300 seconds until the next life.
			double totalSecLeft = Math.Abs(TotalSecondsToFullLives + (maxlives - lives) * TIME_TO_NEXT_LIFE);
			DeltaTime = TimeSpan.FromSeconds(TIME_TO_NEXT_LIFE - totalSecLeft);
		}
	}
	
	/// <summary>
	/// Writes the full profile to save.data under Application.persistentDataPath as JSON, encrypted
	/// with Common.Encrypt, replacing the previous file. It covers player fields, requests, scores,
	/// stars, the gate time and the pizza claim time.
	/// </summary>
	public static void Save()
	{
		string path = Application.persistentDataPath + "/save.data";
        JSONClass j = new JSONClass();
	 
		j["player"]["uid"] = uid;
		j["player"]["uid_prev"] = uid_prev;
		j["player"]["first_name"] = first_name;
        j["player"]["lives"].AsInt = lives;
        j["player"]["maxlives"].AsInt = maxlives;
		// Dates are written in one invariant form, so a change of the device's language or region
		// does not change how Load() reads them back.
		j["player"]["lifelosttime"] = lifelosttime.ToString(DATE_FORMAT, CultureInfo.InvariantCulture);
		j["player"]["lifelosttime_old"] = lifelosttime_old.ToString(DATE_FORMAT, CultureInfo.InvariantCulture);
 		j["player"]["gold"].AsInt = gold;
		


        int c = 0;
        
		
		c = 0;
		// Each request becomes one array entry holding the four fields that AddRequestInternal
		// uses as its key.
		foreach (RequestData Request in PlayerRequests)
		{
			j["requests"][c]["player_uid"] = Request.PlayerUID;
			j["requests"][c]["friend_uid"] = Request.FriendUID;
			j["requests"][c]["type"].AsInt = Request.Type;
			j["requests"][c]["reserved"] = Request.Reserved;
			c++;
		}
        Debug.Log ("PlayerData.Save:");
		// Scores are stored as an array of objects holding "score", in level order; Load() appends
		// them back in the same order.
		if (scores.Count >= 1) {
			for (c =0; c < scores.Count; c++) {
	            j ["player"] ["scores"] [c] ["score"].AsInt = scores [c];
	        }
		}
        
        if (dbStars.Count >= 1) {
		 c =0;
        	// Stars are written as strings; Load() reads them back with AsInt.
        	for (c = 0; c < dbStars.Count; c++) {
	            if (dbStars [c] == 0) {
	                j ["player"] ["stars"] [c] ["star"] = "0";
	            } else {
	                j ["player"] ["stars"] [c] ["star"] = dbStars [c].ToString ();
	            }
	        }
		}
        j["player"]["gate_time"] = GateDate.ToString(DATE_FORMAT, CultureInfo.InvariantCulture);
	    j["player"]["pizza_claim"] = PizzaMenuController.LastClaimTime.ToString(DATE_FORMAT, CultureInfo.InvariantCulture);

        string data = j.ToString();
			Debug.Log ("SAVEDATA: " + data);

			// Load() reverses this step with Common.Decrypt and the same key name before parsing.
			data = Common.Encrypt (data, "SAVE_DATA_KEY");
			System.IO.File.WriteAllText (path, data);
	}
	
	/// <summary>
	/// Returns false only when the file is missing or its decrypted text does not parse as JSON;
	/// otherwise each field is applied only when its key is present. Scores, stars and requests are
	/// appended to the existing collections.
	/// </summary>
	private static bool Load()
	{
		string path = Application.persistentDataPath+ "/save.data";
        if (!System.IO.File.Exists(path))
			return false;
		string data = System.IO.File.ReadAllText(path);
		
      
		data = Common.Decrypt (data, "SAVE_DATA_KEY");
		
		var N = JSONNode.Parse(data);
		if (N == null)
			return false;
		if (N["player"]["uid"] != null)
		{
			uid = (string)N["player"]["uid"];
		}
		if (N["player"]["uid_prev"] != null) {
			uid_prev = (string)N["player"]["uid_prev"];
		}
		if (N["player"]["uid"] != null)
		{
			uid = (string)N["player"]["uid"];
		}
		if (N["player"]["first_name"] != null) {
			first_name = (string)N["player"]["first_name"];
		}
		if (N["player"]["lives"] != null) {
			lives = N ["player"] ["lives"].AsInt;
		}
		if (N["player"]["maxlives"] != null) {
			maxlives = N["player"]["maxlives"].AsInt;
		}
		if (N["player"]["lifelosttime"] != null) {
			lifelosttime = ReadDate (N ["player"] ["lifelosttime"]);
			
		}
		
		// When the pending time is later, it replaces lifelosttime, so the life loss recorded by
		// LevelFailedBefore counts from now on.
		if (N["player"]["lifelosttime_old"] != null) {
			lifelosttime_old = ReadDate (N ["player"] ["lifelosttime_old"]);
			if(lifelosttime_old.Ticks > lifelosttime.Ticks){
				if(lives>0)lives--;
				lifelosttime = lifelosttime_old;
			}
			
		}
		if (N["player"]["gold"] != null) {
			gold = N ["player"] ["gold"].AsInt;
			if (EventGoldChanged != null) {
				EventGoldChanged ();
			}
		}


		
		if (N["player"]["scores"] != null) {
		
			for(int i =0; i < N["player"]["scores"].Count; i++){
				scores.Add(N["player"]["scores"][i]["score"].AsInt);
			}
		}


		if (N["player"]["stars"] != null) {
			for(int i =0 ; i < N["player"]["stars"].Count; i++){
				dbStars.Add(N["player"]["stars"][i]["star"].AsInt);	
			}
		}
		
		// Lives are recomputed from lifelosttime here, so the saved lives count only matters until
		// this call.
		UpdatePlayerLives();

		if (N["requests"] != null)
		{
			for(int i=0; i < N["requests"].Count; i++)
			{
				string PlayerUID = (string)N["requests"][i]["player_uid"];	
				string FriendUID = (string)N["requests"][i]["friend_uid"];	
				int Type = N["requests"][i]["type"].AsInt;
				string Reserved = string.Empty;
				if (N["requests"][i]["reserved"] != null)
				{
					Reserved = (string)N["requests"][i]["reserved"];	
				}

				RequestData Request = new RequestData();
				Request.PlayerUID = PlayerUID;
				Request.FriendUID = FriendUID;
				Request.Type = Type;
				Request.Reserved = Reserved;

				// Loaded requests go through the same duplicate check as new ones.
				AddRequestInternal(PlayerUID, FriendUID, Type, Reserved);
			}
		}
		
		currentLevel = scores.Count + 1;
		
		if (N["player"]["gate_time"] != null) {
			GateDate = ReadDate (N ["player"]["gate_time"]);
		}
		if (N["player"]["pizza_claim"] != null) {
			PizzaMenuController.LastClaimTime = ReadDate (N ["player"]["pizza_claim"]);
		}

		// Totals are rebuilt from scores using Common.getStars per level, not from the stored
		// dbStars values.
		total_scores = 0;
		stars = 0;
		for(int i = 0; i < scores.Count;i++)
		{
			total_scores+=scores[i];
			stars+=Common.getStars(i+1,scores[i]);
		} 
		LoadPlayersPictures();
		
		InitMessages();	
		return true;
	}
	
	/// <summary>
	/// A 24-hour form without time zone; every date saved with it is the local time the DateTime
	/// held.
	/// </summary>
	private const string DATE_FORMAT = "yyyy-MM-dd HH:mm:ss";

	/// <summary>
	/// A date in the form Save() writes; a save written before in the device culture's form still
	/// reads in that culture, as it did.
	/// </summary>
	private static DateTime ReadDate(string text)
	{
		DateTime date;
		// When the invariant form does not match, Convert.ToDateTime parses in the current
		// culture; it throws FormatException when neither form fits, and Load() does not catch it.
		if (DateTime.TryParseExact(text, DATE_FORMAT, CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
			return date;
		return Convert.ToDateTime(text);
	}

	public static DateTime GetServerTime()
	{
		// All life and gate timing compares against the device's local clock.
		return DateTime.Now;
	}
	
	/// <summary>
	/// Merges a server reply, section by section, into local state: "GP" holds the profile, "GSS"
	/// scores for the player and friends, "GRS" requests, "LD" finished levels and "UPG" gold. A
	/// reply that does not parse still raises EventSyncSuccess, but then nothing is changed or
	/// saved.
	/// </summary>
	private static void OnSyncSuccess(string data)
	{
		UnityEngine.Debug.Log("PlayerData.OnSyncSuccess()");
		UnityEngine.Debug.Log(data);
		var N = JSONNode.Parse(data);
		
		if (N == null)
		{
			if (EventSyncSuccess != null)
			{
				EventSyncSuccess(data);
			}
			return;
		}

		if (N["GP"] != null)
		{
			if (N["GP"]["uid"] != null)
			{
				uid = (string)N["GP"]["uid"];
			}	
			if (N["GP"]["maxlives"] != null)
			{
				maxlives = N["GP"]["maxlives"].AsInt;
			}
			if (N["GP"]["lifelosttime"] != null)
			{
				// The later server time wins, since it means fewer lives; otherwise lives are only
				// recomputed from the local time.
				if (DateTime.Parse(N["GP"]["lifelosttime"]).Ticks > lifelosttime.Ticks)
				{
					lifelosttime = DateTime.Parse(N["GP"]["lifelosttime"]);
				}else{
					UpdatePlayerLives();
				}
			}
			if (N["GP"]["gatetime"] != null)
			{
				// For the gate, the earlier server time wins; otherwise the local GateDate is sent
				// to the server.
				if (DateTime.Parse(N["GP"]["gatetime"]).Ticks < GateDate.Ticks)
				{
					GateDate = DateTime.Parse (N ["GP"]["gatetime"]);
				}else{
					UpdateGateTime(GateDate);
				}
			}
			if (N["GP"]["gold"] != null)
			{
				// Higher gold wins; when the local value is equal or higher it is saved and pushed
				// back with UpdateGold.
				if (gold < N["GP"]["gold"].AsInt) 
				{
					gold = N ["GP"]["gold"].AsInt;
					
				}
				else {
					UpdateGold ();
				}
			}

			
			if (N["GP"]["analytics"] != null)
			{
				Analytics.SetSyncData(N["GP"]["analytics"]);
			}

			// The sword data is passed on as JSON text, but only when that text contains no
			// "null".
			if (N["GP"]["swords"] != null && !N["GP"]["swords"].ToString().Contains("null"))
			{
				SwordController.OnSyncSuccess(N["GP"]["swords"].ToString());
			}
		}
		
		if (N["GSS"] != null)
		{
			// scores
			for(int i=0; i < N["GSS"].Count; i++)
			{
				string PlayerUID = string.Empty;
				if (N["GSS"][i]["uid"] != null)
				{
					PlayerUID = (string)N["GSS"][i]["uid"];
				}	
				// Server scores and stars are keyed "1", "2" and so on per level. With local
				// scores [100, 50] and server {"1":120,"2":40,"3":70}, level 1 takes 120, level 2
				// keeps 50 and resends it with LevelDone, and level 3 is appended as 70.
				if (PlayerUID.Equals(uid))
				{
					if(N["GSS"][i]["scores"] != null)
					{
						for(int j=0; j < N["GSS"][i]["scores"].Count; j++)
						{
							int score = N["GSS"][i]["scores"][""+(j+1)].AsInt;
							int star = N["GSS"][i]["stars"][""+(j+1)].AsInt;
							Debug.Log("sc c " + scores.Count + " j j "+ j);
							if (scores.Count > j)
							{
								if(star != 0 ){
									Debug.Log ("aaa " + j);
									dbStars[j] = star;
								}else{
									dbStars[j] = 0;
								}
								
								if (score >= scores[j])
								{
									scores[j] = score;
								}
								else
								{
									GetSyncScript().LevelDone(uid, j+1, scores[j]);
								}
							}else{
								scores.Add(score);
								if(star != 0 ){
									dbStars.Add (star);
								}else{
									dbStars.Add(0);
								}
							}
						}
						// Local levels the server does not have yet are sent; with 2 server levels
						// and 4 local ones, levels 3 and 4 are reported.
						for (int j = N["GSS"][i]["scores"].Count; j < scores.Count;j++)
						{
							GetSyncScript().LevelDone(uid, j+1, scores[j]);
						}
						
						total_scores = 0;
						stars = 0;
						for(int j =0; j < scores.Count; j++){
							
							total_scores+=scores[j];
							stars+=Common.getStars(j+1,scores[j]);
							
							
						}
						
						currentLevel = scores.Count + 1;
						
					}
				}
				else
				{
					// For other players, the scores are summed and stars derived with
					// Common.getStars, then stored on the matching Friend from Friends.
					List<int> DataScores = new List<int>();
					int Score = 0;

					int TotalStars = 0;
					List<int> DataStars = new List<int>();
					if (N["GSS"][i]["scores"] != null)
					{
						for (int j=0; j < N["GSS"][i]["scores"].Count; j++)
						{
							int temp = N["GSS"][i]["scores"]["" + (j+1)].AsInt;
							
							Score += temp;

							int lvlStar = Common.getStars(j+1,temp);
							TotalStars += lvlStar;
							DataScores.Add(temp);
							DataStars.Add(lvlStar);

						}
					}
					
					Friend friend = getFriendsByUID(PlayerUID);
					friend.Scores = DataScores;
					friend.TotalScores = Score;
					friend.Stars = TotalStars;
					friend.StarsList = DataStars;
				}
			}
		}

		// The local request list is replaced by the server's; entries lacking a type or either uid
		// are dropped, and duplicates are ignored through AddRequestInternal.
		if (N["GRS"] != null)
		{
			// requests
			PlayerRequests.Clear();
			for(int i=0; i < N["GRS"].Count; i++)
			{
				string PlayerUID 	= string.Empty;
				string FriendUID 	= string.Empty;
				int Type = -1;
				string Reserved = string.Empty;
				if (N["GRS"][i]["player_uid"] != null) 	  
				{
					PlayerUID = (string)N["GRS"][i]["player_uid"];	
				}
				if (N["GRS"][i]["friend_uid"] != null) 	  
				{
					FriendUID = (string)N["GRS"][i]["friend_uid"];	
				}
				if (N["GRS"][i]["type"] != null) 	
				{
					Type = N["GRS"][i]["type"].AsInt;
				}
				if (N["GRS"][i]["reserved"] != null) 	
				{
					Reserved = (string)N["GRS"][i]["reserved"];	
				}
				if (Type >= 0 && PlayerUID.Length > 0 && FriendUID.Length > 0)
				{
					AddRequestInternal(PlayerUID, FriendUID, Type, Reserved);
				}
			}
		}
		
		if (N["LD"] != null)
		{
			// scores
			for(int i=0; i < N["LD"].Count; i++)
			{
				int Level = 0;
				string PlayerUID = string.Empty;
				int Score = 0;
				if (N["LD"][i]["level"] != null)
				{
					Level = N["LD"][i]["level"].AsInt;
				}	
				if (N["LD"][i]["uid"] != null)
				{
					PlayerUID = (string)N["LD"][i]["uid"];
				}	
				if (N["LD"][i]["score"] != null)	 
				{
					Score = N["LD"][i]["score"].AsInt;
				}
				// Each valid entry goes through SetScore, which keeps only a higher score for an
				// existing level, saves, and reports LevelDone again for signed-in players.
				if (Level > 0 && Score > 0 && PlayerUID.Length > 0)
				{
					SetScore(Level, Score);
				}
			}
		}
		
		if (N["UPG"] != null)
		{
			// This section overwrites gold without comparing it to the local value.
			gold = N["UPG"]["gold"].AsInt;
			if (EventGoldChanged != null)
			{
				EventGoldChanged();
			}
		}
		
		if (EventSyncSuccess != null)
		{
			EventSyncSuccess(data);
		}
		
		// Runs after EventSyncSuccess, so handlers that read ReceivedRequests or SentRequests
		// during that event see the lists from before this reply.
		InitMessages();
		Save();
	}
	
	private static void OnSyncFailure(string data)
	{
		UnityEngine.Debug.Log("GameData.OnSyncFailure() : " + data);
		if (EventSyncFailed != null)
		{
			EventSyncFailed(data);
		}
	}
	
	/// <summary>
	/// Does nothing while a sync is running. For signed-in players it queues player, request and
	/// score fetches for friends plus self, then starts Synchronize with this class's callbacks;
	/// guests only get the Synchronize call.
	/// </summary>
	public static void FullSynchronization(bool bForced = false)
	{
		if (GetSyncScript().IsSyncing())
		{
			return;
		}
		
		GetSyncScript().SetNumberOfSynchronizeAttempts(5);

		if (!playerIsGuest())
		{
			GetSyncScript().GetPlayer(uid);
			GetSyncScript().GetRequests(uid);
			GetSyncScript().GetScores(GetPlayersUIDs());
		}
	
		GetSyncScript().Synchronize(OnSyncSuccess, OnSyncFailure);
	}

	public delegate void CallbackFunction(string data);
	
	/// <summary>
	/// A lighter sync that queues only the request fetch before starting Synchronize.
	/// </summary>
	public static void Synchronize()
	{
		UnityEngine.Debug.Log("GameData.Synchronize()");
		if (GetSyncScript().IsSyncing())
		{
			return;
		}

		if (!playerIsGuest())
		{
			GetSyncScript().GetRequests(uid);
		}
		
		GetSyncScript().Synchronize(OnSyncSuccess, OnSyncFailure);
	}
	
	public static void SynchronizeUnconnectedPlayerProgress() 
	{
		// Works only while uid is still the guest uid.
		if (uid != "1979") return;
		
		for (int i = 0; i < scores.Count; i++)
		{
			int score = scores[i];
			if (score > 0)
			{
				GetSyncScript().LevelDone("1979", i+1, score);
			}
		}
		
		GetSyncScript().RemovePostOperation(null, "1979", null, null, null);
		GetSyncScript().RemoveGetOperation(null, "1979", null, null, null);
	}

	public static void ResetUnconnectedPlayerProgress()
	{
		// Changes uid_prev only when it differs from uid, setting it to the guest uid.
		if (uid == uid_prev) return;
		uid_prev = "1979";
	}
	
	public static void ToggleConsole() 
	{
		GameObject.Find("Console").GetComponent<Console>().ToggleShow();
	}
	
	/// <summary>
	/// Counts attempts in PlayerPrefs only for the next unplayed level, scores.Count + 1; with 4
	/// completed levels, only level 5 adds to the count.
	/// </summary>
	public static void AddTryCharge(int level){
		if (level == scores.Count + 1) {
					tryCounting = PlayerPrefs.GetInt ("try_charge");
					tryCounting++;
					PlayerPrefs.SetInt ("try_charge", tryCounting);
					UnityEngine.Debug.Log ("level " + level);
					UnityEngine.Debug.Log ("level scores "+scores.Count);
					UnityEngine.Debug.Log ("try change " + tryCounting);

		}
	}
	
	public static void ResetTryCharge(){
		tryCounting = 0;
		PlayerPrefs.SetInt ("try_charge", 0);
		UnityEngine.Debug.Log ("try change reset " + tryCounting);
	}
	
	/// <summary>
	/// Returns the stored attempt count for the next unplayed level and 0 for any other level.
	/// </summary>
	public static int GetTryCharge(int level){
		UnityEngine.Debug.Log ("level " + level);
		UnityEngine.Debug.Log ("level scores "+scores.Count);
		if (level == scores.Count + 1) {
			UnityEngine.Debug.Log ("try change get " + PlayerPrefs.GetInt("try_charge"));
			return PlayerPrefs.GetInt ("try_charge");	
		} else {
			UnityEngine.Debug.Log("try change get 0");
			return 0;	
		}
	}
	
	private static int tryCounting;
	/// <summary>
	/// Signed size of the last gold change: +count from AddMoney(count, position), -count from
	/// RemoveMoney. This class itself never reads it or the position and flag fields beside it.
	/// </summary>
	public static int MoneyCount;
	public static Vector3 MoneyPosition;
	public static Vector3 LivesPosition;
	public static bool bLivesUpdate = false;
	public static bool bAddMoney = false;
	/////////////////////////////////////////////////////////////////////
	//money /////////////////////////////////////////////////////////////
	/////////////////////////////////////////////////////////////////////
	public static void AddMoney(int count, Vector3 position){
		MoneyPosition = position;
		bAddMoney = true;
		AddMoney (count);
		MoneyCount = count;
		moneyUpdate = true;
	}
	
   public static void AddMoney(int count)
	{
		gold += count;
		UpdateGold ();
	}
	
	/// <summary>
	/// Subtracts without any lower bound, saves, and records a negative MoneyCount with bAddMoney
	/// false.
	/// </summary>
	public static void RemoveMoney(int count, Vector3 position)
	{
		MoneyPosition = position;
		bAddMoney = false;
		gold -= count;
		UpdateGold ();
		MoneyCount = -count;
		moneyUpdate = true;
	}
	
	/////////////////////////////////////////////////////////////////////
	//lives /////////////////////////////////////////////////////////////
	/////////////////////////////////////////////////////////////////////
	
	public static void AddLife()
	{
		lifelosttime = lifelosttime.AddSeconds(-TIME_TO_NEXT_LIFE);
		UpdatePlayerLives();	
	}
	
	/// <summary>
	/// Only records a position and sets bLivesUpdate; the life count itself is not changed here.
	/// </summary>
	public static void AddLife(Vector3 position){
		LivesPosition = position;
		bLivesUpdate = true;
	}
	/// <summary>
	/// Applies the failure, then recounts so that lives is current before the zero check.
	/// </summary>
	public static void RemoveLife(int level)
	{
		LevelFailed(level);
		UpdatePlayerLives();
		if (lives == 0) {
			Achievement.Unlock("YOUR_ACHIEVEMENT_ID");
		}
	}
	public static void RemoveLifeBefore(int Level)
	{
		LevelFailedBefore(Level);
	}
	/// <summary>
	/// Saved as gate_time; a sync keeps the earlier of this value and the server's.
	/// </summary>
	public static DateTime GateDate;
	//messages
	public static ArrayList GetReceivedMessage() {
        // Requests addressed to this player, newest first, leaving out both unlock types.
        ArrayList temp = new ArrayList();
		ArrayList list = PlayerRequests;
		for (int i = list.Count-1; i >= 0; i--)
		{
			RequestData request = (list[i] as RequestData);
			if (request.FriendUID != uid) continue;
			if (request.Type == RequestData.REQUEST_SEND_UNLOCK || request.Type == RequestData.REQUEST_UNLOCK)continue;
			  temp.Add(request);
		}
		return temp;
    }
    public static ArrayList GetUnlocks() {
        // Only REQUEST_SEND_UNLOCK requests addressed to this player, newest first.
        ArrayList temp = new ArrayList();
        ArrayList list = PlayerRequests;
        for (int i = list.Count - 1; i >= 0; i--) {
            RequestData request = (list[i] as RequestData);
            if (request.FriendUID != uid) continue;
			if (request.Type == RequestData.REQUEST_SEND_UNLOCK)
                temp.Add(request);
        }
        return temp;
    }
    public static ArrayList GetSentMessage() {
        // Every request not addressed to this player, unlock types included, newest first.
        ArrayList temp = new ArrayList();
        ArrayList list = PlayerRequests;
        for (int i = list.Count - 1; i >= 0; i--) {
            RequestData request = (list[i] as RequestData);
            if (request.FriendUID == uid) continue;
            temp.Add(request);
        }
        return temp;
    }

    /// <summary>
    /// The lists are snapshots; SendRequest and DisableRequest change PlayerRequests without
    /// calling this method again.
    /// </summary>
    public static void InitMessages() {
		ReceivedRequests = GetReceivedMessage();
		SentRequests = GetSentMessage();
    }

    public static ArrayList ReceivedRequests;

	public static ArrayList SentRequests;



    public static bool IsDialogSendLivesWasShown;
 
	/// <summary>
	/// Time left until the next life; UpdatePlayerLives sets it only while lives are below full, so
	/// it keeps its last value once lives are full.
	/// </summary>
	public static TimeSpan DeltaTime;

	/// <summary>
	/// Recounts lives, then shows either the time to the next life or the localized "Common.Full"
	/// text. With DeltaTime at 300 seconds it shows "05:00"; the values go through Math.Abs so that
	/// a negative span still prints as digits.
	/// </summary>
	public static void UpdateLife(EasyFontTextMesh livesText,LocalizedTextMesh livesTime,GameObject plusObj){

		UpdatePlayerLives();
		if(lives < 5){	
			int minutes = Math.Abs(DeltaTime.Minutes );
			int seconds = Math.Abs(DeltaTime.Seconds);
			string minutesString = (minutes < 10 ? "0" : string.Empty) + minutes;
			string secondsString = (seconds < 10 ? "0" : string.Empty) + seconds;
			if(plusObj != null)plusObj.SetActive(true);
			livesTime.ChangeText(minutesString + ":" + secondsString);
			livesText.Text = lives.ToString ();
		}else{
			if(plusObj != null )plusObj.SetActive(false);
			livesTime.ChangeText(LanguageManager.Instance.GetTextValue("Common.Full"));
			livesText.Text =  "5";
		}
	}

	/// <summary>
	/// Builds the atlas if needed and sets the sprite only when a uid is given and the atlas
	/// exists.
	/// </summary>
	public static void CreatePlayerSprite(tk2dSprite sprite, string sPlayerID){
		if (PlayersSpriteCollection == null) {
			GeneratePlayersSpriteCollection();
		}
		if(sPlayerID!=null && PlayersSpriteCollection!=null)	sprite.SetSprite(PlayersSpriteCollection, sPlayerID);
	}

	/// <summary>
	/// Linear search by uid in Friends; returns null when no friend matches.
	/// </summary>
	public static Friend getFriendsByUID(string UID){
		for(int i=0; i<Friends.Count; i++){
			if(Friends[i].UID.Equals(UID)){
				return Friends[i];
			}
		}
		return null;
	}

	/// <summary>
	/// Builds the ranking for one level. Logged-in friends with a score for that level are
	/// included, plus three virtual friends and the player. When the player has not reached the
	/// level, the player's entry gets a copy of scores with a single 0 appended, leaving scores
	/// itself untouched.
	/// </summary>
	public static List<Friend> SortScoresByLevel(int level){
		List<Friend> friendsF = new List<Friend>();

		if(FB.IsLoggedIn){
			for(int i = 0; i < Friends.Count; i++){
				if(Friends[i].Scores.Count >= level) friendsF.Add(Friends[i]);
			}
		}

		LevelController l = ScriptLevelUpdater.GetLevel (level);
	

		Friend dummy = VirtualFriend.GetVirtualFriend(VirtualFriend.Character.Boy);
		friendsF.Add(dummy);
		dummy = VirtualFriend.GetVirtualFriend(VirtualFriend.Character.Woman);
		friendsF.Add(dummy);
		dummy = VirtualFriend.GetVirtualFriend(VirtualFriend.Character.Man);
		friendsF.Add(dummy);

		Friend player = new Friend(uid, first_name);
		
		if (scores.Count >= level) {
			player.Scores = scores;
		}else{
			player.Scores = scores.GetRange(0,scores .Count);
			player.Scores.Add(0);
		}

		
		friendsF.Add(player);

		// Sorts by that level's score, highest first; an entry without a score at that index
		// compares equal to any other. List.Sort is not stable, so such entries and ties keep no
		// fixed order.
		friendsF.Sort(delegate(Friend x, Friend y)
		{
			if(level == 0 || x.Scores.Count <= level-1 || y.Scores.Count <= level-1) return 0;
			return -1*x.Scores[level-1].CompareTo(y.Scores[level-1]);
		});
		return friendsF;
	}

	/// <summary>
	/// Resets everyone's cups, then gives one cup per level from 1 to LAST_LEVEL to the top entry
	/// of SortScoresByLevel, and sorts by cups and then total score, both descending.
	/// </summary>
	public static List<Friend> SortFriendsByCups(){
		List<Friend> friendsF = new List<Friend>();
		for(int i = 0; i<Friends.Count;i++){ 
			friendsF.Add(Friends[i]);				
		}
		for(int i =0; i < VirtualFriend.VirtualFriends.Count; i++){
			friendsF.Add(VirtualFriend.VirtualFriends[i]);
		}
		Friend player = new Friend(uid, first_name);
		player.Stars = stars;
		player.TotalScores = total_scores;
		player.Scores = scores;
		friendsF.Add(player);
		foreach(Friend f in friendsF ){
			f.ResetCups();
		}		
		for(int i = 1; i < WayPointsController.LAST_LEVEL+1; i++){
			List<Friend> levelFriends = SortScoresByLevel(i);
			// SortScoresByLevel builds a new player object on each call, so a top player entry is
			// matched by uid and the cup goes to this method's own player object.
			if(levelFriends[0].UID == uid){
				player.AddCup();	
			}else{
				levelFriends[0].AddCup();
			}
		}
		friendsF.Sort(delegate(Friend x, Friend y)
		{
			int r = y.Cups.CompareTo(x.Cups);
			if (r == 0)
			{
				r = y.TotalScores.CompareTo(x.TotalScores);
			}
			return r;
		});
		return friendsF;
	}
	public static List<Friend> SortFriendsByCupsInCountry(int countryIdx){
		// The country index comes in 1-based; each country spans 18 levels, so country 2 covers
		// levels 19 through 36.
		countryIdx--;
		List<Friend> friendsF = new List<Friend>();
		for(int i = 0; i<Friends.Count;i++){ 
			friendsF.Add(Friends[i]);				
		}
		for(int i =0; i < VirtualFriend.VirtualFriends.Count; i++){
			friendsF.Add(VirtualFriend.VirtualFriends[i]);
		}
		Friend player = new Friend(uid, first_name);
		player.Stars = stars;
		player.TotalScores = total_scores;
		player.Scores = scores;
		friendsF.Add(player);
		foreach(Friend f in friendsF ){
			f.ResetCups();
		}		
		for(int i = 18*countryIdx+1; i < 18*(countryIdx+1)+1; i++){
			List<Friend> levelFriends = SortScoresByLevel(i);
			if(levelFriends[0].UID == uid){
				player.AddCup();	
			}else{
				levelFriends[0].AddCup();
			}
		}
		friendsF.Sort(delegate(Friend x, Friend y)
		{
			int r = y.Cups.CompareTo(x.Cups);
			if (r == 0)
			{
				r = y.TotalScores.CompareTo(x.TotalScores);
			}
			return r;
		});
		return friendsF;
	}
	
	/// <summary>
	/// Uses countryIdx as given, without the decrement the cups variant applies. Friends with no
	/// stars in that country are left out, while the player is always added; ties on stars are
	/// broken by score in the country.
	/// </summary>
	public static List<Friend> SortFriendsByStarsInCountry(int countryIdx){
		List<Friend> friendsF = new List<Friend>();

		for (int i = 0; i < Friends.Count; i++)
		{
			if (Friends[i].GetStarsInCountry(countryIdx) > 0)
			{
				// ActCountry caches the stars so that the comparer below can read them for every
				// entry.
				Friends[i].ActCountry[countryIdx] = Friends[i].GetStarsInCountry(countryIdx);
				friendsF.Add(Friends[i]);
			}
		}
		
		Friend player = new Friend(uid, first_name);

		List<int> playerStars = new List<int>();
		for (int i = 0; i < scores.Count; i++)
		{
			player.TotalScores += scores[i];
			
			player.Scores = scores;
			playerStars.Add(Common.getStars(i+1,scores[i]));
		}

		player.StarsList = playerStars;
		player.ActCountry[countryIdx] = player.GetStarsInCountry(countryIdx);
		friendsF.Add(player);

		friendsF.Sort(delegate(Friend x, Friend y) { 
			int r = y.ActCountry[countryIdx].CompareTo(x.ActCountry[countryIdx]);
			if (r == 0)
			{
				r = y.GetScoreInCountry(countryIdx).CompareTo(x.GetScoreInCountry(countryIdx));
			}
			return r;
		});
		
		return friendsF;
		
	}

	public static Friend GetTopPlayer(int level)
	{
		// Level 0 has no ranking; for other levels, SortScoresByLevel always returns at least the
		// three virtual friends and the player.
		if (level == 0) return null;
		
		List<Friend> FriendsF = SortScoresByLevel(level);
		
		if (FriendsF.Count > 0)
		{
			return FriendsF[0];
		}
		
		return null;
	}
	
	public static bool IsTopPlayer(int level)
	{
		if (level == 0) return false;
		
		// The player is matched by uid because SortScoresByLevel creates its own player object.
		List<Friend> FriendsF = SortScoresByLevel(level);
		
		if (FriendsF.Count > 0)
		{
			Friend TopFriend = FriendsF[0];
			if (TopFriend.UID.Equals(uid))
			{
				return true;
			}
			else
			{
				return false;
			}
		}
		return false;
	}
	
	/// <summary>
	/// A higher score for an existing level adjusts the totals by the difference: level 3 going
	/// from 200 to 350 adds 150 to total_scores and swaps the old stars for the new. Equal or lower
	/// scores change nothing locally but are still saved and, for signed-in players, sent with
	/// LevelDone.
	/// </summary>
	public static void SetScore(int level,int score){
		if(level-1 < scores.Count){
			if ((score > scores[level-1])){
				total_scores -= scores[level-1];
				total_scores += score;
				stars -= Common.getStars(level,scores[level-1]);
				scores[level-1] = score;
				stars+=Common.getStars(level,score);
			} 
		}else{
			int star = Common.getStars(level,score);
			dbStars.Add (star);
			total_scores += score;
			scores.Add(score);
			stars+=star;
		}
		Save ();
		if (playerIsGuest()) {
			return;
		}
		
		GetSyncScript().LevelDone(uid, level, score);
		
	}
	
	/// <summary>
	/// Looks up the GameObject named "Sync" on every call; when none exists it creates one, adds a
	/// Sync component and calls Init() on it before returning it.
	/// </summary>
	public static Sync GetSyncScript()
	{
		GameObject go = GameObject.Find("Sync");
		if (go == null)
		{
			GameObject syncObject = new GameObject();
			syncObject.name = "Sync";
			
			Sync syncscript = syncObject.AddComponent<Sync>();
			syncscript.Init();
			
			return  syncscript;
		}
		else
			return go.GetComponent<Sync>();
	}
}
