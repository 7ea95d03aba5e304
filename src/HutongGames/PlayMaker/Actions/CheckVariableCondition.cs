using UnityEngine;

using System;
using FENVIBEX.Common;

namespace HutongGames.PlayMaker.Actions
{
    /// <summary>
    /// Checks an integer variable against a value using the condition specified by the user.
    /// Sends the true or false event then exits
    /// </summary>
    [ActionCategory("Obsolete")]
    [Tooltip("Check the selected variable value against a condition and fires the specified true and false event. If the user doesn't specified an event TRUE and FALSE event are processed.")]
    public class CheckVariableCondition : FsmStateAction
    {
        public FsmEvent trueEvent;
        public FsmEvent falseEvent;

        [RequiredField]
        [Tooltip("Target variable to wait for")]
        public ConditionOperator conditionOperator;

        public FsmInt variable;
        public FsmInt value;

        public override void OnEnter()
        {
            Operator condition = ConditionFactory.GetOperator(conditionOperator);
            // variable is the left operand and value the right one. For example, LesserThan with 2
            // and 5 is true.
            if(condition(variable.Value, value.Value))
            {
                Fsm.ProcessEvent(trueEvent);
            }
            else
            {
                Fsm.ProcessEvent(falseEvent);
            }
            // One-shot: exactly one of the two events is processed, then the action finishes.
            this.Finish();
        }
    }
}
