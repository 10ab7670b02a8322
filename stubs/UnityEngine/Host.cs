// Stand-in for what the Unity player does with its built scenes and its frame loop, as the host drives it (not Unity's API): the scene table, field bindings, frame stepping and reset for the example and the tests.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Host
	{
		// Scene name -> builds the scene's root objects (new GameObject + AddComponent); Application.LoadLevel runs it.
		public static readonly Dictionary<string, Action> Scenes = new Dictionary<string, Action>();
		// Seconds of unscaled time per frame.
		public static float FrameDelta = 1f / 60f;
		// Set by Application.Quit; Run stops.
		public static bool Quitted;
		// Every Debug.LogError and exception caught in game code since the last Reset.
		public static readonly List<string> Errors = new List<string>();
		// How many levels of blank objects a scene or prefab gets for its null references.
		public static int PlaceholderDepth = 3;
		// What Application.internetReachability reports.
		public static NetworkReachability Reachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		internal static readonly Dictionary<string, KeyValuePair<Type, bool>> bindings = new Dictionary<string, KeyValuePair<Type, bool>>();

		// A placeholder for field `field` of `owner` (or its subclasses) gets a component of `concrete`,
		// on an object that starts inactive when `active` is false (as hidden dialogs do in a scene).
		public static void Bind(Type owner, string field, Type concrete, bool active = true) { bindings[owner.FullName + "." + field] = new KeyValuePair<Type, bool>(concrete, active); }

		public static void Step() { Engine.Step(); }

		public static void Run(int frames)
		{
			for (int i = 0; i < frames && !Quitted; i++)
			{
				Engine.Step();
			}
		}

		// Sends OnApplicationPause(paused) to every active script.
		public static void Pause(bool paused) { Engine.Broadcast("OnApplicationPause", paused); }

		// Destroys every object as a scene unload does, with OnDisable/OnDestroy (DontDestroyOnLoad ones
		// too, unless keepPersistent);
		// clock, input, coroutines, queues and errors start over; PlayerPrefs is re-read from its file.
		public static void Reset(bool keepPersistent = false)
		{
			Engine.Reset(keepPersistent);
			Quitted = false;
			Reachability = NetworkReachability.ReachableViaLocalAreaNetwork;
			Errors.Clear();
		}
	}
}
