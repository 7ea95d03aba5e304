/*
 * Lists the five comparisons a condition can make between two integers.
 */
namespace FENVIBEX.Common.Actions
{
    public enum ConditionOperator
    {
        GreaterThan,
        GreaterThanOrEqualTo,
        LesserThan,
        LesserThanOrEqualTo,
        EqualTo,
    }
}
