/*
 * Calls Finish and then stops the whole owning FSM, so the Mythos event's logic does not go on
 * past this state. When there is no FSM, the action only finishes.
 */
using UnityEngine;
using HutongGames.PlayMaker;

namespace FENVIBEX.MoM.Actions
{
	[ActionCategory("Mansions of Madness")]
	[Tooltip("Finish this Mythos Event. This action is required in order to proceed to the next Mythos event.")]
	[Note("Finish this Mythos Event. This action is required in order to proceed to the next Mythos event.")]
	public class FinishMythosEvent : FsmStateAction
	{
		public const string Description = "Finish this Mythos Event. This action is required in order to proceed to the next Mythos event.";
		public override void OnEnter() 
		{
			Finish ();
			if(Fsm != null) 
			{
				Fsm.Stop();
			}
		}
	}
}
