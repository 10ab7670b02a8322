// Stand-in for SmartLocalization's LanguageManager: texts per language from Resources/Languages/<code>.json (a JSON object key -> text) in the app's base directory.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;
using UnityEngine;

namespace SmartLocalization
{
	public class LanguageManager
	{
		static LanguageManager instance;

		public static LanguageManager Instance
		{
			get
			{
				if (instance == null)
				{
					instance = new LanguageManager();
					instance.ChangeLanguage(instance.defaultLanguage);
				}
				return instance;
			}
		}

		// Raised after a language is loaded; LocalizedTextMesh shows its key again.
		internal static event Action LanguageChanged;

		public string defaultLanguage = "en";
		public string LoadedLanguage { get; private set; }
		Dictionary<string, string> texts = new Dictionary<string, string>();

		// The instance is static, so it outlives every scene load already.
		public static void SetDontDestroyOnLoad()
		{
		}

		static string LanguageFile(string code)
		{
			return Path.Combine(AppContext.BaseDirectory, "Resources", "Languages", code + ".json");
		}

		public bool IsLanguageSupported(string code)
		{
			return !string.IsNullOrEmpty(code) && File.Exists(LanguageFile(code));
		}

		// The code of a language file for the system's UI language (its two-letter code, or a code
		// that starts with it, e.g. zh-CHS for zh), else the two-letter code; the caller checks it is supported.
		public string GetSupportedSystemLanguageCode()
		{
			string code = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
			string dir = Path.GetDirectoryName(LanguageFile(code));
			if (!IsLanguageSupported(code) && Directory.Exists(dir))
			{
				foreach (string file in Directory.GetFiles(dir, code + "-*.json"))
					return Path.GetFileNameWithoutExtension(file);
			}
			return code;
		}

		public void ChangeLanguage(string code)
		{
			if (!IsLanguageSupported(code))
			{
				Debug.LogError("LanguageManager: no language file for " + code);
				return;
			}
			texts = JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(LanguageFile(code)));
			LoadedLanguage = code;
			if (LanguageChanged != null)
				LanguageChanged();
		}

		// A missing key gives the key itself, so it shows on screen.
		public string GetTextValue(string key)
		{
			string text;
			if (key != null && texts.TryGetValue(key, out text))
				return text;
			Debug.LogWarning("LanguageManager: no text for " + key + " in " + LoadedLanguage);
			return key;
		}
	}
}
