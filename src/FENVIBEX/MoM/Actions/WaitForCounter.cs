/*
 * Each frame, watches an FSM integer and, whenever it differs from the last value seen, compares
 * it with another integer using the chosen operator. Once the comparison holds, the action sends
 * continueEvent and finishes.
 */
using HutongGames.PlayMaker;
using FENVIBEX.Common;

namespace FENVIBEX.MoM.Actions
{
    /// <summary>
    /// Waits for an integer variable to validate a condition specified by the user.
    /// Upon success sends the specified event then exits
    /// </summary>
    [ActionCategory("Mansions of Madness")]
    [Tooltip("Wait for the selected variable (# of Rounds, Player Count, Monster Count, Total Threat, Unspent Threat) to validate a condition and fires the specify event.")]
    public class WaitForCounter : FsmStateAction
    {
        [RequiredField]
        [Tooltip("Target value that is evaluated by this action")]
        public FsmInt variable;

        [RequiredField]
        [Tooltip("Operator ")]
        public Common.Actions.ConditionOperator conditionOperator;

        [RequiredField]
        [Tooltip("Variable used if the Target is PlayMakerGolbal.")]
        public FsmInt value;

        [RequiredField]
        [Tooltip("Event fired when the condition is verfied.")]
        public FsmEvent continueEvent;

        private Operator _condition;
        /// <summary>
        /// Holds the last value of variable that was tested, and is reset to -1 on entry.
        /// </summary>
        private int _previousValue;

        public override void OnEnter()
        {
            this._condition = ConditionFactory.GetOperator(conditionOperator);
            // Setting -1 makes the first update test the condition, unless variable is already -1,
            // in which case testing waits until it changes.
            this._previousValue = -1;
        }


        public override void OnUpdate()
        {
            // Only a change to variable triggers a test, so a change to value alone does not.
            if (variable.Value != this._previousValue)
            {
                this._previousValue = variable.Value;
                if (_condition(this._previousValue, value.Value))
                {
                    Fsm.ProcessEvent(this.continueEvent);
                    Finish();
                }
            }
        }
    }
}
