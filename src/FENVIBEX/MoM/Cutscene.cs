/*
 * Gives each cutscene a fixed integer id, grouped by scenario prefix, with a prologue first in
 * each group followed by its endings or outcomes. The values are explicit, so reordering members
 * keeps their numbers, but changing a number changes which cutscene any stored integer refers to.
 */
namespace FENVIBEX.MoM
{
    public enum Cutscene
	{
		/// <summary>
		/// Zero is the default of an unassigned Cutscene field, so it stands for no cutscene rather
		/// than a real one.
		/// </summary>
		INVALID = 0,

		//-------------------------------------
		// Common Cutscenes
		//-------------------------------------
		All_InvestigatorDeath = 1,


		//-------------------------------------
		// Scenario Cutscenes
		//-------------------------------------

		// Terror at Cross Keys
		CoE_Prologue = 2,
		CoE_PortalConsumesHouse = 3,
		CoE_PortalClosed = 4,
		CoE_RitualStopped = 5,

		// Scream of the Banshee
		SB_Prologue = 6,
		SB_BechmansEaten = 7,
		SB_MonsterDefeated = 8,
		SB_MonsterDefeatedAllSaved = 9,

		// Rising Tide
		RT_Prologue = 10,
		RT_RitualStopped = 11,
		RT_RiseOfDeepOnes = 12,
		RT_EscapeTown = 13,

		// Escape from Inning
		EFI_Prologue = 14,
		EFI_EscapeWithEvidence = 15,
		EFI_EscapeWithoutEvidence = 16,
		EFI_MobTrashesDock = 17,
		EFI_Secret_FishPerson = 18,

		/// <summary>
		/// From here the groups have no heading, only a trailing note, and the order of good,
		/// normal and bad endings differs between groups, so an ending cannot be found by adding a
		/// fixed offset to its prologue.
		/// </summary>
		DD_Prologue = 19, // dunwich 
		DD_GoodEnding = 20,
		DD_NormalEnding = 21,
		DD_BadEnding = 22,
		CoSH_Prologue = 23, // convergence
		CoSH_GoodEnding = 24,
		CoSH_NormalEnding = 25,
		CoSH_BadEnding = 26,
		WLW_Prologue = 27, // wharf
		WLW_BadEnding = 28,
		WLW_NormalEnding = 29,
		WLW_GoodEnding = 30,
		GoSM_Prologue = 31, // madness
		GoSM_BadEnding = 32,
		GoSM_NormalEnding = 33,
		GoSM_GoodEnding = 34,
		VI_Prologue = 35, // vanishing
		VI_BadEnding = 36,
		VI_NormalEnding = 37,
		VI_GoodEnding = 38,
		AA_Prologue = 39, // the ancient one
		AA_BadEnding = 40,
		AA_NormalEnding = 41,
		AA_GoodEnding = 42,
		AA_SecretEnding = 43,
		AN_Prologue = 44, // asylum
		AN_GangLoss = 45,
		AN_GangWin = 46,
		AN_MonsterLoss = 47,
		AN_MonsterWin = 48,
		IFE_Prologue = 49, // innsmouth
		IFE_BadEnding = 50,
		IFE_NormalEnding = 51,
		IFE_GoodEnding = 52,
        /// <summary>
        /// Numbering jumps from 52 to 60 here, and later to 70, 90, 110 and 120; integers in the
        /// gaps have no member, so casting one gives an unnamed value.
        /// </summary>
        DR_Prologue = 60, //digging
        DR_BadEnding = 61,
        DR_NormalEnding = 62,
		DR_GoodEnding = 63,
        TD_Prologue = 70, //hideous
        TD_BadEnding = 71,
        TD_NormalEnding = 72,
        TD_GoodEnding = 73,
        TD_SecretEnding = 74,
        BCD_Prologue = 75, //black cat
        BCD_BadEnding = 76,
        BCD_NormalEnding = 77,
		BCD_GoodEnding = 78,
		BCD_SecretEnding = 79,
        A1050_Prologue = 90, //stealing chaurelle
        A1050_GoodEnding = 91,
        A1050_NormalEnding = 92,
        A1050_BadEnding = 93,
        HD_Prologue = 94, //union catholic house
        HD_HumansWin = 95,
        HD_DeepOnesWin = 96,
        HD_EveryoneLoses = 97,
        MSM_Prologue = 98,
        MSM_GoodEnding = 99,
        MSM_NormalEnding = 100,
        MSM_BadEnding = 101,
        OOT_Prologue = 110, // out of time
        OOT_GoodEnding = 111,
        OOT_NormalEnding = 112,
        OOT_BadEnding = 113,
        LST_Prologue = 120, // last stand
        LST_GoodEnding = 121,
        LST_EarlyLoss = 122,
        LST_LateLoss = 123,
        ITD_Prologue = 124, // in the dungeon
        ITD_GoodEnding = 125,
        ITD_NormalEnding = 126,
        ITD_BadEnding = 127,
        TJA_Prologue = 128, // the jewel of Ngranek
        TJA_GoodEnding = 129,
        TJA_NormalEnding = 130,
        TJA_BadEnding = 131,


    }

}
