/*
 * Runs the mythos phase as a coroutine. After a short delay it may spawn one random mythos event,
 * then executes each event the mythos manager hands out, one at a time. Before each event runs,
 * its threat cost is spent and an analytics event is recorded, and the coroutine waits each frame
 * until the event stops running. The static s_currentEvent holds the event in progress so that
 * DidErrorOccur can query it from elsewhere.
 */
using UnityEngine;
using HutongGames.PlayMaker;
using System.Collections;

namespace FENVIBEX.MoM.Actions
{
	[ActionCategory("Mansions of Madness - Templates")]
	public class ExecuteMythosEvents : FsmStateAction
	{
		private static MoM_MythosEvent s_currentEvent;

		public override void OnEnter()
		{ 
			if(Owner != null) { 
				Owner.GetComponent<MonoBehaviour>().StartCoroutine(CoroutineDisplayMythosEvents());
			}
		}

		private IEnumerator CoroutineDisplayMythosEvents()
		{
			yield return new WaitForSeconds(0.1f);
			
			MoM_MythosEvent mythosComp = null;
			
			if(MoM_MythosManager.CanAddMythosEvent())
			{
				MythosEventModel randMythos = MoM_MythosManager.GetRandomMythos();
				
				if(randMythos != null) 
				{
					// A spawned event gets its own GameObject carrying an FSM built from the
					// model's template and the MoM_MythosEvent component. Only this object is
					// destroyed after its event ends.
					GameObject eventObject = new GameObject(randMythos.Name);
					PlayMakerFSM fsmComp = eventObject.AddComponent<PlayMakerFSM>();
					mythosComp = eventObject.AddComponent<MoM_MythosEvent>();
					mythosComp.Model = randMythos;

					using(RuntimeFsmTemplate asset = randMythos.MythosEventLogic)
					{
						fsmComp.SetFsmTemplate(asset.Asset);
					}

					fsmComp.Fsm.Start();
				
					MoM_MythosManager.AddEvent(mythosComp);

					yield return null;
				}
			}
			
			s_currentEvent = MoM_MythosManager.GetNextEvent();

			while(s_currentEvent != null) 
			{
				//Remove Event's Threat Cost
				if(s_currentEvent.Model != null)
				{
					GameData.SpendThreat (s_currentEvent.Model.ThreatCost);

					//Record Event to analytics
					string eventName = "MythosEvent";
					
					var eventParams = new System.Collections.Generic.Dictionary<string, object>();
					eventParams.Add("Id", ("Id_" + s_currentEvent.Model.Id));
					eventParams.Add("Name", s_currentEvent.Model.Name);
					
					UnityEngine.Analytics.Analytics.CustomEvent(eventName, eventParams);
				}

				//Execute ME!
				s_currentEvent.ExecuteEvent();
				
				//Wait for it to end
				while(s_currentEvent.IsRunning)
				{
					yield return null;
				}
				
				s_currentEvent.EndEvent();
							
				//destroy it if needed to clean up memory
				if(s_currentEvent == mythosComp)
				{
					GameObject.Destroy (s_currentEvent.gameObject);
				}
				
				s_currentEvent = MoM_MythosManager.GetNextEvent();
			}
			
			Finish ();
		}

		/// <summary>
		/// Returns false when no event is in progress; otherwise it runs the event's own error
		/// check before reading its flag.
		/// </summary>
		public static bool DidErrorOccur()
		{
			if(s_currentEvent == null)
			{
				return false;
			}
			
			//Check for error on selected object
			s_currentEvent.CheckForError();
			return s_currentEvent.ErrorOccurred;
		}
	}
}
