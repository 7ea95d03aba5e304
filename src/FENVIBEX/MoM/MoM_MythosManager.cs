/*
 * Holds the scenario's mythos event deck and a priority-ordered list of pending story events.
 * SetScenario must run first because it creates the deck component that LoadMythosDeck and
 * AddMythosEventTypes use without a null check. AddEvent and RemoveEvent re-sort the list after
 * each change, and GetNextEvent takes the head. The phase-end calls send an event to this object's
 * FSM after a one-second delay.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace FENVIBEX.MoM
{
	//	New rules: each scenario may have unique "Mythos" mini games (i.e. boss monster defeated).
	public class MoM_MythosManager : SingletonBehaviour<MoM_MythosManager>
	{
		/// <summary>
		/// Created by SetScenario, and left null until it is called.
		/// </summary>
		[HideInInspector]
		public MythosEventDeckManager MythosDeck;

		// Process queue of story events in priority order
		public List<MoM_MythosEvent> StoryEventList;
		
		/// <summary>
		/// PlayMaker FSM on this GameObject; it receives the phase-end events.
		/// </summary>
		private PlayMakerFSM _fsm;
		private Scenario scenario;
		
		protected override void Initialize()
		{
			_fsm = GetComponent<PlayMakerFSM>();
			
			StoryEventList = new List<MoM_MythosEvent>(16);
		}
		
		public static void SetScenario(Scenario scenario)
		{
			if(!InstanceExists){
				return;
			}

			MoM_MythosManager self = s_instance as MoM_MythosManager;
			
			if (self != null)
			{
				self.scenario = scenario;
				// Each call adds another deck component, and it is initialized before the scenario
				// is checked for null.
				self.MythosDeck = self.gameObject.AddComponent<MythosEventDeckManager>();
				self.MythosDeck.Initialize(self.scenario);
				
				if (self.scenario == null)
				{
					Debug.LogError("Set the Scenario for the scene on the Scenario object !");
					return;
				}
			}
		}
		
		public static int Count
		{
			get
			{
				MoM_MythosManager self = s_instance as MoM_MythosManager;
				// Returns 0 when there is no instance or no list.
				return self != null && self.StoryEventList != null ? self.StoryEventList.Count : 0;
			}
		}
		
		public static void LoadMythosDeck(List<int> drawMythosIds, List<int> discardedMythosIds)
		{
			MoM_MythosManager self = s_instance as MoM_MythosManager;
			if (self != null)
			{
				self.MythosDeck.Initialize(drawMythosIds, discardedMythosIds);
			}
		}
		
		public static bool CanAddMythosEvent()
		{
			MoM_MythosManager self = s_instance as MoM_MythosManager;
			if (self == null || self.StoryEventList == null)
			{
				return false;
			}
			
			for (int i = 0; i < self.StoryEventList.Count; i++)
			{
				// One queued event that blocks is enough to refuse any new event.
				if (self.StoryEventList[i] != null && self.StoryEventList[i].BlocksMythosEvents)
				{
					return false;
				}
			}
			
			return true;
		}
		
		public static void AddEvent(MoM_MythosEvent eventToAdd)
		{			
			MoM_MythosManager self = s_instance as MoM_MythosManager;
			
			if (self != null)
			{
				// An event already in the list is not added again, and the list is not re-sorted.
				if (self.StoryEventList.Contains(eventToAdd))
				{
					return;
				}
				self.StoryEventList.Add(eventToAdd);
				OnStoryEventListChanged();
			}
		}
		
		public static void RemoveEvent(MoM_MythosEvent eventToRemove)
		{
			MoM_MythosManager self = s_instance as MoM_MythosManager;
			if (self != null && self.StoryEventList != null)
			{
				if (self.StoryEventList.Remove(eventToRemove))
				{
					OnStoryEventListChanged();
				}
			}
		}
		
		// Return next event, removing it from the queue.
		public static MoM_MythosEvent GetNextEvent()
		{
			MoM_MythosManager self = s_instance as MoM_MythosManager;
			if (self == null || self.StoryEventList == null)
			{
				return null;
			}
			else if (self.StoryEventList.Count == 0)
			{
				return null;
			}
			else
			{
				MoM_MythosEvent next = self.StoryEventList[0];
				// RemoveEvent re-sorts the remaining list, so the next call again gets the
				// highest-priority event.
				RemoveEvent(next);
				return next;
			}
		}
		
		public static MythosEventModel GetRandomMythos()
		{
			MoM_MythosManager self = s_instance as MoM_MythosManager;
			if (self == null || self.MythosDeck == null)
			{
				return null;
			}
			return self.MythosDeck.PickEvent();
		}
		
		public static void AddMythosEventTypes(MythosEventTypeModel type)
		{
			MoM_MythosManager self = s_instance as MoM_MythosManager;
			if (self != null)
			{
				self.MythosDeck.AddMythosEventType(type);
			}
		}
		
		public static void ClearStoryQueue()
		{
			MoM_MythosManager self = s_instance as MoM_MythosManager;
			if (self != null && self.StoryEventList != null)
			{
				// Clearing does not need a re-sort because an empty list is trivially ordered.
				self.StoryEventList.Clear();
			}
		}
		
		public static void EndInvestigatorPhase()
		{
			MoM_MythosManager self = s_instance as MoM_MythosManager;
			if (self != null)
			{
				self.StartCoroutine(self.CoroutineEndPhase("INVESTIGATOR_PHASE_END"));
			}
		}
		
		public static void EndMythosPhase()
		{
			MoM_MythosManager self = s_instance as MoM_MythosManager;
			if (self != null)
			{
				self.StartCoroutine(self.CoroutineEndPhase("MYTHOS_PHASE_END"));
			}
		}
		
		private static void OnStoryEventListChanged()
		{
			MoM_MythosManager self = s_instance as MoM_MythosManager;
			if (self != null && self.StoryEventList != null)
			{
				// Sorts by Priority from high to low, so index 0 is always the highest. List.Sort
				// is not stable, so events with equal Priority have no guaranteed order.
				self.StoryEventList.Sort(delegate(MoM_MythosEvent m1, MoM_MythosEvent m2) {
					return m2.Priority.CompareTo(m1.Priority);
				});
			}
		}
		
		private System.Collections.IEnumerator CoroutineEndPhase(string eventName)
		{
			// Added to account for changesets done between Mythos and Investigator phases
			yield return new WaitForSeconds(1f);
			
			if (_fsm != null)
			{
				// The event is sent only if an FSM was found during Initialize.
				_fsm.SendEvent(eventName);
			}
		}
	}
}
