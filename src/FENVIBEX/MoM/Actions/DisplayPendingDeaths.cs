/*
 * Drains the monster manager's pending-death queue one monster at a time. Each dequeued monster is
 * removed from the monster Manager, and the coroutine waits frame by frame until its death
 * sequence ends before it dequeues the next. The action finishes when the queue returns null.
 */
using UnityEngine;
using System.Collections;
using HutongGames.PlayMaker;
using FENVIBEX.Common;

namespace FENVIBEX.MoM.Actions
{
	[ActionCategory("Mansions of Madness - Templates")]
	public class DisplayPendingDeaths : FsmStateAction
	{
		public override void OnEnter() 
		{ 
			if(Fsm.Owner != null) 
			{
				Fsm.Owner.StartCoroutine(CoroutineDisplayPendingDeaths());
			}
		}

		private IEnumerator CoroutineDisplayPendingDeaths()
		{
			MoM_NodeMonster monsterPendingDeath = MoM_MonsterManager.DequeuePendingDeath ();

			while(monsterPendingDeath != null)
			{
				Manager<MoM_NodeMonster>.RemoveItem(monsterPendingDeath);
				
				while(monsterPendingDeath.IsExecutingDeathSequence) 
				{
					yield return null;
				}

				monsterPendingDeath = MoM_MonsterManager.DequeuePendingDeath();
			}

			Finish();
		}
	}
}
