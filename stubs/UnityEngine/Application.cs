// Stand-in for Unity's Application, Time and Debug: a desktop player on a simulated clock, logging to the console.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public enum RuntimePlatform
	{
		OSXEditor = 0,
		OSXPlayer = 1,
		WindowsPlayer = 2,
		OSXWebPlayer = 3,
		WindowsWebPlayer = 5,
		WindowsEditor = 7,
		IPhonePlayer = 8,
		Android = 11,
		LinuxPlayer = 13
	}

	public enum NetworkReachability
	{
		NotReachable,
		ReachableViaCarrierDataNetwork,
		ReachableViaLocalAreaNetwork
	}

	public static class Application
	{
		public static NetworkReachability internetReachability { get { return Host.Reachability; } }
		public static int targetFrameRate = -1;
		// URLs passed to OpenURL, in order.
		public static readonly List<string> OpenedURLs = new List<string>();

		/// <summary>
		/// Gives the player platform of the host operating system and never an editor one, unlike
		/// Unity, which reports WindowsEditor or OSXEditor inside its editor.
		/// </summary>
		public static RuntimePlatform platform
		{
			get
			{
				if (OperatingSystem.IsWindows())
				{
					return RuntimePlatform.WindowsPlayer;
				}
				return OperatingSystem.IsMacOS() ? RuntimePlatform.OSXPlayer : RuntimePlatform.LinuxPlayer;
			}
		}

		// GAME_DATA_DIR, or a folder under the user's home; created on first use.
		public static string persistentDataPath
		{
			get
			{
				string dir = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
				if (string.IsNullOrEmpty(dir))
				{
					dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".gamedata");
				}
				Directory.CreateDirectory(dir);
				return dir;
			}
		}

		public static string loadedLevelName { get; internal set; }

		// Loads at the end of the current frame, or at once between frames.
		public static void LoadLevel(string name)
		{
			Engine.pendingLevel = name;
			if (!Engine.inFrame)
			{
				Engine.LoadPending();
			}
		}

		/// <summary>
		/// Only sets Host.Quitted, while Unity closes the player here.
		/// </summary>
		public static void Quit() { Host.Quitted = true; }
		/// <summary>
		/// Nothing is opened, unlike Unity, which hands the URL to the system.
		/// </summary>
		public static void OpenURL(string url) { OpenedURLs.Add(url); }
	}

	public static class Time
	{
		internal static float frameDelta;
		internal static bool inFixed;
		internal static float levelStart;
		static float scale = 1f;

		public static float deltaTime { get { return inFixed ? fixedDeltaTime : frameDelta * scale; } }
		public static float time { get; internal set; }
		public static float unscaledDeltaTime { get { return frameDelta; } }
		public static float realtimeSinceStartup { get; internal set; }
		public static float timeSinceLevelLoad { get { return time - levelStart; } }
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static int frameCount { get; internal set; }

		public static float timeScale
		{
			get { return scale; }
			set { scale = Math.Max(0f, value); }
		}

		internal static void Reset()
		{
			time = 0f;
			realtimeSinceStartup = 0f;
			levelStart = 0f;
			frameCount = 0;
			scale = 1f;
			fixedDeltaTime = 0.02f;
		}
	}

	public static class Debug
	{
		public static void Log(object message) { System.Console.Out.WriteLine(message); }
		public static void LogWarning(object message) { System.Console.Out.WriteLine("Warning: " + message); }

		public static void LogError(object message)
		{
			System.Console.Out.WriteLine("Error: " + message);
			// Errors are also kept in Host.Errors, which Unity does not do.
			Host.Errors.Add(Convert.ToString(message));
		}

		public static void LogException(Exception exception)
		{
			System.Console.Out.WriteLine("Exception: " + exception);
			Host.Errors.Add(exception.ToString());
		}
	}
}
