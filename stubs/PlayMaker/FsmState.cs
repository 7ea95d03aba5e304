// Stand-in for PlayMaker's FsmState and FsmTransition (HutongGames.PlayMaker): a state's actions and its event transitions.
using System;

namespace HutongGames.PlayMaker
{
	[Serializable]
	public class FsmTransition
	{
		public FsmEvent fsmEvent;
		public string toState;

		public string EventName
		{
			get { return fsmEvent == null ? null : fsmEvent.Name; }
		}

		public string ToState
		{
			get { return toState; }
		}
	}

	[Serializable]
	public class FsmState
	{
		public string name;
		public FsmStateAction[] actions = new FsmStateAction[0];
		public FsmTransition[] transitions = new FsmTransition[0];

		[NonSerialized]
		private Fsm _fsm;

		public string Name
		{
			get { return name; }
		}

		public FsmStateAction[] Actions
		{
			get { return actions; }
		}

		public FsmTransition[] Transitions
		{
			get { return transitions; }
		}

		public Fsm Fsm
		{
			get { return _fsm; }
			internal set { _fsm = value; }
		}

		public override string ToString()
		{
			return name;
		}
	}
}
