// Stand-in for the Facebook SDK's FB (a sign-in service): no network; login reads the local player and friends from the JSON file named by FB_SETTINGS, and calls answer from it on the next frame, as the SDK's dialogs and requests answer later.
using System;
using System.Collections.Generic;
using System.IO;
using Facebook;
using Facebook.MiniJSON;
using UnityEngine;

public delegate void FacebookDelegate(FBResult result);
public delegate void InitDelegate();
public delegate void HideUnityDelegate(bool isGameShown);

public static class FB
{
	// The settings file is the player's Graph profile: { "id", "first_name", ..., "friends": { "data": [ { "id", "first_name", ... } ] } }.
	static Dictionary<string, object> profile;
	static int requestCount;

	public static bool IsLoggedIn
	{
		get { return profile != null; }
	}

	public static string UserId
	{
		get { return profile != null ? profile["id"].ToString() : string.Empty; }
	}

	public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity = null)
	{
		if (onInitComplete != null)
			onInitComplete();
	}

	public static void Login(string scope, FacebookDelegate callback = null)
	{
		string file = Environment.GetEnvironmentVariable("FB_SETTINGS");
		if (string.IsNullOrEmpty(file) || !File.Exists(file))
		{
			Answer(callback, new FBResult(null, "FB.Login: no settings file in FB_SETTINGS"));
			return;
		}
		profile = Json.Deserialize(File.ReadAllText(file)) as Dictionary<string, object>;
		if (profile == null || !profile.ContainsKey("id"))
		{
			profile = null;
			Answer(callback, new FBResult(null, "FB.Login: settings file holds no profile with an id"));
			return;
		}
		Dictionary<string, object> login = new Dictionary<string, object>();
		login["is_logged_in"] = true;
		login["user_id"] = UserId;
		Answer(callback, new FBResult(Json.Serialize(login), null));
	}

	public static void Logout()
	{
		profile = null;
	}

	// Answers "/me..." with the profile and "/<id>/picture?width=..&height=.." with a blank texture of that size.
	public static void API(string query, HttpMethod method, FacebookDelegate callback = null)
	{
		if (profile == null)
		{
			Answer(callback, new FBResult(null, "FB.API: not logged in"));
			return;
		}
		int q = query.IndexOf('?');
		string path = (q < 0 ? query : query.Substring(0, q)).TrimEnd('/');
		Dictionary<string, string> args = new Dictionary<string, string>();
		if (q >= 0)
		{
			foreach (string pair in query.Substring(q + 1).Split('&'))
			{
				string[] kv = pair.Split('=');
				args[kv[0]] = kv.Length > 1 ? kv[1] : string.Empty;
			}
		}
		if (path == "/me" || path == "me")
			Answer(callback, new FBResult(Json.Serialize(profile), null));
		else if (path.EndsWith("/picture"))
		{
			FBResult result = new FBResult(string.Empty, null);
			result.Texture = new Texture2D(Size(args, "width"), Size(args, "height"));
			Answer(callback, result);
		}
		else
			Answer(callback, new FBResult(null, "FB.API: no answer for " + query));
	}

	static int Size(Dictionary<string, string> args, string name)
	{
		int size;
		return args.ContainsKey(name) && int.TryParse(args[name], out size) ? size : 50;
	}

	// Sends to the given ids, or to every friend in the settings when none are given, less the excluded ones.
	public static void AppRequest(string message, string[] to = null, string[] excludeIds = null, string title = "", FacebookDelegate callback = null)
	{
		if (profile == null)
		{
			Answer(callback, new FBResult(null, "FB.AppRequest: not logged in"));
			return;
		}
		List<object> sentTo = new List<object>();
		if (to != null)
			sentTo.AddRange(to);
		else if (profile.ContainsKey("friends"))
		{
			foreach (object friend in (List<object>)((Dictionary<string, object>)profile["friends"])["data"])
				sentTo.Add(((Dictionary<string, object>)friend)["id"].ToString());
		}
		if (excludeIds != null)
			sentTo.RemoveAll(id => Array.IndexOf(excludeIds, id) >= 0);
		Dictionary<string, object> answer = new Dictionary<string, object>();
		requestCount++;
		answer["request"] = UserId + "_" + requestCount;
		answer["to"] = sentTo;
		Answer(callback, new FBResult(Json.Serialize(answer), null));
	}

	// Runs the answers on the player loop; made again after the host drops every object.
	static MonoBehaviour runner;

	class Runner : MonoBehaviour
	{
	}

	static void Answer(FacebookDelegate callback, FBResult result)
	{
		if (result.Error != null)
			FbDebug.Log(result.Error);
		if (callback == null)
			return;
		if (runner == null)
		{
			GameObject go = new GameObject("FB");
			UnityEngine.Object.DontDestroyOnLoad(go);
			runner = go.AddComponent<Runner>();
		}
		runner.StartCoroutine(NextFrame(callback, result));
	}

	static System.Collections.IEnumerator NextFrame(FacebookDelegate callback, FBResult result)
	{
		yield return null;
		callback(result);
	}
}
