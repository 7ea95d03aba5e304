// Stand-in for PlayMaker's Fsm (HutongGames.PlayMaker): the state machine runtime (states, actions, transitions, variables).
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace HutongGames.PlayMaker
{
	// Rules of this runtime:
	// - Start enters StartState (or the first state); Stop exits the active state, leaves no active state,
	//   and sets Started = false, Finished = true.
	// - Entering a state calls OnEnter on its enabled actions in order; a transition made by one of them
	//   ends the entry (later actions are not entered). Each frame, Update calls OnUpdate on the active,
	//   unfinished actions.
	// - When every enabled action of the active state has called Finish, the state sends FINISHED once;
	//   if nothing takes it and the state has no transitions of its own, the FSM is Finished (it keeps
	//   that ActiveState). A Finish called outside OnEnter/OnUpdate is noticed on the next Update.
	// - Event/ProcessEvent take the active state's transition for the event, else a global transition;
	//   an FSM that is not started, or is finished, ignores events.
	// - Action fields of variable types that are null are filled as the engine's serializer would, and
	//   fields with useVariable + name are replaced by the FSM's variable of that name (or the global).
	[Serializable]
	public class Fsm
	{
		private const int MaxTransitionDepth = 1000;

		public string name = "FSM";
		public string startState;
		public FsmState[] states = new FsmState[0];
		public FsmTransition[] globalTransitions = new FsmTransition[0];
		public FsmVariables variables = new FsmVariables();
		public bool restartOnEnable;

		[NonSerialized]
		private MonoBehaviour _owner;
		// Set up FSM instances (kept outside the object, so an engine copy of a live FSM is not set up).
		private static readonly System.Runtime.CompilerServices.ConditionalWeakTable<Fsm, object> s_initialized = new System.Runtime.CompilerServices.ConditionalWeakTable<Fsm, object>();

		[NonSerialized]
		private bool _started;
		[NonSerialized]
		private bool _finished;
		[NonSerialized]
		private bool _exiting;
		[NonSerialized]
		private bool _finishedSent;
		[NonSerialized]
		private FsmState _activeState;
		[NonSerialized]
		private int _stateSerial;
		[NonSerialized]
		private int _depth;
		[NonSerialized]
		private List<Fsm> _subFsms;

		public string Name
		{
			get { return name; }
			set { name = value; }
		}

		public string StartState
		{
			get { return startState; }
			set { startState = value; }
		}

		public FsmState[] States
		{
			get { return states; }
		}

		public FsmVariables Variables
		{
			get { return variables; }
		}

		public bool RestartOnEnable
		{
			get { return restartOnEnable; }
			set { restartOnEnable = value; }
		}

		// The component running this FSM (also for sub-FSMs); used to run coroutines.
		public MonoBehaviour Owner
		{
			get { return _owner; }
		}

		public GameObject GameObject
		{
			get { return _owner != null ? _owner.gameObject : null; }
		}

		public FsmState ActiveState
		{
			get { return _activeState; }
		}

		public string ActiveStateName
		{
			get { return _activeState != null ? _activeState.Name : ""; }
		}

		public bool Started
		{
			get { return _started; }
		}

		public bool Finished
		{
			get { return _finished; }
		}

		public bool Initialized
		{
			get { object marker; return s_initialized.TryGetValue(this, out marker); }
		}

		public FsmState GetState(string stateName)
		{
			if (states == null || stateName == null)
			{
				return null;
			}
			for (int i = 0; i < states.Length; i++)
			{
				if (states[i] != null && states[i].Name == stateName)
				{
					return states[i];
				}
			}
			return null;
		}

		public GameObject GetOwnerDefaultTarget(FsmOwnerDefault ownerDefault)
		{
			if (ownerDefault == null || ownerDefault.OwnerOption == OwnerDefaultOption.UseOwner)
			{
				return GameObject;
			}
			return ownerDefault.GameObject != null ? ownerDefault.GameObject.Value : null;
		}

		// Sets the owner and prepares the states and actions once (binding, variables, Awake).
		public void Init(MonoBehaviour owner)
		{
			_owner = owner;
			if (Initialized)
			{
				return;
			}
			s_initialized.Add(this, s_initialized);

			if (variables == null)
			{
				variables = new FsmVariables();
			}
			variables.MarkAsVariables();
			if (states == null)
			{
				states = new FsmState[0];
			}

			foreach (FsmState state in states)
			{
				if (state == null)
				{
					continue;
				}
				state.Fsm = this;
				if (state.actions == null)
				{
					state.actions = new FsmStateAction[0];
				}
				foreach (FsmStateAction action in state.actions)
				{
					if (action != null)
					{
						action.Bind(this, state);
						PrepareFields(action, 0);
					}
				}
			}

			foreach (FsmState state in states)
			{
				if (state == null)
				{
					continue;
				}
				foreach (FsmStateAction action in state.actions)
				{
					if (action == null)
					{
						continue;
					}
					action.Awake();
				}
			}
		}

		// A copy of the template's FSM run by an action of this FSM, on the same owner.
		public Fsm CreateSubFsm(FsmTemplateControl templateControl)
		{
			if (templateControl == null || templateControl.fsmTemplate == null || templateControl.fsmTemplate.fsm == null)
			{
				return null;
			}
			Fsm sub = FsmCopier.Copy(templateControl.fsmTemplate.fsm);
			if (_subFsms == null)
			{
				_subFsms = new List<Fsm>();
			}
			_subFsms.Add(sub);
			sub.Init(_owner);
			return sub;
		}

		// Enters the start state (after leaving the active one, when running).
		public void Start()
		{
			if (!Initialized)
			{
				Init(_owner);
			}
			if (_activeState != null)
			{
				ExitState();
				_activeState = null;
			}

			_started = true;
			_finished = false;

			FsmState first = GetState(startState);
			if (first == null && states.Length > 0)
			{
				first = states[0];
			}
			if (first == null)
			{
				_finished = true;
				return;
			}
			EnterState(first);
		}

		public void Stop()
		{
			if (_activeState != null)
			{
				ExitState();
				_activeState = null;
			}
			_started = false;
			_finished = true;
			if (_subFsms != null)
			{
				foreach (Fsm sub in _subFsms)
				{
					sub.Stop();
				}
			}
		}

		// Restarts the FSM when RestartOnEnable is set (the owner became enabled again).
		public void OnEnable()
		{
			if (restartOnEnable)
			{
				Start();
			}
		}

		// One frame: OnUpdate of the active state's unfinished actions, then the FINISHED check.
		public void Update()
		{
			if (!_started || _finished || _activeState == null)
			{
				return;
			}
			FsmState state = _activeState;
			int serial = _stateSerial;
			foreach (FsmStateAction action in state.actions)
			{
				if (action == null || !action.Enabled || !action.Active || action.Finished)
				{
					continue;
				}
				action.OnUpdate();
				if (serial != _stateSerial || !_started)
				{
					return;
				}
			}
			CheckStateFinished();
		}

		public void Event(string eventName)
		{
			Event(FsmEvent.GetFsmEvent(eventName));
		}

		public void Event(FsmEvent fsmEvent)
		{
			ProcessEvent(fsmEvent);
		}

		// Takes the transition for the event; returns whether one was taken.
		public bool ProcessEvent(FsmEvent fsmEvent)
		{
			if (fsmEvent == null || string.IsNullOrEmpty(fsmEvent.Name))
			{
				return false;
			}
			if (!_started || _finished || _activeState == null || _exiting)
			{
				return false;
			}
			FsmTransition transition = FindTransition(_activeState, fsmEvent.Name);
			if (transition == null)
			{
				return false;
			}
			FsmState target = GetState(transition.ToState);
			if (target == null)
			{
				UnityEngine.Debug.LogError(string.Format("PlayMaker: {0}: no state named {1} (event {2})", name, transition.ToState, fsmEvent.Name));
				return false;
			}
			ExitState();
			EnterState(target);
			return true;
		}

		private FsmTransition FindTransition(FsmState state, string eventName)
		{
			FsmTransition t = FindIn(state.transitions, eventName);
			return t ?? FindIn(globalTransitions, eventName);
		}

		private static FsmTransition FindIn(FsmTransition[] transitions, string eventName)
		{
			if (transitions == null)
			{
				return null;
			}
			foreach (FsmTransition t in transitions)
			{
				if (t != null && t.EventName == eventName)
				{
					return t;
				}
			}
			return null;
		}

		private void EnterState(FsmState state)
		{
			if (_depth >= MaxTransitionDepth)
			{
				UnityEngine.Debug.LogError(string.Format("PlayMaker: {0}: too many transitions in one go, stopping at {1}", name, state.Name));
				Stop();
				return;
			}
			_depth++;
			try
			{
				_activeState = state;
				_finishedSent = false;
				int serial = ++_stateSerial;
				foreach (FsmStateAction action in state.actions)
				{
					if (action != null && action.Enabled)
					{
						action.BeginEnter();
					}
				}
				foreach (FsmStateAction action in state.actions)
				{
					if (action == null || !action.Enabled)
					{
						continue;
					}
					action.OnEnter();
					if (serial != _stateSerial || !_started)
					{
						return;
					}
				}
				CheckStateFinished();
			}
			finally
			{
				_depth--;
			}
		}

		private void ExitState()
		{
			FsmState state = _activeState;
			_stateSerial++;
			if (state == null)
			{
				return;
			}
			_exiting = true;
			try
			{
				foreach (FsmStateAction action in state.actions)
				{
					if (action != null && action.Active)
					{
						action.EndActive();
						action.OnExit();
					}
				}
			}
			finally
			{
				_exiting = false;
			}
		}

		private void CheckStateFinished()
		{
			if (_finishedSent || _activeState == null)
			{
				return;
			}
			foreach (FsmStateAction action in _activeState.actions)
			{
				if (action != null && action.Enabled && !action.Finished)
				{
					return;
				}
			}
			_finishedSent = true;
			if (ProcessEvent(FsmEvent.Finished))
			{
				return;
			}
			if (_activeState.transitions == null || _activeState.transitions.Length == 0)
			{
				_finished = true;
			}
		}

		// Fills null variable fields and binds named ones, through nested serialized classes and arrays.
		private void PrepareFields(object target, int depth)
		{
			if (target == null || depth > 8)
			{
				return;
			}
			for (Type t = target.GetType(); t != null && t != typeof(object); t = t.BaseType)
			{
				foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (!FsmCopier.IsSerialized(field))
					{
						continue;
					}
					Type ft = field.FieldType;
					object value = field.GetValue(target);
					if (typeof(NamedVariable).IsAssignableFrom(ft))
					{
						field.SetValue(target, PrepareVariable((NamedVariable)value, ft, field));
					}
					else if (ft == typeof(FsmOwnerDefault))
					{
						if (value == null)
						{
							value = new FsmOwnerDefault();
							field.SetValue(target, value);
						}
						PrepareFields(value, depth + 1);
					}
					else if (ft.IsArray && value != null)
					{
						Array array = (Array)value;
						Type et = ft.GetElementType();
						for (int i = 0; i < array.Length; i++)
						{
							object element = array.GetValue(i);
							if (typeof(NamedVariable).IsAssignableFrom(et))
							{
								array.SetValue(PrepareVariable((NamedVariable)element, et, null), i);
							}
							else if (IsWalkable(et))
							{
								PrepareFields(element, depth + 1);
							}
						}
					}
					else if (value is System.Collections.IList && ft.IsGenericType)
					{
						System.Collections.IList list = (System.Collections.IList)value;
						Type et = ft.GetGenericArguments()[0];
						for (int i = 0; i < list.Count; i++)
						{
							if (typeof(NamedVariable).IsAssignableFrom(et))
							{
								list[i] = PrepareVariable((NamedVariable)list[i], et, null);
							}
							else if (IsWalkable(et))
							{
								PrepareFields(list[i], depth + 1);
							}
						}
					}
					else if (value != null && IsWalkable(ft))
					{
						PrepareFields(value, depth + 1);
					}
				}
			}
		}

		private NamedVariable PrepareVariable(NamedVariable v, Type declared, FieldInfo field)
		{
			if (v == null)
			{
				if (declared.IsAbstract)
				{
					return null;
				}
				v = (NamedVariable)Activator.CreateInstance(declared);
				UIHintAttribute hint = field != null ? field.GetCustomAttribute<UIHintAttribute>() : null;
				v.UseVariable = hint != null && hint.Hint == UIHint.Variable;
				return v;
			}
			if (!v.UseVariable || string.IsNullOrEmpty(v.Name))
			{
				return v;
			}
			NamedVariable bound = variables.FindLike(v);
			if (bound == null)
			{
				bound = PlayMakerGlobals.Instance.Variables.FindLike(v);
			}
			if (bound == null)
			{
				UnityEngine.Debug.LogWarning(string.Format("PlayMaker: {0}: no {1} variable named {2}", name, v.GetType().Name, v.Name));
				return v;
			}
			return bound;
		}

		private static bool IsWalkable(Type t)
		{
			return t.IsClass && t != typeof(string) && !typeof(UnityEngine.Object).IsAssignableFrom(t)
				&& !typeof(Delegate).IsAssignableFrom(t) && t != typeof(FsmEvent) && t != typeof(Fsm)
				&& !typeof(FsmStateAction).IsAssignableFrom(t) && t.IsDefined(typeof(SerializableAttribute), false);
		}

		public override string ToString()
		{
			return name;
		}
	}
}
