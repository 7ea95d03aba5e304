using HutongGames.PlayMaker;
using FENVIBEX.Common;

namespace FENVIBEX.MoM.Actions
{
    /// <summary>
    /// Waits for the specified number of rounds.
    /// Upon success sends the specified event, or finishes when there is none
    /// </summary>
    [ActionCategory("Mansions of Madness")]
    [Tooltip("Wait for the specified number of rounds.")]
    public class WaitForRoundDelay : FsmStateAction
    {
        #region Private member
        private int _entryRound;
        #endregion

        [Tooltip("The number of rounds to wait")]
        public FsmInt Delay;

        [RequiredField]
        [Tooltip("Event fired when the condition is verfied.")]
        public FsmEvent continueEvent;

        private Condition _condition;

        public override void OnEnter()
        {
            // A null Delay or a Delay of 0 or less means no waiting. The event is sent if one is
            // set, otherwise the action just finishes.
            if (Delay != null)
            {
                if (Delay.Value <= 0)
                {
                    if (continueEvent != null)
                    {
                        Fsm.Event(continueEvent);
                    }
                    else
                    {
                        Finish();
                    }
                }
                else
                {
                    _entryRound = GameData.Round;
                    RegisterHandler();
                }
            }
            else
            {
                if (continueEvent != null)
                {
                    Fsm.Event(continueEvent);
                }
                else
                {
                    Finish();
                }
            }
        }

        public void OnIntVarChanged(int changed)
        {
            if (Delay != null)
            {
                // The rounds are counted from the round at entry, so Delay itself stays as set.
                // With Delay 2 entered in round 3, the wait is over when the round becomes 5.
                if (changed - _entryRound >= this.Delay.Value)
                {
                    // Stop receiving round changes once the wait is over.
                    UnregisterHandler();
                    if (continueEvent != null)
                    {
                        Fsm.Event(continueEvent);
                    }
                    else
                    {
                        Finish();
                    }
                }
            }
        }

        public override void OnExit()
        {
            // A state left before the wait is over stops receiving round changes.
            UnregisterHandler();
        }

        private void RegisterHandler()
        {
            // Unregistering first keeps a re-entered state from subscribing the handler twice.
            UnregisterHandler();
            GameData.RegisterRoundChanged(OnIntVarChanged);
        }

        private void UnregisterHandler()
        {
            GameData.UnregisterRoundChanged(OnIntVarChanged);
        }
    }
}
