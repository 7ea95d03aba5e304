/*
 * Shows or hides a whole in-game menu through the generic menu view manager, typed by node kind.
 * MoM_NodeMonster is used for the Monster menu, and MoM_NodeItem for every other MenuType value.
 * An unset IsVisible leaves both menus as they are, and the action finishes in every case.
 */
using HutongGames.PlayMaker;
using FENVIBEX.Common;

namespace FENVIBEX.MoM.Actions
{
	[NoteAttribute( "Set the visibility of one of the in-game menus" )]
	[ActionCategory( "Mansions of Madness" )]
	public class SetMenuVisibility : FsmStateAction
	{
		public override void OnEnter()
		{
			if( IsVisible != null )
			{
				if( IsVisible.Value )
				{
					if( Menu == MenuType.Monster )
					{
						MenuViewManager<MoM_NodeMonster>.Show();
					}
					else
					{
						MenuViewManager<MoM_NodeItem>.Show();
					}
				}
				else
				{
					if( Menu == MenuType.Monster )
					{
						MenuViewManager<MoM_NodeMonster>.Hide();
					}
					else
					{
						MenuViewManager<MoM_NodeItem>.Hide();
					}
				}
			}

			Finish();
		}

		[RequiredField]
		[Tooltip( "The visibility of the menu" )]
		public FsmBool IsVisible;

		[Tooltip( "The menu to set visibility for" )]
		public MenuType Menu;
	}
}
