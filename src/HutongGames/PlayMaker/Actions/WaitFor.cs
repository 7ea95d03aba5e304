/*
 * Waits until a game counter, chosen by target, meets a comparison against value, then processes
 * continueEvent and finishes. On entry it subscribes OnIntVarChanged to the GameData change
 * notification for that counter, builds the condition with ConditionFactory and tests it once.
 * Each notification tests it again. Only Round, MonsterCount, TotalThreat and UnspentThreat have
 * notifications here, so PlayerCount is tested only on entry.
 */
using UnityEngine;
using FENVIBEX.Common;

namespace HutongGames.PlayMaker.Actions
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
        public ConditionOperator conditionOperator;

        public FsmInt value;

        [RequiredField]
        [Tooltip("Event fired when the condition is verfied.")]
        public FsmEvent continueEvent;

        /// <summary>
        /// Compares the live counter (left) with its input (right), as built by
        /// ConditionFactory.GetCondition.
        /// </summary>
        private Condition _condition;

        public override void OnEnter()
        {
            //First Unregister we don't know who could registered us.
            UnregisterHandler();
            RegisterHandler();
            _condition = ConditionFactory.GetCondition(target, conditionOperator);

            // Without a value, the entry test is skipped and the action waits for a notification.
            if (value != null)
            {
                if (_condition(value.Value))
                {
                    FinishAction();
                }
            }
        }

        /// <summary>
        /// The passed value is ignored because the condition rereads the counter. For example, with
        /// UnspentThreat, EqualTo and a value of 0, a notification after threat drops to 0 finishes
        /// the action.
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

        private void RegisterHandler()
        {
            if (target == ConditionTarget.Round)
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
        /// Matches RegisterHandler target for target, so the same subscription is removed.
        /// </summary>
        private void UnregisterHandler()
        {
            if (target == ConditionTarget.Round)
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
        /// Unsubscribes after processing the event so no further notification retests the
        /// condition, then finishes.
        /// </summary>
        private void FinishAction()
        {
            Fsm.ProcessEvent(this.continueEvent);
            UnregisterHandler();
            Finish();
        }
    }
}
