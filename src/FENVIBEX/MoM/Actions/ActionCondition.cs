/*
 * Declares integer predicate delegates and the game quantities a condition can test.
 */
namespace FENVIBEX.MoM.Actions
{
    public delegate bool Condition(int input);
    public delegate bool Operator(int input, int value);

    public enum ConditionTarget
    {
        Round,
        PlayerCount,
        MonsterCount,
        TotalThreat,
        UnspentThreat,
        ActivatingMonsterCount,
        /// <summary>
        /// Shares value zero with Round, so both names are equal.
        /// </summary>
        TurnCount = Round,
    }

}
