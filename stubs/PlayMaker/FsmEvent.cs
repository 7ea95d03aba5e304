// Stand-in for PlayMaker's FsmEvent (HutongGames.PlayMaker): a named event; one shared registry by name.
using System;
using System.Collections.Generic;

namespace HutongGames.PlayMaker
{
	[Serializable]
	public class FsmEvent
	{
		public const string FinishedName = "FINISHED";

		private static readonly Dictionary<string, FsmEvent> s_events = new Dictionary<string, FsmEvent>();

		public string name;

		public FsmEvent()
		{
		}

		public FsmEvent(string name)
		{
			this.name = name;
			if (!string.IsNullOrEmpty(name) && !s_events.ContainsKey(name))
			{
				s_events[name] = this;
			}
		}

		public string Name
		{
			get { return name; }
		}

		public static FsmEvent Finished
		{
			get { return GetFsmEvent(FinishedName); }
		}

		// Finds the event of that name, creating it on first use (an empty name gives null).
		public static FsmEvent GetFsmEvent(string name)
		{
			if (string.IsNullOrEmpty(name))
			{
				return null;
			}

			FsmEvent e;
			if (!s_events.TryGetValue(name, out e))
			{
				e = new FsmEvent(name);
			}
			return e;
		}

		public override string ToString()
		{
			return name;
		}
	}
}
