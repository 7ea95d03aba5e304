/*
 * Loads a table with key, English and French columns, then checks that a packet resolves its key
 * and both inserts in French. The constructor resets the engine, loads the table and chooses
 * English. Dispose puts English back so the language chosen here does not carry over.
 */
using System;
using FENVIBEX.Common;
using FENVIBEX.MoM;
using HutongGames.PlayMaker;
using UnityEngine;
using Xunit;

// A localized packet resolves its key and its inserts in the chosen language.
public class LocalizationPacketTests : IDisposable
{
	const string kWords = "KEY,English,French\n"
		+ "T_FOUND,\"Found {0} x {1}\",\"Trouvé {0} x {1}\"\n"
		+ "T_LAMP,a lamp,une lampe\n"
		+ "T_DOOR,A door,Une porte\n";

	public LocalizationPacketTests()
	{
		Fresh.Engine();
		Localization.LoadCSV(new TextAsset(kWords), true);
		Localization.language = "English";
	}

	public void Dispose()
	{
		Localization.language = "English";
	}

	// "Found {0} x {1}": a variable plus one, then another key.
	static MoM_LocalizationPacket FoundLamp()
	{
		MoM_LocalizationPacket packet = new MoM_LocalizationPacket("T_FOUND", LocalizationFilterType.Variable_Int);
		packet.Inserts[0].VariableInt = new FsmInt(2);
		packet.Inserts[0].Delta = 1;
		packet.Inserts[1].Filter = LocalizationFilterType.SpecificLocalizationKey;
		packet.Inserts[1].SpecificLocalizationKey = new LocalizationPacket("T_LAMP");
		return packet;
	}

	[Fact]
	public void LocalizationPacketResolvesItsKeyAndInsertsInTheChosenLanguage()
	{
		MoM_LocalizationPacket packet = FoundLamp();
		Localization.language = MenuOptions.GetNGUILanguageForCode("fr");
		// Worked example: the insert variable 2 plus Delta 1 gives 3, and T_LAMP in French fills
		// the second slot. The result is "Trouvé 3 x une lampe".
		Assert.Equal("Trouvé 3 x une lampe", packet.ResolveLocalization());
		Assert.Equal(2, packet.UniqueArgCount);
		// T_DOOR has no placeholders, so this packet must resolve to the plain French entry
		// whatever its filter.
		Assert.Equal("Une porte", new MoM_LocalizationPacket("T_DOOR", LocalizationFilterType.RandomInvestigator).ResolveLocalization());
	}
}
