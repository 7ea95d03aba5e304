/*
 * Enumerates attack kinds: unarmed, bladed, heavy, firearm and spell.
 */
namespace FENVIBEX.MoM
{
	public enum Attack_Type
	{
		UNARMED,
		BLADED,
		HEAVY,
		FIREARM,
		SPELL,
	}
}
