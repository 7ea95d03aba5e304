/*
 * Tells whether a menu lists monsters or items.
 */
namespace FENVIBEX.MoM.Actions
{
    public enum MenuType
    {
        Monster,
        Item,
    }
}
