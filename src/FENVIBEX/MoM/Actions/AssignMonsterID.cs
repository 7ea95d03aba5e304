/*
 * Stores the chosen token as the monster's CopyID integer, which DisplayMessageBase.GetStyle later
 * turns into a token sprite; with no monster nothing changes.
 */
namespace FENVIBEX.MoM.Actions
{
	using HutongGames.PlayMaker;

	using UnityEngine;

	using MoM;
	using Common;
	using Common.UI;

	[ActionCategory("Mansions of Madness")]
	[HutongGames.PlayMaker.Tooltip("This action will assign a token to a specific monster")]
	public class AssignMonsterID : MonsterNodeActionBase
	{
		public MoM_NodeMonster.TokenType MonsterID;

		protected override void PerformAction()
		{
			if(_monster == null)
			{
				return;
			}

			_monster.CopyID = (int)MonsterID;
		}
	}
}
