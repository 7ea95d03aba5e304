/*
 * Shows a localized message in the monster or item menu. OnEnter does not finish the action, so
 * the state stays active until the menu calls OnProgress. OnProgress finishes the action, logs the
 * message for the current round, releases the lock and sends NEXT. The subclasses reuse Message,
 * Menu, LockMenu and ReleaseLocks with their own callbacks.
 */
using HutongGames.PlayMaker;

namespace FENVIBEX.MoM.Actions
{
	[NoteAttribute( "Show a normal message in one of the in-game menus" )]
	[ActionCategory( "Mansions of Madness" )]
	public class ShowMenuMessage : FsmStateAction
	{
		public override void Reset()
		{
			this.Message = null;

			this.LockMenu = true;

			base.Reset();
		}

		public override void OnEnter()
		{
			if( this.Message != null )
			{
				this.Message.LocalizedValue = this.Message.ResolveLocalization();
			}

			// Every Menu value other than Monster goes to the item menu. The lock is taken only
			// when LockMenu is set.
			if( this.Menu == MenuType.Monster )
			{
				MoM_MenuViewManager<MoM_NodeMonster>.ShowMessage( this.Message, this.OnProgress );

				if( this.LockMenu )
				{
					MoM_MenuViewManager<MoM_NodeMonster>.IsLocked = true;
				}
			}
			else
			{
				MoM_MenuViewManager<MoM_NodeItem>.ShowMessage( this.Message, this.OnProgress );

				if( this.LockMenu )
				{
					MoM_MenuViewManager<MoM_NodeItem>.IsLocked = true;
				}
			}
		}

		private void OnProgress()
		{
			this.Finish();
			MoM_MasterMessageCache.AddMessage( GameData.Round, this.Message );
			this.ReleaseLocks();

			if( this.Fsm != null )
				this.Fsm.Event( "NEXT" );
		}

		/// <summary>
		/// Unlocks the chosen menu without checking LockMenu, so the menu ends up unlocked either
		/// way.
		/// </summary>
		protected void ReleaseLocks()
		{
			if( this.Menu == MenuType.Monster )
			{
				MoM_MenuViewManager<MoM_NodeMonster>.IsLocked = false;
			}
			else
			{
				MoM_MenuViewManager<MoM_NodeItem>.IsLocked = false;
			}
		}

		[TooltipAttribute( "The message to be displayed" )]
		public MoM_LocalizationPacket Message;

		public MenuType Menu;

		public bool LockMenu;
	}
}
