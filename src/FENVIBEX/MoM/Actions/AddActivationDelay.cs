/*
 * Adds Delay turns to the Cooldown of the monster supplied by the base class; for example, a
 * cooldown of 1 with Delay 2 becomes 3, and with no monster nothing changes.
 */
namespace FENVIBEX.MoM.Actions
{
	using HutongGames.PlayMaker;

	using UnityEngine;

	using MoM;
	using Common;
	using Common.UI;

	[ActionCategory("Mansions of Madness")]
	[HutongGames.PlayMaker.Tooltip("Adds a turn delay to the activation of a specific monster")]
	public class AddActivationDelay : MonsterNodeActionBase
	{
		[RequiredField]
		public FsmInt Delay;

		protected override void PerformAction()
		{
			if(_monster == null)
			{
				return;
			}

			if(Delay != null)
			{
				_monster.Cooldown += Delay.Value;
			}
		}
	}
}
