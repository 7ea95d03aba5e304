/*
 * Stores the objective and its win cutscene on the game controller. When ShowMessage is on, it
 * shows the objective as a centered popup and waits for the player. Otherwise it moves on at once.
 * OnProgress finishes the action and, only after a shown message, hides it and sends NEXT.
 */
using UnityEngine;
using HutongGames.PlayMaker;
using FENVIBEX.Common;

namespace FENVIBEX.MoM.Actions
{
	[ActionCategory("Mansions of Madness")]
	public class SetGameObjective : FsmStateAction
	{
		public override void OnEnter()
		{
			GameController.CurrentObjective = this.Objective;
			GameController.CurrentWinCutscene = this.WinCutscene;

			if( (this.ShowMessage != null) && this.ShowMessage.Value )
			{
				MessageViewManager.ShowNormal( this.Objective,
											   default( PopupStyle ),
											   new PopupPlacement( false, PopupPlacement.PopupCenterOn.Center, Vector3.zero ),
											   this.OnProgress );
			}
			else
			{
				this.OnProgress();
			}
		}

		public override void Reset()
		{
			this.WinCutscene = Cutscene.INVALID;
			this.Objective = null;

			base.Reset();
		}

		public override string ErrorCheck()
		{
			// A win condition needs a cutscene to play. INVALID is the value Reset assigns, so a
			// reset action with a win condition fails here.
			if( (this.WinCutscene == Cutscene.INVALID) && this.WinConditionEnabled )
			{
				return "Objective has WinCondition, with no WinCutscene";
			}

			return base.ErrorCheck();
		}

		private void OnProgress()
		{
			this.Finish();

			// When no message was shown, OnProgress only finishes the action and sends no NEXT
			// event.
			if( (this.ShowMessage != null) && this.ShowMessage.Value )
			{
				MessageViewManager.Hide();

				if( this.Fsm != null )
					this.Fsm.Event( "NEXT" );
			}
		}

		[RequiredField]
		public LocalizationPacket Objective;
		public FsmBool ShowMessage;

		[RequiredField]
		public bool WinConditionEnabled;

		public Cutscene WinCutscene;
	}
}
