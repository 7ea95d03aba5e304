/// <summary>
/// Item pick modes: four random pools or an assigned item.
/// </summary>
public enum ItemSelectionMode
{
    RANDOM = 0,
    RANDOM_COMMON = 1,
    RANDOM_SPELL = 2,
    RANDOM_UNIQUE = 3,
    ASSIGNED = 4,
}
