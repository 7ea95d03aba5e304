/*
 * Tests one game counter, chosen by target, against the variable's value once on entry, processes
 * the matching true or false event and finishes. The condition comes from ConditionFactory in the
 * same namespace, which puts the counter on the left, so GreaterThan with a variable of 2 asks
 * whether the counter exceeds 2.
 */
using UnityEngine;

using System;
using FENVIBEX.Common;

namespace HutongGames.PlayMaker.Actions
{
    /// <summary>
    /// Checks a variable from GameData against a condition specified by the user.
    /// Sends the true or false event then exits
    /// </summary>
    [ActionCategory("Obsolete")]
    [Tooltip("Check the selected variable value against a condition and fires the specified true and false event. If the user doesn't specified an event TRUE and FALSE event are processed.")]
    public class CheckCondition : FsmStateAction
    {
        [RequiredField]
        [Tooltip("Target variable to wait for")]
        public ConditionTarget target;

        public FsmEvent trueEvent;
        public FsmEvent falseEvent;

        public FsmInt variable;

        [RequiredField]
        [Tooltip("Target variable to wait for")]
        public ConditionOperator conditionOperator;

        public override void OnEnter()
        {
            Condition condition = ConditionFactory.GetCondition(target, conditionOperator);

            if (!condition(variable.Value))
            {
                if (falseEvent != null)
                {
                    Fsm.ProcessEvent(falseEvent);
                }
                else
                {
                    // With no falseEvent set, a new event named FALSE is processed instead, and
                    // TRUE in the branch below works the same way.
                    Fsm.ProcessEvent(new FsmEvent("FALSE"));
                }
            }
            else
            {
                if (trueEvent != null)
                {
                    Fsm.ProcessEvent(trueEvent);
                }
                else
                {
                    Fsm.ProcessEvent(new FsmEvent("TRUE"));
                }
            }
            // Finish runs after either branch, so the action evaluates only once per state entry.
            this.Finish();
        }
    }
}
