// Stand-in for the engine's Application and Screen (UnityEngine): paths, flags, recorded OpenURL, a fixed screen.
using System;
using System.IO;

namespace UnityEngine
{
	public static class Application
	{
		internal static string s_PersistentDataPath = DefaultDataPath();

		static string DefaultDataPath()
		{
			string env = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
			return string.IsNullOrEmpty(env) ? Path.Combine(AppContext.BaseDirectory, "PersistentData") : env;
		}

		public static string persistentDataPath
		{
			get
			{
				Directory.CreateDirectory(s_PersistentDataPath);
				return s_PersistentDataPath;
			}
		}

		public static string streamingAssetsPath { get { return Path.Combine(AppContext.BaseDirectory, "StreamingAssets"); } }
		/// <summary>
		/// These are fixed values, where Unity reports the real player state.
		/// </summary>
		public static bool isEditor { get { return false; } }
		public static bool isPlaying { get { return true; } }

		// Recorded and printed, never opened.
		public static void OpenURL(string url)
		{
			Host.OpenedUrls.Add(url);
			Console.Out.WriteLine("OpenURL: " + url);
		}
	}

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	public static class Screen
	{
		/// <summary>
		/// This is a fixed size, unlike Unity, which reports the actual window.
		/// </summary>
		public static int width { get; internal set; } = 1920;
		public static int height { get; internal set; } = 1080;
		public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
	}
}
