/*
 * Compares LeftSide with RightSide through CheckConditionNew.PerformCheck on entry and then every
 * frame, sending ContinueEvent and finishing as soon as the check passes. If either side is null,
 * ContinueEvent is sent at once without any check.
 */
using HutongGames.PlayMaker;

namespace FENVIBEX.MoM.Actions
{
  /// <summary>
  /// Integer check.
  /// </summary>
  [ActionCategory("Obsolete")]
  public class WaitForNew : FsmStateAction
  {
    [RequiredField]
    [UIHint(UIHint.Variable)]
    [Tooltip("Target variable to compare")]
    public FsmInt LeftSide;

    public FENVIBEX.Common.Actions.ConditionOperator Operator;

    [RequiredField]
    [Tooltip("Other variable")]
    public FsmInt RightSide;

    [RequiredField]
    [Tooltip("Event to fire when continuing")]
    public FsmEvent ContinueEvent;

    /// <summary>
    /// Performs the integer check here
    /// </summary>
    public override void OnEnter()
    {
      if (this.LeftSide == null || this.RightSide == null)
      {
        Finish();
        Fsm.Event(this.ContinueEvent);
        return;
      }

      if (CheckConditionNew.PerformCheck(this.Operator, this.LeftSide.Value, this.RightSide.Value))
      {
        Finish();
        Fsm.Event(this.ContinueEvent);
      }
    }

    /// <summary>
    /// Performs the integer check here
    /// </summary>
    public override void OnUpdate()
    {
      // The check repeats every frame while the state is active, so a change on either side can
      // satisfy it.
      if (CheckConditionNew.PerformCheck(this.Operator, this.LeftSide.Value, this.RightSide.Value))
      {
        Finish();
        Fsm.Event(this.ContinueEvent);
      }
    }
  }
}
