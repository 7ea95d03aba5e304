using FENVIBEX.Common;

namespace HutongGames.PlayMaker.Actions
{
    /// <summary>
    /// Waits until the given number of rounds has passed since the action was entered.
    /// Upon success sends the specified event then exits
    /// </summary>
    [ActionCategory("Obsolete")]
    [Tooltip("Wait for the specified number of rounds.")]
    public class WaitForRoundDelay : FsmStateAction
    {
        private int _entryRound;

        [Tooltip("The number of rounds to wait")]
        public FsmInt Delay;

        [RequiredField]
        [Tooltip("Event fired when the condition is verfied.")]
        public FsmEvent continueEvent;

        private Condition _condition;

        public override void OnEnter()
        {
            UnregisterHandler();
            RegisterHandler();
            // The round at entry. The target is this round plus Delay: entered in round 3 with
            // Delay 2, the action continues when the round becomes 5.
            _entryRound = GameData.Round;
            // EqualTo means only the exact target round completes the wait.
            _condition = ConditionFactory.GetCondition(ConditionTarget.Round, ConditionOperator.EqualTo);
            // With Delay 0 the target is the round at entry, which no round change brings, so it is
            // checked at once.
            if (Delay.Value == 0)
            {
                OnIntVarChanged(_entryRound);
            }
        }

        public void OnIntVarChanged(int changed)
        {
            UnityEngine.Debug.Log("Int value changed : " + Delay.Value);
            // Delay is read on each change, so editing Delay during the wait moves the target
            // round.
            if (_condition(Delay.Value + _entryRound))
            {
                Fsm.ProcessEvent(this.continueEvent);
                UnregisterHandler();
                Finish();
            }
            else
            {
                UnityEngine.Debug.Log("Condition not satisfied we keep waiting.");
            }
        }

        public override void OnExit()
        {
            // A state left before the target round stops receiving round changes.
            UnregisterHandler();
        }

        private void RegisterHandler()
        {
            GameData.RegisterRoundChanged(OnIntVarChanged);
        }

        private void UnregisterHandler()
        {
            GameData.UnregisterRoundChanged(OnIntVarChanged);
        }
    }
}
