/*
 * Item traits as bit flags, bits 0 to 17, combined with bitwise or.
 */
using System;

[Flags]
public enum ItemTraits
{
    /// <summary>
    /// Zero means no traits; HasFlag(NONE) is true for every value, so test for no traits with
    /// equality instead.
    /// </summary>
    NONE = 0,
    Weapon = (1 << 0),
    HeavyWeapon = (1 << 1),
    BladedWeapon = (1 << 2),
    Firearm = (1 << 3),
    Recovery = (1 << 4),
    Book = (1 << 5),
    Tool = (1 << 6),
    LightSource = (1 << 7),
    Trinket = (1 << 8),
    Powerful = (1 << 9),
    Weak = (1 << 10),
    Utility = (1 << 11),
    AttackSpell = (1 << 12),
    Small = (1 << 13),
    Large = (1 << 14),
    Outdoor = (1 << 15),
    Household = (1 << 16),
    Illicit = (1 << 17),
}
