/*
 * Waits until a game counter, chosen by target, compares as required against a given value, then
 * sends continueEvent and finishes. On entry it subscribes OnIntVarChanged to the GameData change
 * notification for that counter, builds a condition with the nested ConditionFactory and tests it
 * once. Each later notification tests the condition again. The factory turns an operator and a
 * target into a Condition that reads the counter's current value every time it is called. The
 * subscription is removed once the condition holds, and again when the state exits.
 */
using HutongGames.PlayMaker;
using FENVIBEX.Common;

namespace FENVIBEX.MoM.Actions
{
    /// <summary>
    /// Waits for an variable from GameData to validate a condition specified by the user.
    /// Upon success sends the specified event then exits
    /// </summary>
    [ActionCategory("Obsolete")]
    [Tooltip("Wait for the selected variable (# of Rounds, Player Count, Monster Count, Total Threat, Unspent Threat) to validate a condition and fires the specify event.")]
    public class WaitFor : FsmStateAction
    {
        [RequiredField]
        [Tooltip("Target variable to wait for")]
        public ConditionTarget target;

        [RequiredField]
        [Tooltip("Target variable to wait for")]
        public Common.Actions.ConditionOperator conditionOperator;

        public FsmInt value;

        [RequiredField]
        [Tooltip("Event fired when the condition is verfied.")]
        public FsmEvent continueEvent;

        /// <summary>
        /// Built in OnEnter, it compares the live counter (left) with its input (right), so each
        /// call sees the counter's value at that moment.
        /// </summary>
        private Condition _condition;

        public override void OnEnter()
        {
            //First Unregister we don't know who could registered us.
            UnregisterHandler();
            // Only TurnCount, MonsterCount, TotalThreat and UnspentThreat subscribe to a
            // notification. For PlayerCount and ActivatingMonsterCount the condition is tested
            // only on entry.
            RegisterHandler();
            _condition = ConditionFactory.GetCondition(target, conditionOperator);

            // With no value set, the entry test is skipped and the action waits for a change
            // notification.
            if (value != null)
            {
                if (_condition(value.Value))
                {
                    FinishAction();
                }
            }
        }

        /// <summary>
        /// The passed value is not used, because the condition rereads the counter itself and tests
        /// it against value.Value at notification time. For example, with TotalThreat,
        /// GreaterThanOrEqualTo and a value of 6, a notification after threat reaches 6 sends
        /// continueEvent.
        /// </summary>
        public void OnIntVarChanged(int changed)
        {
            if (_condition(value.Value))
            {
                FinishAction();
            }
        }

        public override void OnExit()
        {
            // A state left before the condition holds stops receiving counter changes.
            UnregisterHandler();
        }

        /// <summary>
        /// Each target maps to at most one GameData registration, and targets not listed here
        /// register nothing.
        /// </summary>
        private void RegisterHandler()
        {
            if (target == ConditionTarget.TurnCount)
            {
                GameData.RegisterRoundChanged(OnIntVarChanged);
            }
            if (target == ConditionTarget.MonsterCount)
            {
                GameData.RegisterMonsterCountChanged(OnIntVarChanged);
            }
            if (target == ConditionTarget.TotalThreat)
            {
                GameData.RegisterTotalThreatChanged(OnIntVarChanged);
            }
            if (target == ConditionTarget.UnspentThreat)
            {
                GameData.RegisterUnspentThreatChanged(OnIntVarChanged);
            }
        }

        /// <summary>
        /// Mirrors RegisterHandler target by target, so the same delegate that was added is the one
        /// removed.
        /// </summary>
        private void UnregisterHandler()
        {
            if (target == ConditionTarget.TurnCount)
            {
                GameData.UnregisterRoundChanged(OnIntVarChanged);
            }
            if (target == ConditionTarget.MonsterCount)
            {
                GameData.UnregisterMonsterCountChanged(OnIntVarChanged);
            }
            if (target == ConditionTarget.TotalThreat)
            {
                GameData.UnregisterTotalThreatChanged(OnIntVarChanged);
            }
            if (target == ConditionTarget.UnspentThreat)
            {
                GameData.UnregisterUnspentThreatChanged(OnIntVarChanged);
            }
        }

        /// <summary>
        /// Unsubscribes after sending the event so no later notification tests the condition again,
        /// then marks the action finished.
        /// </summary>
        private void FinishAction()
        {
            Fsm.ProcessEvent(this.continueEvent);
            UnregisterHandler();
            Finish();
        }
    }

    /// <summary>
    /// Turns a ConditionOperator into a two-argument Operator and, paired with a target, into a
    /// one-argument Condition. Each comparison delegate is created once and shared by every caller.
    /// </summary>
    public class ConditionFactory
    {
        private static Operator GreaterThan = (target, value) => target > value;
        private static Operator GreaterThanOrEqualTo = (target, value) => target >= value;
        private static Operator LesserThan = (target, value) => target < value;
        private static Operator LesserThanOrEqualTo = (target, value) => target <= value;
        private static Operator EqualTo = (target, value) => target == value;

        /// <summary>
        /// Returns the shared delegate for the operator, or null for any operator not matched
        /// below.
        /// </summary>
        public static Operator GetOperator(Common.Actions.ConditionOperator op)
        {
            if (op == Common.Actions.ConditionOperator.GreaterThan)
            {
                return GreaterThan;
            }
            else if (op == Common.Actions.ConditionOperator.GreaterThanOrEqualTo)
            {
                return GreaterThanOrEqualTo;
            }
            else if (op == Common.Actions.ConditionOperator.LesserThan)
            {
                return LesserThan;
            }
            else if (op == Common.Actions.ConditionOperator.LesserThanOrEqualTo)
            {
                return LesserThanOrEqualTo;
            }
            else if (op == Common.Actions.ConditionOperator.EqualTo)
            {
                return EqualTo;
            }
            return null;
        }

        /// <summary>
        /// Each returned closure reads its counter when it is invoked, not when it is built, so one
        /// Condition can be reused as the counter changes. For LesserThan and TurnCount, calling it
        /// with 5 while the round is 3 evaluates 3 &lt; 5 and returns true. Any target not matched
        /// returns null.
        /// </summary>
        public static Condition GetCondition(ConditionTarget target, Common.Actions.ConditionOperator op)
        {
            Operator func = GetOperator(op);
            if (target == ConditionTarget.TurnCount)
            {
                return ((input) => func.Invoke(GameData.Round, input));
            }

            if (target == ConditionTarget.PlayerCount)
            {
                return ((input) => func.Invoke(GameData.PlayerCount, input));
            }

            if (target == ConditionTarget.MonsterCount)
            {
                return ((input) => func.Invoke(Manager<MoM_NodeMonster>.Count, input));
            }

            if (target == ConditionTarget.TotalThreat)
            {
                return ((input) => func.Invoke(GameData.TotalThreat, input));
            }

            if (target == ConditionTarget.UnspentThreat)
            {
                return ((input) => func.Invoke(GameData.UnspentThreat, input));
            }

            if (target == ConditionTarget.ActivatingMonsterCount)
            {
                // This count is computed by the monster manager on each call rather than read from
                // GameData.
                return ((input) => func.Invoke(MoM_MonsterManager.GetCountThatWillActivate(), input));
            }

            return null;
        }
    }
}
