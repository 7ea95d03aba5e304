/*
 * Picks the monster a derived action works on, runs PerformAction on it and then finishes. With
 * UseMostRecent set, the monster manager's most recent monster is used. Otherwise the MonsterNode
 * object's component is tried first, and the most recent monster is the fallback when that gives
 * nothing. ErrorCheck asks for a MonsterNode only when UseMostRecent is off.
 */
using UnityEngine;
using HutongGames.PlayMaker;

namespace FENVIBEX.MoM.Actions
{
	public abstract class MonsterNodeActionBase : FsmStateAction
	{
		public override void OnEnter()
		{
			// The target is resolved on each entry, so a later entry acts on the monster named then.
			if( UseMostRecent == true )
			{
				_monster = MoM_MonsterManager.MostRecentMonster;
			}
			else
			{
				_monster = null;
				if( MonsterNode != null && MonsterNode.Value != null )
				{
					_monster = MonsterNode.GetComponent< MoM_NodeMonster >();
				}

				if( _monster == null )
				{
					_monster = MoM_MonsterManager.MostRecentMonster;
				}
			}

			// Both sources can give no monster. In that case PerformAction is skipped, but the
			// state still finishes.
			if( _monster != null )
			{
				PerformAction();
			}

			Finish();
		}

		public override string ErrorCheck()
		{
			if( UseMostRecent == false )
			{
				if( MonsterNode == null || MonsterNode.Value == null )
				{
					return "Specified MonsterNode is required";
				}
			}

			return base.ErrorCheck();
		}

		protected abstract void PerformAction();

		public bool UseMostRecent = true;

		[CheckForComponent(typeof(MoM_NodeMonster))]
		public FsmGameObject MonsterNode;

		protected MoM_NodeMonster _monster;
	}
}
