using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace StateMachine
{
	/// <summary>
	/// Runs the states of the StateMachineBehaviour on the same object. Each value of the owner's
	/// state enum gets a StateMapping whose handlers are the owner's methods named after it, e.g.
	/// Idle_Enter, Idle_Exit (void, or IEnumerator to run as a coroutine), Idle_Update,
	/// Idle_LateUpdate and Idle_FixedUpdate (void, no parameters).
	/// </summary>
	public class StateMachineEngine : MonoBehaviour
	{
		private Dictionary<Enum, StateMapping> _stateLookup;
		private StateMapping _currentState;
		private Coroutine _enterRoutine;

		public static void DoNothing()
		{
		}

		public static IEnumerator DoNothingCoroutine()
		{
			yield break;
		}

		public void Initialize<T>(StateMachineBehaviour owner)
		{
			Type stateType = typeof(T);
			if (!stateType.IsEnum)
			{
				throw new ArgumentException("The state type must be an enum: " + stateType.Name);
			}

			_stateLookup = new Dictionary<Enum, StateMapping>();
			_currentState = null;
			foreach (Enum state in Enum.GetValues(stateType))
			{
				if (!_stateLookup.ContainsKey(state))
				{
					_stateLookup.Add(state, new StateMapping(state));
				}
			}

			// Private handlers of base classes are bound too: the classes are bound from the top down,
			// so a handler declared lower down wins.
			List<Type> types = new List<Type>();
			for (Type type = owner.GetType(); type != null && type != typeof(StateMachineBehaviour); type = type.BaseType)
			{
				types.Insert(0, type);
			}
			foreach (Type type in types)
			{
				foreach (MethodInfo method in type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					BindHandler(owner, stateType, method);
				}
			}
		}

		public void ChangeState(Enum newState)
		{
			if (_stateLookup == null)
			{
				throw new InvalidOperationException("StateMachineEngine.Initialize must be called before ChangeState");
			}

			StateMapping nextState;
			if (newState == null || !_stateLookup.TryGetValue(newState, out nextState))
			{
				throw new ArgumentException("Unknown state: " + newState);
			}

			if (_currentState != null)
			{
				// Leaving a state also ends whatever its enter coroutine still had to do.
				if (_enterRoutine != null)
				{
					StopCoroutine(_enterRoutine);
					_enterRoutine = null;
				}
				RunHandler(_currentState.Exit);
			}

			_currentState = nextState;
			_enterRoutine = RunHandler(_currentState.Enter);
		}

		public Enum GetState()
		{
			return _currentState != null ? _currentState.state : null;
		}

		private void Update()
		{
			if (_currentState != null)
			{
				_currentState.Update();
			}
		}

		private void LateUpdate()
		{
			if (_currentState != null)
			{
				_currentState.LateUpdate();
			}
		}

		private void FixedUpdate()
		{
			if (_currentState != null)
			{
				_currentState.FixedUpdate();
			}
		}

		private Coroutine RunHandler(Func<IEnumerator> handler)
		{
			IEnumerator routine = handler();
			return routine != null ? StartCoroutine(routine) : null;
		}

		private void BindHandler(StateMachineBehaviour owner, Type stateType, MethodInfo method)
		{
			int split = method.Name.LastIndexOf('_');
			if (split <= 0 || method.GetParameters().Length != 0 || method.IsGenericMethodDefinition)
			{
				return;
			}

			string stateName = method.Name.Substring(0, split);
			string handlerName = method.Name.Substring(split + 1);
			if (Array.IndexOf(Enum.GetNames(stateType), stateName) < 0)
			{
				return;
			}

			StateMapping mapping = _stateLookup[(Enum)Enum.Parse(stateType, stateName)];
			bool isCoroutine = method.ReturnType == typeof(IEnumerator);
			bool isVoid = method.ReturnType == typeof(void);
			switch (handlerName)
			{
				case "Enter":
					if (isCoroutine || isVoid)
					{
						mapping.Enter = CreateCoroutineHandler(owner, method, isCoroutine);
					}
					break;
				case "Exit":
					if (isCoroutine || isVoid)
					{
						mapping.Exit = CreateCoroutineHandler(owner, method, isCoroutine);
					}
					break;
				case "Update":
					if (isVoid)
					{
						mapping.Update = (Action)Delegate.CreateDelegate(typeof(Action), owner, method);
					}
					break;
				case "LateUpdate":
					if (isVoid)
					{
						mapping.LateUpdate = (Action)Delegate.CreateDelegate(typeof(Action), owner, method);
					}
					break;
				case "FixedUpdate":
					if (isVoid)
					{
						mapping.FixedUpdate = (Action)Delegate.CreateDelegate(typeof(Action), owner, method);
					}
					break;
			}
		}

		private static Func<IEnumerator> CreateCoroutineHandler(StateMachineBehaviour owner, MethodInfo method, bool isCoroutine)
		{
			if (isCoroutine)
			{
				return (Func<IEnumerator>)Delegate.CreateDelegate(typeof(Func<IEnumerator>), owner, method);
			}

			// A plain handler runs at once and leaves nothing to run as a coroutine.
			Action action = (Action)Delegate.CreateDelegate(typeof(Action), owner, method);
			return () =>
			{
				action();
				return null;
			};
		}
	}
}
