using UnityEngine;
using System.Collections;
using HutongGames.PlayMaker;
using FENVIBEX.Common;
using System.Collections.Generic;

namespace FENVIBEX.MoM.Actions
{

	[ActionCategory("Mansions of Madness - Templates")]
	public class DisplayMonsterActivations : FENVIBEX.Common.Actions.RunFSM
	{
		/// <summary>
		/// With no FSM to run, or no MonoBehaviour on the owner, the action finishes at once.
		/// Otherwise the coroutine finishes it.
		/// </summary>
		public override void OnEnter() 
		{
			if(runFsm == null)
			{
				FinishAction();
				return;
			}

			// Set so that the OnEnable call below starts the template again for each monster in
			// turn.
			runFsm.RestartOnEnable = true;

			if(Owner != null) 
			{
				MonoBehaviour behaviour = Owner.GetComponent<MonoBehaviour>();
				if(behaviour != null) 
				{
					behaviour.StartCoroutine(CoroutineDisplayMonsterActivations());
				}
				else
				{
					FinishAction();
				}
			}
		}

		private IEnumerator CoroutineDisplayMonsterActivations()
		{
			IEnumerable<MoM_NodeMonster> monsters = 
				Manager<MoM_NodeMonster>.FindItems ((MoM_NodeMonster monster) => { return monster != null; });

			if(monsters != null)
			{
				WaitForSeconds delayWaitForTemplateReset = new WaitForSeconds(0.1f);

				// Restored once every monster has been processed, because each activation leaves
				// the menu locked.
				bool wasMenuLocked = MoM_MenuViewManager<MoM_NodeMonster>.IsLocked;
	
				//Loop through each monster and activate their template FSM (fsmTemplateControl), waiting for it to finish
				foreach(MoM_NodeMonster monster in monsters)
				{
					// Cooldown drops for every monster on each pass. A monster acts only at zero
					// or below. Example: a cooldown of 2 skips two passes and acts on the third.
					if(monster.Cooldown <= 0 && monster.IgnoreNormalActivation == false)
					{
						fsmTemplateControl.UpdateValues();
						fsmTemplateControl.ApplyOverrides(runFsm);
	
						FsmObject monsterVariable = runFsm.Variables.FindFsmObject("NodeMonster");
						if(monsterVariable != null)
						{
							monsterVariable.ObjectType = typeof(MoM_NodeMonster);
							monsterVariable.Value = monster;
						}
	
						runFsm.OnEnable ();

						if(!runFsm.Started) 
						{
							runFsm.Start();
						}

						// Stops waiting early when the monster dies or is queued for death, not
						// only when the template finishes.
						while(monster != null && 
							monster.IsDead == false && 
							runFsm.Finished == false && 
							MoM_MonsterManager.IsMonsterQueuedForDeath(monster) == false) 
						{
							yield return null;
						}

						//Lock menu after a monster finishes an activation. This is so that any objects in the scene
						//will not be menu driven, restricting players from clicking into the scene menu in between Monster Phase Actions.
						MoM_MenuViewManager<MoM_NodeMonster>.IsLocked = true;
	
						runFsm.Stop();
	
						// A short pause before the same FSM is reused for the next monster.
						yield return delayWaitForTemplateReset;
					}

					monster.Cooldown--;
				}

				MoM_MenuViewManager<MoM_NodeMonster>.IsLocked = wasMenuLocked;
			}

			FinishAction();
		}
		
		protected override void CheckIfFinished() 
		{
			//override to disable error message by AC
		}
		
		/// <summary>
		/// Sends finishEvent and then finishes the action.
		/// </summary>
		private void FinishAction() 
		{
			Fsm.Event(finishEvent);
			Finish();
		}
	}
}
