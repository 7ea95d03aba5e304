/*
 * Checks the state-machine library. Adding a behaviour also adds its engine, changing state before
 * Initialize throws, and handlers are found by state name plus _Enter, _Exit, _Update,
 * _FixedUpdate or _LateUpdate.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// The state-machine library: a behaviour's state enum and the handlers named after each state.
public class StateMachineTests
{
	enum Door { Closed, Open }

	class DoorMachine : StateMachine.StateMachineBehaviour
	{
		public readonly List<string> Calls = new List<string>();

		public void Begin() { Initialize<Door>(); ChangeState(Door.Closed); }
		public void Change(Door door) { ChangeState(door); }
		void Closed_Enter() { Calls.Add("Closed_Enter"); }
		void Closed_Exit() { Calls.Add("Closed_Exit"); }
		void Closed_Update() { Calls.Add("Closed_Update"); }
		void Closed_FixedUpdate() { Calls.Add("Closed_FixedUpdate"); }
		/// <summary>
		/// An enter handler written as a coroutine resumes after its yield on a later step.
		/// </summary>
		IEnumerator Open_Enter() { Calls.Add("Open_Enter"); yield return null; Calls.Add("Open_Entered"); }
		void Open_LateUpdate() { Calls.Add("Open_LateUpdate"); }
	}

	[Fact]
	public void AStateMachineRunsEachStatesHandlersAndRefusesUnknownStates()
	{
		Fresh.Engine();
		DoorMachine door = new GameObject("Door").AddComponent<DoorMachine>();
		Assert.NotNull(door.GetComponent<StateMachine.StateMachineEngine>());
		Assert.Throws<InvalidOperationException>(() => door.Change(Door.Open));

		door.Begin();
		Host.Step();
		Assert.Equal(Door.Closed, door.GetState());
		door.Change(Door.Open);
		Host.Step();
		Host.Step();
		// Closed's handlers run on the first step. The change adds Closed_Exit and then
		// Open_Enter, whose coroutine finishes on the next step, and each of the two steps adds
		// one LateUpdate.
		Assert.Equal(new[] { "Closed_Enter", "Closed_FixedUpdate", "Closed_Update", "Closed_Exit", "Open_Enter", "Open_Entered", "Open_LateUpdate", "Open_LateUpdate" }, door.Calls);
		// 7 is not a Door value, so it is refused with ArgumentException.
		Assert.Throws<ArgumentException>(() => door.Change((Door)7));
	}
}
