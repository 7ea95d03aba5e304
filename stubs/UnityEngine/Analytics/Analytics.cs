// Stand-in for the engine's Analytics (UnityEngine.Analytics): custom events recorded in Host.AnalyticsEvents and printed.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Analytics
{
	public enum AnalyticsResult
	{
		Ok
	}

	public static class Analytics
	{
		/// <summary>
		/// Records and prints instead of sending, and always gives Ok; Unity's call can report
		/// failure results.
		/// </summary>
		public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
		{
			Dictionary<string, object> data = eventData != null ? new Dictionary<string, object>(eventData) : new Dictionary<string, object>();
			Host.AnalyticsEvents.Add((customEventName, data));
			System.Console.Out.WriteLine("Analytics: " + customEventName + " {" + string.Join(", ", data.Select(kv => kv.Key + "=" + kv.Value)) + "}");
			return AnalyticsResult.Ok;
		}
	}
}
