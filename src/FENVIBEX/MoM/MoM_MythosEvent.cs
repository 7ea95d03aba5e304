using UnityEngine;
using HutongGames.PlayMaker;

namespace FENVIBEX.MoM
{
	//	New architecture: MythosEvent is now a MonoBehaviour placed in a separate scene. The graphical state machine
	//	will be the main driver for the Mythos Events, and they will generally contain FSMProxy / FSMBlackboard scripts
	//	that will easily allow us to build and reference unique monsters, investigators, locations, etc
	public class MoM_MythosEvent : MonoBehaviour
	{
		// Cache for the FSM. It must have an FSM component otherwise FSMEnabled tool won't activate the state machine.
		private PlayMakerFSM _fsm;
		
		// To allow only some events to block all the others once they are the active event
		public int Priority;

		// Some events block the others
		public bool BlocksMythosEvents;
		
		// Used to skip the event if encountering an error!
		[System.NonSerialized]
		public bool ErrorOccurred;
		/// <summary>
		/// Set together with ErrorOccurred by CheckForError.
		/// </summary>
		[System.NonSerialized]
		public string ErrorMessage;

		
		//	These need to be cached by the MythosEventCollector because the FSM is disabled
		//	after the all MythosEvents are collected by the MythosEventCollector.
		[HideInInspector]
		public MythosEventModel Model;

		#region Unity lifecycle
		private void Awake()
		{
			_fsm = GetComponent<PlayMakerFSM>();
		}

		// Cleanup
		private void OnDestroy()
		{
			Model = null;
			_fsm = null;
		}
		#endregion
		
		public bool IsRunning
		{
			get
			{
				// An event that hit an error counts as not running, so its caller can move past
				// it.
				if (ErrorOccurred) {
					return false;
				}
				if (_fsm == null) {
					return false;
				}
				Fsm fsm = _fsm.Fsm;
				if (fsm == null || !fsm.Started || fsm.Finished) {
					return false;
				}
				return true;
			}
		}
		
		public void ExecuteEvent()
		{
			if (_fsm != null)
			{
				// The error flag is cleared before every run, so an event that failed earlier can
				// be tried again.
				ErrorOccurred = false;
				_fsm.Fsm.Event(MoM_Globals.Event_Begin_Mythos);
			}
		}
		
		public void EndEvent()
		{
			if (_fsm != null && _fsm.Fsm != null)
			{
				_fsm.Fsm.Stop();
			}
		}
		
		// There are certain critical conditions that will cause the entire MythosEvent FSM
		// to just sort of "shut down" and no longer progress. According to the FSM, the state
		// will get stuck in that state with no more transitions that can fire. According to 
		// code however, the state machine will be finished and has to be started in order to
		// trigger the FSM again (the subsequent events actually would work though..).
		public void CheckForError()
		{
			// _fsm is not null-checked here, unlike ExecuteEvent and EndEvent.
			Fsm fsm = _fsm.Fsm;
			if (fsm == null) {
				return;
			}
			
			FsmState state = fsm.ActiveState;
			if (state == null) {
				return;
			}

			// A state with no transitions or with FINISH in its name is treated as stuck. The
			// match ignores case, so a state named Finished also counts.
			if (state.Transitions == null || state.Transitions.Length == 0 ||
			    state.Name.ToUpper().Contains("FINISH"))
			{
				// If this state has no more transitions (other than the default one),
				// then we assume this is a critical error and we must forcefully end
				// the Fsm.
				ErrorOccurred = true;
				ErrorMessage = string.Format("An error occurred. Skipping event... Fsm: {0}, ActiveState: {1}", _fsm.gameObject.name, state.Name);
			}
		}
	}
}
