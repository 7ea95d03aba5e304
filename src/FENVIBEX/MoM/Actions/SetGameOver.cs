/*
 * Ends the scenario from an FSM state. On a manual quit it only stores the cutscene the in-game
 * menu will use. Otherwise it tells the game controller whether the game was won and which
 * cutscene to play.
 */
using UnityEngine;
using HutongGames.PlayMaker;
using FENVIBEX.Common;

namespace FENVIBEX.MoM.Actions
{
	[ActionCategory("Mansions of Madness")]
	public class SetGameOver : FsmStateAction
	{
		public override void Reset()
		{
			this.EndCutscene = Cutscene.INVALID;
			this.IsVictory = null;
			this.IsForManualQuit = null;

			base.Reset();
		}

		public override void OnEnter()
		{
			if( this.IsForManualQuit.Value )
			{
				MoM_InGameMenuManager.LoseScenarioCutscene = this.EndCutscene;
			}
			else if( this.IsVictory != null )
			{
				GameController.EndGame( this.IsVictory.Value, this.EndCutscene );
			}

			this.Finish();
		}

		public override string ErrorCheck()
		{
			if( this.EndCutscene == Cutscene.INVALID )
			{
				return "EndCutscene is Invalid";
			}

			return base.ErrorCheck();
		}

		[RequiredField]
		public FsmBool IsForManualQuit = null;

		[RequiredField]
		public FsmBool IsVictory = null;

		public Cutscene EndCutscene = Cutscene.INVALID;
	}
}
