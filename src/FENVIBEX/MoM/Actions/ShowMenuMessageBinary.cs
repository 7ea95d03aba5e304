/*
 * Shows a two-option message in a menu and turns the player's answer into an FSM event. OnDecision
 * finishes the action, logs the message and the chosen option's key for the round, and releases
 * the menu lock. It then fires EventB on confirm and EventA otherwise. A missing event only logs a
 * warning.
 */
using HutongGames.PlayMaker;

namespace FENVIBEX.MoM.Actions
{
	[NoteAttribute( "Show a Binary choice message in on of the in-game menus" )]
	[ActionCategory( "Mansions of Madness" )]
	public class ShowMenuMessageBinary : ShowMenuMessage
	{
		public override void OnEnter()
		{
			if( this.Message != null )
			{
				this.Message.LocalizedValue = this.Message.ResolveLocalization();
			}

			if( this.Menu == MenuType.Monster )
			{
				// OptionB is passed before OptionA. OnDecision treats a confirm as OptionB, which
				// holds the UI_CONFIRM key by default.
				MoM_MenuViewManager<MoM_NodeMonster>.ShowBinaryMessage( this.Message, this.OptionB, this.OptionA, this.OnDecision );
				if( this.LockMenu )
				{
					MoM_MenuViewManager<MoM_NodeMonster>.IsLocked = true;
				}
			}
			else
			{
				MoM_MenuViewManager<MoM_NodeItem>.ShowBinaryMessage( this.Message, this.OptionB, this.OptionA, this.OnDecision );
				if( this.LockMenu )
				{
					MoM_MenuViewManager<MoM_NodeItem>.IsLocked = true;
				}
			}
		}

		private void OnDecision( bool confirm )
		{
			this.Finish();
			MoM_MasterMessageCache.AddMessage( GameData.Round, this.Message );
			this.ReleaseLocks();

			// Confirm maps to option B and EventB, and a decline maps to option A and EventA. The
			// two warnings refer to these as option 0 and option 1.
			if( confirm )
			{
				MoM_MasterMessageCache.AddMessage( GameData.Round, this.OptionB.Key );

				if( this.EventB != null )
					this.Fsm.Event( this.EventB );
				else
					UnityEngine.Debug.LogWarning( "No event associated with option 0" );
			}
			else
			{
				MoM_MasterMessageCache.AddMessage( GameData.Round, this.OptionA.Key );

				if( this.EventA != null )
					this.Fsm.Event( this.EventA );
				else
					UnityEngine.Debug.LogWarning( "No event associated with option 1" );
			}
		}

		public FsmEvent EventA;
		public FsmEvent EventB;
		/// <summary>
		/// By default, option A carries the cancel key and option B the confirm key.
		/// </summary>
		public LocalizationPacket OptionA = new LocalizationPacket() { Key = "UI_CANCEL" };
		public LocalizationPacket OptionB = new LocalizationPacket() { Key = "UI_CONFIRM" };
	}
}
