/*
 * Asks GameController to end the current phase, passing true, then finishes right away without
 * waiting.
 */
using UnityEngine;
using HutongGames.PlayMaker;

namespace FENVIBEX.MoM.Actions
{
	[ActionCategory("Mansions of Madness")]
	public class ForceEndCurrentPhase : FsmStateAction
	{
		public override void OnEnter()
		{ 
			GameController.EndCurrentPhase(true);
			
			Finish ();
		}
	}
}
