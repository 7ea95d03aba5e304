/*
 * Builds comparison delegates for the PlayMaker actions. GetOperator maps a ConditionOperator to a
 * shared two-integer Operator, and GetCondition pairs that operator with a ConditionTarget to make
 * a one-argument Condition comparing the counter with its input. Each Condition reads its counter
 * when it is called, so it stays current as the game changes.
 */
using FENVIBEX.Common;
namespace HutongGames.PlayMaker.Actions
{
    public class ConditionFactory
    {
        private static Operator GreaterThan = (target, value) => target > value;
        private static Operator GreaterThanOrEqualTo = (target, value) => target >= value;
        private static Operator LesserThan = (target, value) => target < value;
        private static Operator LesserThanOrEqualTo = (target, value) => target <= value;
        private static Operator EqualTo = (target, value) => target == value;

        /// <summary>
        /// Returns null for any operator other than the five listed.
        /// </summary>
        public static Operator GetOperator(ConditionOperator op)
        {
            if( op == ConditionOperator.GreaterThan)
            {
                return GreaterThan;
            }
            else if(op == ConditionOperator.GreaterThanOrEqualTo)
            {
                return GreaterThanOrEqualTo;
            }
            else if(op == ConditionOperator.LesserThan)
            {
                return LesserThan;
            }
            else if(op == ConditionOperator.LesserThanOrEqualTo)
            {
                return LesserThanOrEqualTo;
            }
            else if(op == ConditionOperator.EqualTo)
            {
                return EqualTo;
            }
            return null;               
        }

        /// <summary>
        /// The counter is always the left operand. For example, with target Round and
        /// LesserThanOrEqualTo, calling the result with 4 during round 3 evaluates 3 &lt;= 4 and
        /// returns true. Any target not listed returns null.
        /// </summary>
        public static Condition GetCondition(ConditionTarget target, ConditionOperator op)
        {
            Operator func = GetOperator(op);
            if (target == ConditionTarget.Round)
            {
                return ((input) => func.Invoke(GameData.Round, input));
            }

            if (target == ConditionTarget.PlayerCount)
            {
                return ((input) => func.Invoke(GameData.PlayerCount, input));
            }

            if (target == ConditionTarget.MonsterCount)
            {
                // The monster count comes from the manager of node monsters rather than from
                // GameData.
                return ((input) => func.Invoke(Manager<FENVIBEX.MoM.MoM_NodeMonster>.Count, input));
            }

            if (target == ConditionTarget.TotalThreat)
            {
                return ((input) => func.Invoke(GameData.TotalThreat, input));
            }

            if (target == ConditionTarget.UnspentThreat)
            {
                return ((input) => func.Invoke(GameData.UnspentThreat, input));
            }

            return null;
        }
    }
}
