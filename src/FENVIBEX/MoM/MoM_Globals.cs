/*
 * Holds the shared names the game uses to talk to Unity and PlayMaker: scene names, FSM event
 * strings, sorting-layer and layer names, global FSM variable names and player-pref keys. Its
 * static members read and write PlayMaker global variables by name, send the node-clicked event to
 * a given FSM, and clear every global bool and int in one pass. A missing global variable reads as
 * false or is simply not written, and no error is raised.
 */
using System;
using UnityEngine;
using HutongGames.PlayMaker;
using FENVIBEX.Common;

namespace FENVIBEX.MoM
{
	public static class MoM_Globals
	{
		public const string SCENE_NAME_TITLESCREEN = "TitleScreen";
		public const string SCENE_NAME_CUTSCENE = "Cutscene";

		public const string Event_Monster_Death_Start = "MONSTER/DEATH/START";
		public const string Event_Monster_Evade_Start = "MONSTER/EVADE/START";
		public const string Event_Monster_Attack_Start = "MONSTER/ATTACK/START";
		public const string Event_Monster_Horror_Start = "MONSTER/HORROR/START";
		public const string Event_Monster_Move_Start = "MONSTER/MOVE/START";
		public const string Event_Monster_Investigator_Attack = "MONSTER/INVESTIGATOR_ATTACK/START";
		/// <summary>
		/// Composite format with one slot for the attack type; for a type "X", string.Format yields
		/// "MONSTER/ATTACK/X/START".
		/// </summary>
		public const string Event_Monster_Attack_Type_Start_Formatted = "MONSTER/ATTACK/{0}/START";

		public const string Event_Begin_Scenario = "BEGIN SCENARIO";
		public const string Event_Next = "NEXT";
		public const string Event_Begin_Mythos = "BEGIN_MYTHOS";

		public const string MANSIONS_OF_MADNESS_CATEGORY = "Mansions of Madness";
		public const string MANSIONS_OF_MADNESS_PROTOTYPE = "Test";

		public const string SortingLayer_GlobalDarkeningLayer = "GlobalDarkeningLayer";
		public const string SortingLayer_Highlight = "Highlight";
		public const string SortingLayer_Default = "Default";
		public const string SortingLayer_WallsDoors = "WallsDoors";
		public const string SortingLayer_RoomFeaturesTokens = "RoomFeaturesTokens";
		public const string SortingLayer_SearchExploreNPC = "SearchExploreNPC";
		public const string SortingLayer_ItemsMonsters = "ItemsMonsters";

		public const string Layer_BoardPlane = "BoardPlane";
		public const string Layer_Nodes = "Nodes";
		public const string Layer_InvisibleNode = "InvisibleNode";

		/// <summary>
		/// RGB only, so alpha takes Unity's default of 1; a mostly green tint.
		/// </summary>
		public static readonly Color Color_Highlights = new Color(0.2f, 0.75f, 0.2f);

		public const string FsmGlobalVariableTotalThreat = "TotalThreat";
		public const string FsmGlobalVariableUnspentThreat = "UnspentThreat";
		public const string FsmGlobalVariableRound = "Round";
		public const string FsmGlobalVariableMonsterCount = "MonsterCount";

		public const string FsmGlobalVariableAggression = "Aggression";
		public const string FsmGlobalVariablePlayerCount = "PlayerCount";

		public const string FsmGlobalVariableFireBurning = "FEATURE/FIRE";

		[Obsolete("Saved in GameDataModel now.")] public const string Pref_Scenario = "PREF_KEY_SCENARIO";
		[Obsolete("Saved in GameDataModel now.")] public const string Pref_Scenario_Variant = "PREF_KEY_SCENARIO_VARIANT";
		[Obsolete("Saved in GameDataModel now.")] public const string Pref_Investigators = "PREF_KEY_INVESTIGATORS";

		public const string Pref_IsFirstStartup = "PREF_KEY_ISFIRSTSTARTUP";
		public const string Pref_LastKnownVersion = "PREF_LASTKNOWNVERSION";

