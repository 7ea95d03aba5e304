// Stand-in for the engine's Debug (UnityEngine): log lines to the console.
using System;

namespace UnityEngine
{
	public static class Debug
	{
		public static void Log(object message) { Console.Out.WriteLine(message); }
		public static void LogWarning(object message) { Console.Out.WriteLine("[Warning] " + message); }
		public static void LogWarningFormat(string format, params object[] args) { LogWarning(string.Format(format, args)); }
		public static void LogError(object message) { Console.Out.WriteLine("[Error] " + message); }
		public static void LogErrorFormat(string format, params object[] args) { LogError(string.Format(format, args)); }

		public static void LogException(Exception exception)
		{
			// The exception is also kept in Host.Exceptions, while Unity only logs it.
			Host.Exceptions.Add(exception);
			Console.Out.WriteLine("[Error] " + exception);
		}
	}
}
