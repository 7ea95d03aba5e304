/*
 * Sets the toughness of the monster picked by the base class to the HitPoints value. Values of
 * zero or below are ignored, so HitPoints 0, for example, leaves the monster's toughness
 * unchanged.
 */
using HutongGames.PlayMaker;

namespace FENVIBEX.MoM.Actions
{
	[ActionCategory( "Mansions of Madness" )]
	[Tooltip( "This action will assign a new hit points maximum to a specific monster" )]
	public class SetMonsterHP : MonsterNodeActionBase
	{
		protected override void PerformAction()
        {
            if( _monster == null )
            {
                return;
            }

            if( HitPoints == null )
            {
                return;
            }

            if( HitPoints.Value <= 0 )
            {
                return;
            }

            _monster.Toughness = HitPoints.Value;
        }

		[RequiredField]
		public FsmInt HitPoints;
	}
}
