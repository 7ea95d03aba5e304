/*
 * Makes the monster held in MenuItem the manager's most recent monster, which
 * MonsterNodeActionBase actions read when UseMostRecent is set. An object that is not a
 * MoM_NodeMonster is ignored.
 */
using HutongGames.PlayMaker;

namespace FENVIBEX.MoM.Actions
{
	[ActionCategory( "Mansions of Madness - Templates" )]
	public class SetMostRecentMonster : FsmStateAction
	{
		public override void Reset()
		{
			this.MenuItem = null;
		}

		public override void OnEnter()
		{
			if( this.MenuItem != null )
			{
				MoM_NodeMonster menuMonster = this.MenuItem.Value as MoM_NodeMonster;
				if( menuMonster != null )
				{
					MoM_MonsterManager.MostRecentMonster = menuMonster;
				}
			}

			this.Finish();
		}

		[RequiredField]
		[Tooltip( "The monster to set as MostRecentMonster" )]
		public FsmObject MenuItem;
	}
}
