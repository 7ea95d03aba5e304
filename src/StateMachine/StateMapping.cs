/*
 * Holds one state's enter, exit and per-frame callbacks, each defaulting to the engine's no-op so
 * any left unset can still be called.
 */
using System;
using System.Collections;
namespace StateMachine
{
	public class StateMapping 
	{
		public Enum state;
		public Func<IEnumerator> Enter = StateMachineEngine.DoNothingCoroutine;
		public Func<IEnumerator> Exit = StateMachineEngine.DoNothingCoroutine;
		public Action Update = StateMachineEngine.DoNothing;
		public Action LateUpdate = StateMachineEngine.DoNothing;
		public Action FixedUpdate = StateMachineEngine.DoNothing;


	    public StateMapping(Enum state)
		{
			this.state = state;
		}
	}
}
