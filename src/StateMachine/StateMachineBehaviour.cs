/*
 * Base class for Unity components that forward state queries and changes to a StateMachineEngine
 * on the same GameObject, which is found on first use and then cached.
 */
using UnityEngine;
using System;

namespace StateMachine
{
	[RequireComponent(typeof(StateMachineEngine))]
	public class StateMachineBehaviour : MonoBehaviour 
	{
		StateMachineEngine _stateMachine;
	    /// <summary>
	    /// The engine is looked up on first access and cached, and an exception is thrown if the
	    /// GameObject has no StateMachineEngine.
	    /// </summary>
	    public StateMachineEngine stateMachine
		{
			get
			{
				if(_stateMachine == null)
				{
					_stateMachine = GetComponent<StateMachineEngine>();
				}
                if (_stateMachine == null)
                {
                    throw new System.Exception("Please make sure StateMachineEngine is also present on any StateMachineBehaviour objects");
                }
                return _stateMachine;
			}
		}

		public Enum GetState ()
		{
			return stateMachine.GetState();
		}
		
		protected void Initialize<T> ()
		{ 
			// Passes this behaviour to the engine so it is bound to the component that initialized
			// it.
			stateMachine.Initialize<T> (this);
		}
		
		protected void ChangeState (Enum newState)
		{
			stateMachine.ChangeState (newState);
		}
	}
}
