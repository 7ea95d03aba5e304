// Stand-in for the engine's Time and Random (UnityEngine): frame time advanced by the host's loop, seeded random numbers.
using System;

namespace UnityEngine
{
	public static class Time
	{
		internal static float s_Unscaled;

		public static float time { get { return Engine.s_Time; } }
		public static float deltaTime { get { return Host.FrameStep * timeScale; } }
		public static float unscaledDeltaTime { get { return Host.FrameStep; } }
		public static float realtimeSinceStartup { get { return s_Unscaled; } }
		public static float timeScale { get; set; } = 1f;
	}

	public static class Random
	{
		static System.Random s_Random = new System.Random();
		static int s_Seed;

		public static int seed
		{
			get { return s_Seed; }
			set { InitState(value); }
		}

		public static void InitState(int seed)
		{
			s_Seed = seed;
			s_Random = new System.Random(seed);
		}

		public static float value { get { return (float)s_Random.NextDouble(); } }

		// The upper bound is excluded for ints (min when max <= min).
		public static int Range(int min, int max) { return max <= min ? min : s_Random.Next(min, max); }

		public static float Range(float min, float max) { return min + (float)s_Random.NextDouble() * (max - min); }
	}
}
