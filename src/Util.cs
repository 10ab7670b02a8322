using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Facebook.MiniJSON;

/// <summary>
/// Enum parsing, the avatar cache in the data folder and reading the player and friends from the
/// Facebook Graph answer.
/// </summary>
public static class Util
{
	public static T ParseEnum<T>(string value)
	{
		return (T)Enum.Parse(typeof(T), value);
	}

	private static string TexturePath(string uid)
	{
		return Application.persistentDataPath + "/" + uid + ".png";
	}

	/// <summary>
	/// The cached avatar of a uid, or null when none is cached.
	/// </summary>
	public static Texture2D loadTexture(string uid)
	{
		string path = TexturePath(uid);
		if (!File.Exists(path))
			return null;
		Texture2D tex = new Texture2D(2, 2);
		tex.LoadImage(File.ReadAllBytes(path));
		return tex;
	}

	public static void saveTexture(Texture2D tex, string uid)
	{
		File.WriteAllBytes(TexturePath(uid), tex.EncodeToPNG());
	}

	/// <summary>
	/// Graph path of a user's picture of the given size and type ("small", "normal", "large").
	/// </summary>
	public static string GetPictureURL(string uid, int width, int height, string type)
	{
		return "/" + uid + "/picture?type=" + type + "&width=" + width + "&height=" + height;
	}

	/// <summary>
	/// The text fields of the player's profile (id, first_name, ...).
	/// </summary>
	public static Dictionary<string, string> DeserializeJSONProfile(string json)
	{
		Dictionary<string, string> profile = new Dictionary<string, string>();
		Dictionary<string, object> data = Json.Deserialize(json) as Dictionary<string, object>;
		if (data == null)
			return profile;
		foreach (KeyValuePair<string, object> entry in data)
		{
			if (entry.Value is string || entry.Value is long || entry.Value is double)
				profile[entry.Key] = entry.Value.ToString();
		}
		return profile;
	}

	/// <summary>
	/// The friends in friends.data who have the game installed (or all of them), with their first names.
	/// </summary>
	public static List<Friend> DeserializeJSONFriendsFirstNames(string json, bool installedOnly = true)
	{
		List<Friend> friends = new List<Friend>();
		Dictionary<string, object> data = Json.Deserialize(json) as Dictionary<string, object>;
		object node;
		if (data == null || !data.TryGetValue("friends", out node))
			return friends;
		Dictionary<string, object> friendsNode = node as Dictionary<string, object>;
		if (friendsNode == null || !friendsNode.TryGetValue("data", out node) || !(node is IList))
			return friends;
		IList list = (IList)node;
		foreach (object item in list)
		{
			Dictionary<string, object> friend = item as Dictionary<string, object>;
			object installed;
			if (friend == null || installedOnly && (!friend.TryGetValue("installed", out installed) || !true.Equals(installed)))
				continue;
			friends.Add(new Friend(friend["id"].ToString(), friend.ContainsKey("first_name") ? friend["first_name"].ToString() : ""));
		}
		return friends;
	}
}
