/*
 * Keeps saved level scores in step with level data, both after an app update and when a newer
 * level AssetBundle arrives from a server. Download sets the local level version, and after an app
 * version change it rebuilds the stored stars. When online, it starts OpenUrl on a lazily created
 * persistent runner. OpenUrl asks the server for a bundle URL, downloads the bundle and rescales
 * every saved score against the bundle's targets. It then sets isFinished and destroys the runner.
 */
using SimpleJSON;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public static class ScriptLevelUpdater
{

	#region Constants
	
	/// <summary>
	/// The server address comes from an environment variable, and a built-in default is used when
	/// that variable is not set.
	/// </summary>
	private static readonly string ServerUrl = System.Environment.GetEnvironmentVariable("LEVEL_SERVER_URL") ?? "http://levelserver.example/pns/script.php";
	public static string ID_VER = "lvl_ver";
	
	#endregion
	
	private static AssetBundle bundle;

	private static string newUrl;
	
	public static int currentLevelVersion {get;private set;}

	public static bool isFinished {get;private set;}

	static ScriptLevelUpdater()
	{
		ID_VER = "lvl_ver";
		isFinished = false;
	}

	/// <summary>
	/// The thresholds are checked in order, so the targets must ascend. With targets 100/200/300, a
	/// score of 250 gives 2.
	/// </summary>
	public static int getStars(LevelController levelData, int score)
	{
		int stars = 0;
		if(score >= levelData.ScoreTarget1)
			stars = 1;
		if(score >= levelData.ScoreTarget2)
			stars = 2;
		if(score >= levelData.ScoreTarget3)
			stars = 3;
		return stars;
	}

	/// <summary>
	/// For each saved score, the code compares the stars that score earns with the stored star
	/// count. It raises whichever one is lower: a short score is lifted to the target for the
	/// stored stars, and a short star count is raised to the earned stars.
	/// </summary>
	static void OnVersionUpdate()
	{
		LevelController level;
		int idx = 0;
		for (int l=0; l<PlayerData.scores.Count; l++) {
			idx = (l+1);
			level = Resources.Load<LevelController>("LevelData/level-"+idx);
			if(getStars(level, PlayerData.scores[l]) < PlayerData.dbStars[l])
			{
				switch(PlayerData.dbStars[l])
				{
				case 1: PlayerData.scores[l] = level.ScoreTarget1; break;
				case 2: PlayerData.scores[l] = level.ScoreTarget2; break;
				case 3: PlayerData.scores[l] = level.ScoreTarget3; break;
				} 
			}
			else if(getStars(level, PlayerData.scores[l]) > PlayerData.dbStars[l])
				PlayerData.dbStars[l] = getStars(level, PlayerData.scores[l]);
		}
		PlayerData.Save ();
	}

	private static MonoBehaviour _coroutineObject;
    public static void Download()
    {
		currentLevelVersion = PlayerPrefs.GetInt(ID_VER, 0);
		// On a first run the stored string is empty, so it differs from the current version and
		// the same reset happens.
		if(!PlayerPrefs.GetString("appVer", string.Empty).Equals(Common.BundleVersion))
		{
			PlayerPrefs.SetInt(ID_VER, 0);
			currentLevelVersion = PlayerPrefs.GetInt(ID_VER, 0);
			PlayerPrefs.SetString("appVer", Common.BundleVersion);
			OnVersionUpdate();
		}
		else
			PlayerPrefs.SetString("appVer", Common.BundleVersion);
		if (Common.IsInternetConnection)
		{    
			// A destroyed runner compares equal to null in Unity, so a later call builds a fresh
			// one.
			if(_coroutineObject == null)
			{
				GameObject runnerObject = new GameObject("LevelUpdater");
				Object.DontDestroyOnLoad(runnerObject);
				ScriptLevelUpdater._coroutineObject = runnerObject.AddComponent<CoroutineRunner>();
			}
			// isFinished only becomes true through this path, so it stays false when there is no
			// connection.
			_coroutineObject.StartCoroutine(OpenUrl());
		}
    }
    
    private static IEnumerator OpenUrl()
    {
		WWW page = new WWW(ServerUrl+"?"+ID_VER+"="+currentLevelVersion+
			"&app_ver="+Common.BundleVersion+"&platform=android");
		yield return page;
		// The server signals "no update" with empty text or the literal "null".
		if (page.error == null && page.text != string.Empty && page.text != "null") 
		{ 
			var result = JSONNode.Parse(page.text);
			if (result["data"] != null)
				newUrl = (string)result["data"];
			if(newUrl != null && !newUrl.Equals("null"))
			{
				yield return _coroutineObject.StartCoroutine(DownloadAssetFileNew());
				for(int i = 0; i < PlayerData.scores.Count; ++i)
				{
					ScriptLevelUpdater.CompareBundleWithLocalData(i+1);
				}
				PlayerData.Save();
			}
			Analytics.LogAssetBundleDownloaded(currentLevelVersion);

		}
		isFinished = true;
		Object.Destroy(_coroutineObject.gameObject);
    }

	private static IEnumerator DownloadAssetFileNew()
	{
		// The cache version is fixed at 1, so only a new URL forces a fresh download.
		WWW bundleDownload = WWW.LoadFromCacheOrDownload(newUrl, 1);
		yield return bundleDownload;
		bundle = bundleDownload.assetBundle;

		int newVersion = ScriptLevelUpdater.GetNewVersionCode(newUrl);
		if(PlayerPrefs.GetInt(ID_VER, 0) != newVersion)
		{
			PlayerPrefs.SetInt(ID_VER, ScriptLevelUpdater.GetNewVersionCode(newUrl));
			currentLevelVersion = PlayerPrefs.GetInt(ID_VER, 0);
		}
	}
	
	/// <summary>
	/// This reads the number in the file name after the last slash and before the first dot, so
	/// ".../42.unity3d" gives 42. A non-numeric name makes int.Parse throw.
	/// </summary>
	private static int GetNewVersionCode(string url)
	{
		url = url.Substring(url.LastIndexOf("/")+1);
		url = url.Substring(0, url.IndexOf("."));
		return int.Parse(url);
	}
	
	public static LevelController GetLevel(int levelNumber)
	{
		return Resources.Load<LevelController>("LevelData/level-"+levelNumber);
	}
	
	private static void CompareBundleWithLocalData (int levelNumber)
	{
		LevelController newContr = bundle == null ? null : bundle.LoadAsset<LevelController>("level-"+levelNumber);
		LevelController oldContr = GetLevel(levelNumber);
		// Scores are kept when the bundle lacks the level or its targets are unchanged.
		if(newContr == null || (newContr.ScoreTarget1 == oldContr.ScoreTarget1 && newContr.ScoreTarget2 == oldContr.ScoreTarget2 && newContr.ScoreTarget3 == oldContr.ScoreTarget3))
			return;
		int oldScore = PlayerData.scores[levelNumber-1];
		// A score keeps its star count under the new targets. With old targets 100/200/300 and a
		// score of 250, that is 2 stars, so the score becomes the new second target.
		PlayerData.scores[levelNumber-1] = calculateNewScore(levelNumber, oldScore, getStars(oldContr, oldScore), newContr);
	}
	
	private static int calculateNewScore(int level, int oldScore, int oldStars, LevelController newContr)
	{
		switch(oldStars)
		{
		case 0 : return 0;
		case 1 : return newContr.ScoreTarget1;
		case 2 : return newContr.ScoreTarget2;
		case 3 : return newContr.ScoreTarget3;
		default : return 0;
		}
	}
	
	/// <summary>
	/// This returns a star ratio that varies smoothly between the targets. With targets
	/// [100,200,300], a score of 150 gives 1.5, 250 gives 2.5, any score of 300 or more gives 3,
	/// and a score below 100 gives 0.
	/// </summary>
	private static float getRatio( int[] levelData, int score)
	{
		float ratio = 0;
		
		if(score >= levelData[0])
		{
			int scaleSize = levelData[1] - levelData[0];
			int scor = score - levelData[0];
			ratio = (float)scor/(float)scaleSize+1;
		}
		
		if(score >= levelData[1])
		{
			int scaleSize = levelData[2] - levelData[1];
			int scor = score - levelData[1];
			
			ratio = (float)scor/(float)scaleSize+2;
		}
		
		if(score >= levelData[2])
		{
			ratio = 3;
		}
		
		return ratio;
	}
}
