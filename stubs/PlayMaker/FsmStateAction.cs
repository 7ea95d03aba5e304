// Stand-in for PlayMaker's FsmStateAction (HutongGames.PlayMaker): base of actions run by a state (enter, update until finished, exit).
using System;
using UnityEngine;

namespace HutongGames.PlayMaker
{
	[Serializable]
	public abstract class FsmStateAction
	{
		public bool enabled = true;

		[NonSerialized]
		private Fsm _fsm;
		[NonSerialized]
		private FsmState _state;
		[NonSerialized]
		private bool _finished;
		[NonSerialized]
		private bool _active;

		public Fsm Fsm
		{
			get { return _fsm; }
		}

		public FsmState State
		{
			get { return _state; }
		}

		// The GameObject of the FSM's owner.
		public GameObject Owner
		{
			get { return _fsm == null ? null : _fsm.GameObject; }
		}

		public bool Enabled
		{
			get { return enabled; }
		}

		public bool Finished
		{
			get { return _finished; }
		}

		// True between OnEnter and the state's exit.
		public bool Active
		{
			get { return _active; }
		}

		// Editor-time defaults; never called while the game runs.
		public virtual void Reset()
		{
		}

		// Called once when the FSM is set up, before any state is entered.
		public virtual void Awake()
		{
		}

		public virtual void OnEnter()
		{
		}

		// Called every frame while the state is active and this action has not finished.
		public virtual void OnUpdate()
		{
		}

		public virtual void OnExit()
		{
		}

		// A problem with the action's settings, or null.
		public virtual string ErrorCheck()
		{
			return null;
		}

		// Marks the action done; when all of a state's actions are done the state sends FINISHED
		// (after the OnEnter loop, or on the FSM's next Update).
		public void Finish()
		{
			_finished = true;
		}

		internal void Bind(Fsm fsm, FsmState state)
		{
			_fsm = fsm;
			_state = state;
		}

		internal void BeginEnter()
		{
			_finished = false;
			_active = true;
		}

		internal void EndActive()
		{
			_active = false;
		}
	}
}
