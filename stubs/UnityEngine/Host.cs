// Stand-in for the engine's outside (UnityEngine): the host's controls for the start and the tests (frames, scenes, input, data path).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Host
	{
		public const float FrameStep = 0.05f;

		// Called with a scene name when the engine loads a scene; the start creates that scene's objects.
		public static Action<string> SceneBuilder;

		// Called with a Resources path when a GameObject is asked for and no file exists there (prefabs built in code).
		public static Func<string, GameObject> PrefabLoader;

		public static readonly List<string> OpenedUrls = new List<string>();
		public static readonly List<(string name, Dictionary<string, object> data)> AnalyticsEvents = new List<(string, Dictionary<string, object>)>();
		public static readonly List<Exception> Exceptions = new List<Exception>();

		public static void Step() { Engine.Step(); }

		public static void RunFrames(int n)
		{
			for (int i = 0; i < n; i++)
			{
				Engine.Step();
			}
		}

		public static bool RunUntil(Func<bool> condition, int maxFrames = 20000)
		{
			for (int i = 0; i < maxFrames; i++)
			{
				if (condition())
				{
					return true;
				}
				Engine.Step();
			}
			return condition();
		}

		// A GameObject outside every scene, as a prefab asset: no messages, not found, not unloaded; Instantiate gives live copies.
		public static GameObject NewPrefab(string name) { return new GameObject(name, true); }

		public static void Reset()
		{
			Engine.Reset();
			OpenedUrls.Clear();
			AnalyticsEvents.Clear();
			Exceptions.Clear();
		}

		public static void SetDataPath(string path)
		{
			Application.s_PersistentDataPath = path;
			PlayerPrefs.Reload();
		}

		public static void SetMousePosition(Vector3 position) { Input.s_MousePosition = position; }

		public static void SetMouseButton(int button, bool down) { Input.SetButton(button, down); }
	}
}
