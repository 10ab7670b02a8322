// Stand-in for Unity's PlayerPrefs: a real store in a JSON file in the data folder, written on every change.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		static Dictionary<string, JsonElement> store;

		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "playerprefs.json"); } }

		static Dictionary<string, JsonElement> Store
		{
			get
			{
				if (store == null)
				{
					Load();
				}
				return store;
			}
		}

		internal static void Load()
		{
			store = File.Exists(FilePath) ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(FilePath)) : new Dictionary<string, JsonElement>();
		}

		public static void Save() { File.WriteAllText(FilePath, JsonSerializer.Serialize(Store)); }

		static void Set(string key, object value)
		{
			// Each change is written to disk at once, while Unity keeps changes in memory until
			// Save or quit.
			Store[key] = JsonSerializer.SerializeToElement(value);
			Save();
		}

		public static bool HasKey(string key) { return Store.ContainsKey(key); }

		public static void DeleteAll()
		{
			Store.Clear();
			Save();
		}

		public static void SetInt(string key, int value) { Set(key, value); }
		public static void SetString(string key, string value) { Set(key, value ?? ""); }

		public static int GetInt(string key) { return GetInt(key, 0); }

		public static int GetInt(string key, int defaultValue)
		{
			JsonElement e;
			int v;
			return Store.TryGetValue(key, out e) && e.ValueKind == JsonValueKind.Number && e.TryGetInt32(out v) ? v : defaultValue;
		}

		public static string GetString(string key) { return GetString(key, ""); }

		public static string GetString(string key, string defaultValue)
		{
			JsonElement e;
			return Store.TryGetValue(key, out e) && e.ValueKind == JsonValueKind.String ? e.GetString() : defaultValue;
		}
	}
}
