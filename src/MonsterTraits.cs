/*
 * Monster traits as bit flags, bits 0 to 25, combined with bitwise or.
 */
using System;

[Flags]
public enum MonsterTraits
{
    /// <summary>
    /// None and NONE share the value zero, so they are interchangeable and ToString may return
    /// either name.
    /// </summary>
    None = 0,
    NONE = 0,
    Humanoid = (1 << 0),
    Beast = (1 << 1),
    Incorporeal = (1 << 2),
    Small = (1 << 3),
    Large = (1 << 4),
    Massive = (1 << 5),
    Human = (1 << 6),
    Caster = (1 << 7),
    Leader = (1 << 8),
    Undead = (1 << 9),
    Smart = (1 << 10),
    Fast = (1 << 11),
    Flying = (1 << 12),
    Aquatic = (1 << 13),
    Subterranean = (1 << 14),
    Arctic = (1 << 15),
    Interdimensional = (1 << 16),
    Tentacles = (1 << 17),
    Wings = (1 << 18),
    Tail = (1 << 19),
    Claws = (1 << 20),
    Mouths = (1 << 21),
    Unique = (1 << 22),
    Medium = (1 << 23),
    Huge = (1 << 24),
    Fleshless = (1 << 25),
}
