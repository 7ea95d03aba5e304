/*
 * Enumerates puzzle kinds and abilities, and an interface exposing a readable and writable
 * moves-remaining counter.
 */
namespace FENVIBEX.MoM
{
    public enum PuzzleAbilityType
    {
        Strength,
        Agility,
        Observation,
        Lore,
        Influence,
        Will,
    }

    public enum PuzzleType
    {
        Slide,
        Lock,
        Code,
        Pipe,
        Rotate,
    }

    public interface IPuzzle
    {
        int MovesRemaining { get; set; }
    }
}
