/*
 * Shows or hides the message view of either the monster menu or the item menu, with the manager
 * chosen by the Menu field. Every Menu value other than Monster addresses the item menu. When
 * IsVisible is unset, nothing changes.
 */
using HutongGames.PlayMaker;

namespace FENVIBEX.MoM.Actions
{
	[NoteAttribute( "Set the visibility of the message view in one of the in-game menus" )]
	[ActionCategory( "Mansions of Madness" )]
	public class SetMenuMessageViewVisibility : FsmStateAction
	{
		public override void OnEnter()
		{
			if( IsVisible != null )
			{
				if( Menu == MenuType.Monster )
				{
					MoM_MenuViewManager<MoM_NodeMonster>.SetMessageViewVisibility( IsVisible.Value );
				}
				else
				{
					MoM_MenuViewManager<MoM_NodeItem>.SetMessageViewVisibility( IsVisible.Value );
				}
			}

			Finish();
		}

		[RequiredField]
		[Tooltip( "The visibility of the message view" )]
		public FsmBool IsVisible;

		[Tooltip( "The menu to set visibility of the message view for" )]
		public MenuType Menu;
	}
}
