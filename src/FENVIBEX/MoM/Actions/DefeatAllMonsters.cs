namespace FENVIBEX.MoM.Actions
{
	using System.Collections;
	using System.Collections.Generic;

	using HutongGames.PlayMaker;

	using UnityEngine;

	using FENVIBEX.Common;
	using FENVIBEX.MoM;

	[ActionCategory("Mansions of Madness")]
	public class DefeatAllMonsters : FsmStateAction
	{
		public override void OnEnter()
		{
			if(Manager<MoM_NodeMonster>.Count > 0)
			{
				// Each removal waits for the monster's death sequence, so the work runs as a
				// coroutine and Finish comes at the end.
				Fsm.Owner.StartCoroutine(CoroutineDefeatAllMonsters());
			}
			else
			{
				Finish();
			}
		}

		private IEnumerator CoroutineDefeatAllMonsters()
		{
			while(Manager<MoM_NodeMonster>.Count > 0)
			{	
				// The loop relies on RemoveItem lowering Count, so index 0 is taken on every pass.
				MoM_NodeMonster curMonster = Manager<MoM_NodeMonster>.GetItemAtIndex(0);

				// This should trigger the death of the monster; a destroyed one is only taken out
				Manager<MoM_NodeMonster>.RemoveItem(curMonster);

				if(curMonster != null)
				{
					// Wait for the monster to fully finish the death sequence
					while(curMonster != null && curMonster.IsExecutingDeathSequence)
					{
						yield return null;
					}
				}
			}

			Finish();
		}
	}
}
