/*
 * Shows a challenge message in a menu, where the player adjusts a running total before submitting.
 * OnValueChanged applies each step to Sum. OnSubmit finishes the action, logs the message,
 * releases the lock and fires the event that ResultPairs maps to the final total.
 */
using UnityEngine;
using HutongGames.PlayMaker;

namespace FENVIBEX.MoM.Actions
{
	[ActionCategory( "Mansions of Madness" )]
	public class ShowMenuMessageChallenge : ShowMenuMessage
	{
		public override void Reset()
		{
			this.Sum = null;
			// Reset clears both inputs, so a freshly reset action fails ErrorCheck until at least
			// one result pair is added.
			this.ResultPairs = null;

			base.Reset();
		}

		public override void OnEnter()
		{
			if( Message != null )
			{
				Message.LocalizedValue = Message.ResolveLocalization();
			}

			if( Menu == MenuType.Monster )
			{
				MoM_MenuViewManager<MoM_NodeMonster>.ShowChallengeMessage( Message, OnSubmit, OnValueChanged );

				if( LockMenu )
				{
					MoM_MenuViewManager<MoM_NodeMonster>.IsLocked = true;
				}
			}
			else
			{
				MoM_MenuViewManager<MoM_NodeItem>.ShowChallengeMessage( Message, OnSubmit, OnValueChanged );

				if( LockMenu )
				{
					MoM_MenuViewManager<MoM_NodeItem>.IsLocked = true;
				}
			}
		}

		public override string ErrorCheck()
		{
			if( ( ResultPairs == null ) || ( ResultPairs.Length == 0 ) )
			{
				return "Atleast 1 result pair is required.";
			}

			return base.ErrorCheck();
		}

		/// <summary>
		/// Each delta is added and the result is clamped to 0..99. For example, Sum 98 with delta
		/// +3 gives 99, and Sum 1 with delta -4 gives 0. Without a Sum variable, the changes are
		/// dropped.
		/// </summary>
		private void OnValueChanged( int delta )
		{
			if( Sum != null ) {
				Sum.Value = Mathf.Clamp( Sum.Value + delta, 0, 99 );
			}
		}

		private void OnSubmit()
		{
			this.Finish();
			MoM_MasterMessageCache.AddMessage( GameData.Round, this.Message );
			this.ReleaseLocks();

			// The final sum (0 with no Sum variable) picks the event from ResultPairs. With no match,
			// the state finishes without firing an event.
			var resultEvent = DisplayMessageChallenge.GetResultEvent( this.ResultPairs, this.Sum != null ? this.Sum.Value : 0 );
			if( resultEvent != null )
			{
				Fsm.Event( resultEvent );
			}
		}

		public FsmInt Sum;

		[RequiredField]
		[HutongGames.PlayMaker.Tooltip( "The amounts and events for certain RunningSums" )]
		public DisplayMessageChallenge.ChallengeResultPairs[] ResultPairs;
	}
}
