/*
 * Chooses whether spells, common items, or both are offered.
 */
namespace FENVIBEX.MoM
{
    public enum ItemFilter
    {
        Spells_And_Common_Items,
        Spells,
        Common_Items,
    }
}
