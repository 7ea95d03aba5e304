/*
 * Adds a message to the shared cache for a turn, tagged 1 when recorded during the Mythos phase
 * and 0 otherwise.
 */
using HutongGames.PlayMaker;
using FENVIBEX;
using FENVIBEX.Common;
using UnityEngine;

namespace FENVIBEX.MoM
{
	public class MoM_MasterMessageCache : MasterMessageCache
	{
		public static void AddMessage(int turn, string key)
		{
			MasterMessageCache.AddMessage(key, turn, GameController.CurrentPhase == GamePhase.Mythos ? 1 : 0);
		}

		public static void AddMessage(int turn, MoM_LocalizationPacket message)
		{
			MasterMessageCache.AddMessage(message, turn, GameController.CurrentPhase == GamePhase.Mythos ? 1 : 0);
		}
	}
}
