/*
 * Runs a monster's cached attack FSM as a coroutine and finishes once that FSM finishes. The
 * monster is read from an FsmObject variable and kept in _monsterNode between OnEnter and the
 * coroutine. An attack FSM that is already finished is started again and given one frame before it
 * receives MONSTER/ATTACK/START. The coroutine then polls each frame until the attack FSM reports
 * finished, and it also finishes at once when the model has no cached attack FSM.
 */
using UnityEngine;
using System.Collections;
using HutongGames.PlayMaker;

namespace FENVIBEX.MoM.Actions
{
	[ActionCategory("Mansions of Madness - Templates")]
	public class DisplayMonsterMovementSequence : FsmStateAction
	{
		public FsmObject Monster;
		
		[Tooltip("Event to send when the FSM has finished (usually because it ran a Finish FSM action).")]
		public FsmEvent finishEvent;
		
		private MoM_NodeMonster _monsterNode;

		public override void Reset() 
		{
			base.Reset();
			_monsterNode = null;
		}

		
		/// <summary>
		/// A Monster variable that is null or holds no monster finishes the action without running
		/// an attack sequence.
		/// </summary>
		public override void OnEnter() 
		{
			_monsterNode = Monster != null ? Monster.Value as MoM_NodeMonster : null;
			if(_monsterNode != null) 
			{
				Fsm.Owner.StartCoroutine(CoroutineDisplayMonsterMovementSequence());
			}
			else
			{
				FinishAction();
			}
		}

		private IEnumerator CoroutineDisplayMonsterMovementSequence()
		{
			PlayMakerFSM fsmComp = MoM_MonsterManager.GetCachedMonsterAttackFSM(_monsterNode.Model);
			
			if(fsmComp != null) 
			{
				if(fsmComp.Fsm.Finished)
				{
					fsmComp.Fsm.Start();
				}
				
				yield return null;
				
				fsmComp.SendEvent("MONSTER/ATTACK/START");
				
				while(!fsmComp.Fsm.Finished)
				{
					yield return null;
				}
			}
			
			FinishAction();
		}

		/// <summary>
		/// Sends finishEvent when one is set; only when it is unset does the action call Finish
		/// itself.
		/// </summary>
		private void FinishAction() 
		{
			if(finishEvent != null)
			{
				Fsm.Event(finishEvent);
			}
			else
			{
				base.Finish();
			}
		}
	}
}
