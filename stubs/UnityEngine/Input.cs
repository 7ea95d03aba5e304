// Stand-in for the engine's Input (UnityEngine): mouse, keys and touches as fed by the host, with per-frame down/up edges.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum KeyCode
	{
		BackQuote = 96,
		RightShift = 303,
		LeftShift = 304,
		Mouse0 = 323
	}

	public enum TouchPhase
	{
		Began,
		Ended
	}

	public struct Touch
	{
		/// <summary>
		/// With no setters, every Touch in this stub keeps a zero position and the Began phase;
		/// Unity's Touch lets both be set.
		/// </summary>
		public Vector2 position { get; }
		public TouchPhase phase { get; }
	}

	public static class Input
	{
		internal static Vector3 s_MousePosition;
		internal static Touch[] s_Touches = new Touch[0];
		static readonly HashSet<KeyCode> s_Held = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> s_PressedSince = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> s_ReleasedSince = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> s_Down = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> s_Up = new HashSet<KeyCode>();

		public static bool multiTouchEnabled { get; set; } = true;
		public static Vector3 mousePosition { get { return s_MousePosition; } }
		public static int touchCount { get { return s_Touches.Length; } }

		public static Touch GetTouch(int index) { return s_Touches[index]; }

		public static bool GetKey(KeyCode key) { return s_Held.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return s_Down.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return s_Up.Contains(key); }

		public static bool GetMouseButtonDown(int button) { return GetKeyDown(KeyCode.Mouse0 + button); }
		public static bool GetMouseButtonUp(int button) { return GetKeyUp(KeyCode.Mouse0 + button); }

		internal static void SetButton(int button, bool down) { SetKey(KeyCode.Mouse0 + button, down); }

		internal static void SetKey(KeyCode key, bool down)
		{
			if (down && s_Held.Add(key))
			{
				s_PressedSince.Add(key);
			}
			else if (!down && s_Held.Remove(key))
			{
				s_ReleasedSince.Add(key);
			}
		}

		// Changes fed since the last frame become this frame's down/up edges.
		internal static void NewFrame()
		{
			s_Down.Clear();
			s_Up.Clear();
			s_Down.UnionWith(s_PressedSince);
			s_Up.UnionWith(s_ReleasedSince);
			s_PressedSince.Clear();
			s_ReleasedSince.Clear();
		}

		internal static void Reset()
		{
			s_Held.Clear();
			s_PressedSince.Clear();
			s_ReleasedSince.Clear();
			s_Down.Clear();
			s_Up.Clear();
			s_Touches = new Touch[0];
			s_MousePosition = Vector3.zero;
		}
	}
}
