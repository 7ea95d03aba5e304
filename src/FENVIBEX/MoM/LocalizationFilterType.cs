/*
 * Kinds of value a localization filter draws from: game objects, typed variables, player count or
 * keys.
 */
namespace FENVIBEX.MoM
{
	public enum LocalizationFilterType
	{
		RandomInvestigator,
		MostRecentItem,
		RandomItem,
		MostRecentMonster,
		RandomMonster,
		RandomTile,
		RandomRoom,
		Variable_Bool,
		Variable_Int,
        PlayerCount,
        RandomLocalizationKey,
        SpecificLocalizationKey,
        Variable_String,
        SpecificInvestigatorId,
    }
}
