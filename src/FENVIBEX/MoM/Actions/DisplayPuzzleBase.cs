/*
 * Base for puzzle actions: OnEnter builds or restores the puzzle data and then opens the view. The
 * subclass hands OnPuzzleClosed to that view as its close callback.
 */
namespace FENVIBEX.MoM.Actions
{
	using HutongGames.PlayMaker;

	using UnityEngine;

	using FENVIBEX.Common;
	using FENVIBEX.Common.UI;
	using FENVIBEX.MoM;

	public abstract class DisplayPuzzleBase : FsmStateAction
	{
		[HutongGames.PlayMaker.Tooltip("The event to raise when the puzzle is failed")]
		[RequiredField]
		public FsmEvent FailEvent;
		[HutongGames.PlayMaker.Tooltip("The event to raise when the puzzle is completed")]
		[RequiredField]
		public FsmEvent CompletedEvent;

		protected abstract void InitializeData();
		protected abstract void StartPuzzle();
		protected abstract void OnUnregisterPuzzle();

		public override void OnEnter()
		{
			this.InitializeData();
			this.StartPuzzle();
		}
			
		/// <summary>
		/// Restores multi-touch. Only a completed puzzle is unregistered and has its data dropped;
		/// a failed one keeps both, so the next entry reuses the same puzzle.
		/// </summary>
		protected void OnPuzzleClosed(bool completed)
		{
			Input.multiTouchEnabled = true;
			if(completed)
			{
				MoM_PuzzleManager.UnregisterPuzzle(this);
				this.OnUnregisterPuzzle();
				if(CompletedEvent != null)
				{
					Fsm.Event(this.CompletedEvent);
				}
			}
			else
			{
				if(FailEvent != null)
				{
					Fsm.Event(this.FailEvent);
				}
			}
		}
	}
}
