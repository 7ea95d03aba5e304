/*
 * Adds Delta to the Cooldown of every monster held by Manager<MoM_NodeMonster>, then finishes; a
 * negative Delta shortens the wait.
 */
namespace FENVIBEX.MoM.Actions
{
	using System.Collections;
	using System.Collections.Generic;

	using HutongGames.PlayMaker;

	using UnityEngine;

	using MoM;
	using Common;
	using Common.UI;

	using FENVIBEX.Common;

	[ActionCategory("Mansions of Madness")]
	[HutongGames.PlayMaker.Tooltip("Changes the Cooldown for all monsters in play by the given delta")]
	public class ChangeMonsterCooldowns : FsmStateAction
	{
		[RequiredField]
		public FsmInt Delta;

		public override void OnEnter()
		{
			// A null Delta counts as 0, so the cooldowns stay as they are.
			int deltaValue = Delta != null ? Delta.Value : 0;

			// The predicate drops only null entries, so each live monster is changed.
			IEnumerable<MoM_NodeMonster> monsters = Manager<MoM_NodeMonster>.FindItems(
				(MoM_NodeMonster monster) => { return monster != null; });

			if(monsters != null)
			{
				foreach(MoM_NodeMonster monster in monsters)
				{
					monster.Cooldown += deltaValue;
				}
			}

			Finish();
		}
	}
}
