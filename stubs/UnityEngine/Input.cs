// Stand-in for Unity's Input: mouse, touches and keys are set by the host or a test through the Set* methods (not Unity's).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum KeyCode
	{
		None = 0,
		Escape = 27
	}

	public enum TouchPhase
	{
		Began,
		Moved,
		Stationary,
		Ended,
		Canceled
	}

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public TouchPhase phase { get; set; }
	}

	public static class Input
	{
		static HashSet<int> held = new HashSet<int>();
		static HashSet<int> wasHeld = new HashSet<int>();
		static HashSet<int> pressed = new HashSet<int>();
		static Touch[] touchList = new Touch[0];

		public static Vector3 mousePosition { get; private set; }
		public static int touchCount { get { return touchList.Length; } }
		public static Touch[] touches { get { return (Touch[])touchList.Clone(); } }

		public static Touch GetTouch(int index) { return touchList[index]; }
		public static bool GetMouseButton(int button) { return held.Contains(-1 - button); }
		public static bool GetMouseButtonDown(int button) { return pressed.Contains(-1 - button); }
		public static bool GetKeyDown(KeyCode key) { return pressed.Contains((int)key); }

		// Host/test side: the state read from the next frame on.
		public static void SetMousePosition(Vector3 position) { mousePosition = position; }
		public static void SetMouseButton(int button, bool down) { Set(-1 - button, down); }
		public static void SetKey(KeyCode key, bool down) { Set((int)key, down); }
		public static void SetTouches(params Touch[] list) { touchList = list ?? new Touch[0]; }

		static void Set(int code, bool down)
		{
			if (down)
			{
				held.Add(code);
			}
			else
			{
				held.Remove(code);
			}
		}

		// At the start of each frame: what went down since the previous frame.
		internal static void BeginFrame()
		{
			pressed = new HashSet<int>(held);
			pressed.ExceptWith(wasHeld);
			wasHeld = new HashSet<int>(held);
		}

		internal static void Reset()
		{
			held.Clear();
			wasHeld.Clear();
			pressed.Clear();
			touchList = new Touch[0];
			mousePosition = Vector3.zero;
		}
	}
}
