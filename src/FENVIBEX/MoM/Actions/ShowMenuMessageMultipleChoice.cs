/*
 * Shows a message in a menu with a list of choices and an optional cancel choice, then fires the
 * event of whatever the player picks. OnChoice finishes the action, logs the message and releases
 * the lock. For a chosen item, it also logs that item's localization key before firing the item's
 * event.
 */
using HutongGames.PlayMaker;

namespace FENVIBEX.MoM.Actions
{
	[ActionCategory( "Mansions of Madness" )]
	public class ShowMenuMessageMultipleChoice : ShowMenuMessage
	{
		public override void Reset()
		{
			this.Choices = null;
			this.CancelChoice = null;
			base.Reset();
		}

		public override void OnEnter()
		{
			if( Message != null ) {
				Message.LocalizedValue = Message.ResolveLocalization();
			}

			if( this.Menu == MenuType.Monster )
			{
				MoM_MenuViewManager<MoM_NodeMonster>.ShowMultipleChoiceMessage( Message, Choices, CancelChoice, OnChoice );
				if( LockMenu ) {
					MoM_MenuViewManager<MoM_NodeMonster>.IsLocked = true;
				}
			}
			else
			{
				MoM_MenuViewManager<MoM_NodeItem>.ShowMultipleChoiceMessage( Message, Choices, CancelChoice, OnChoice );
				if( LockMenu ) {
					MoM_MenuViewManager<MoM_NodeItem>.IsLocked = true;
				}
			}
		}

		public override string ErrorCheck()
		{
			if( ( Choices == null ) || ( Choices.Length == 0 ) )
			{
				return "At least 1 choice is required";
			}

			return base.ErrorCheck();
		}

		private void OnChoice( MessageChoiceItem item )
		{
			this.Finish();
			MoM_MasterMessageCache.AddMessage( GameData.Round, this.Message );
			this.ReleaseLocks();

			// A null item stands for cancellation. In that case only CancelChoice's event can
			// fire, and no choice key is logged.
			if( item != null )
			{
				MoM_MasterMessageCache.AddMessage( GameData.Round, item.Localization.Key );

				// A choice without an event still has its key logged, but it fires nothing.
				if( item.Event != null )
				{
					Fsm.Event( item.Event );
				}
			}
			else
			{
				if( this.CancelChoice != null )
				{
					Fsm.Event( this.CancelChoice.Event );
				}
			}
		}

		[RequiredField]
		[Tooltip( "The key and event for each option" )]
		public MessageChoiceItem[] Choices;

		[Tooltip( "The choice to cancel the interaction" )]
		public MessageChoiceItem CancelChoice;
	}
}
