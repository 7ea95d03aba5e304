/*
 * Spends the given amount of threat through GameData and finishes. An unset value spends nothing.
 */
using HutongGames.PlayMaker;

namespace FENVIBEX.MoM.Actions
{
	[ActionCategory( "Mansions of Madness" )]
	public class SpendThreat : FsmStateAction
	{
		public override void OnEnter()
		{
			if( this.value != null ) {
				GameData.SpendThreat( this.value.Value );
			}

			this.Finish();
		}

		[RequiredField]
		[Tooltip( "Value to decrement the threat" )]
		public FsmInt value;

	}
}
