// Stand-in for PlayMaker's FsmState and FsmTransition (HutongGames.PlayMaker): a state's actions and its event transitions.
using System;

namespace HutongGames.PlayMaker
{
	[Serializable]
	public class FsmTransition
	{
		public FsmEvent fsmEvent;
		public string toState;

		public FsmEvent FsmEvent
		{
			get { return fsmEvent; }
			set { fsmEvent = value; }
		}

		public string EventName
		{
			get { return fsmEvent == null ? null : fsmEvent.Name; }
		}

		public string ToState
		{
			get { return toState; }
			set { toState = value; }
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
			set { name = value; }
		}

		public FsmStateAction[] Actions
		{
			get { return actions; }
			set { actions = value; }
		}

		public FsmTransition[] Transitions
		{
			get { return transitions; }
			set { transitions = value; }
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