		private static bool s_isHorrorStep = false;

		/// <summary>
		/// Mirrors the message view's visibility; nothing is stored here.
		/// </summary>
		public static bool IsShowingMessage
		{
			get { return MessageViewManager.IsVisible; }
		}

		/// <summary>
		/// Looks up the PlayMaker global bool by name on every get and set, so the FSM value stays
		/// the only copy.
		/// </summary>
		public static bool IsHorrorStep
		{
			get { return PlayMakerGlobals.Instance.Variables.FindFsmBool("IsHorrorStep").Value; }
			set { PlayMakerGlobals.Instance.Variables.FindFsmBool("IsHorrorStep").Value = value; }
		}

		private const string EVENT_ON_NODE_CLICKED = "NODE CLICKED";
		/// <summary>
		/// Filled by the first successful lookup and reused after that.
		/// </summary>
		private static FsmEvent s_nodeClickEvent;

		/// <summary>
		/// Sends the node-clicked event to the given FSM; a null FSM is ignored.
		/// </summary>
		public static void InvokeNodeClicked(Fsm fsm)
		{
			if (fsm == null )
				return;

			if (s_nodeClickEvent == null)
			{
				s_nodeClickEvent = FsmEvent.GetFsmEvent(EVENT_ON_NODE_CLICKED);
				// A failed lookup leaves the cache null, so the next call looks the event up again
				// and logs again.
				if (s_nodeClickEvent == null)
				{
					UnityEngine.Debug.LogErrorFormat("Unable to find {0} FSM Event", EVENT_ON_NODE_CLICKED);
					return;
				}
			}

			fsm.ProcessEvent(s_nodeClickEvent);
		}

        /// <summary>
        /// Returns false both for an empty name and for a name with no matching global bool, so
        /// callers cannot tell a false flag from a missing one.
        /// </summary>
        public static bool CheckFsmGlobalFlag( string flagName )
        {
            if (string.IsNullOrEmpty(flagName))
                return false;

			FsmBool varValue = PlayMakerGlobals.Instance.Variables.FindFsmBool(flagName);
            if (varValue == null)
                return false;

			return varValue.Value;
        }

        /// <summary>
        /// Only bool and int globals are reset, to false and 0; globals of other types keep their
        /// values. Null entries in either array are skipped.
        /// </summary>
        public static void ResetFsmGlobals()
        {
			FsmBool[] boolVariables = PlayMakerGlobals.Instance.Variables.BoolVariables;
			if (boolVariables != null)
			{
				for (int i = 0, length = boolVariables.Length; i < length; ++i)
				{
					if (boolVariables[i] != null)
						boolVariables[i].Value = false;
				}
			}				

			FsmInt[] intVariables = PlayMakerGlobals.Instance.Variables.IntVariables;
			if (intVariables != null)
			{
				for (int i = 0, length = intVariables.Length; i < length; ++i)
				{
					if (intVariables[i] != null)
						intVariables[i].Value = 0;
				}
			}				
        }

		/// <summary>
		/// True when the current language equals the name MenuOptions maps the code "th" to.
		/// </summary>
		public static bool IsThai()
		{
			return Localization.language == MenuOptions.GetNGUILanguageForCode("th");
		}

		/// <summary>
		/// Does nothing when no global bool has this name.
		/// </summary>
		private static void SetFsmGlobalBool(string varName, bool value)
		{
			FsmBool globalBool = PlayMakerGlobals.Instance.Variables.FindFsmBool(varName);
			if (globalBool == null )
                return;

            globalBool.Value = value;
		}

		/// <summary>
		/// Same as the bool setter: a missing global int is skipped without error.
		/// </summary>
		private static void SetFsmGlobalInt(string varName, int value)
		{
			FsmInt globalInt = PlayMakerGlobals.Instance.Variables.FindFsmInt(varName);
			if (globalInt == null )
                return;

            globalInt.Value = value;
		}
	}
}
