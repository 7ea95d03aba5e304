/*
 * Compares two integer variables with a chosen operator when its state is entered, sends either
 * the true or the false event, and finishes at once so the check runs only once per entry. If
 * either side is null, the comparison is skipped and the true event is sent.
 */
using HutongGames.PlayMaker;

namespace FENVIBEX.Common.Actions
{
  /// <summary>
  /// Compares two integers and sends one of two events.
  /// </summary>
  [ActionCategory("FENVIBEX Common")]
  public class TestInt : FsmStateAction
  {
    [RequiredField]
    [UIHint(UIHint.Variable)]
    [Tooltip("Target variable to compare")]
    public FsmInt LeftSide;

    /// <summary>
    /// Chooses which comparison PerformIntCheck applies, always read as LeftSide operator
    /// RightSide.
    /// </summary>
    public ConditionOperator Operator;

    [RequiredField]
    [Tooltip("Other variable")]
    public FsmInt RightSide;

    [RequiredField]
    [Tooltip("Event to fire when true")]
    public FsmEvent TrueEvent;

    [RequiredField]
    [Tooltip("Event to fire when false")]
    public FsmEvent FalseEvent;

    /// <summary>
    /// Performs the integer check here
    /// </summary>
    public override void OnEnter()
    {
      if (this.LeftSide == null || this.RightSide == null)
      {
        Finish();
        Fsm.Event(this.TrueEvent);
        return;
      }

      Finish();
      if (PerformIntCheck(this.Operator, this.LeftSide.Value, this.RightSide.Value))
      {
        Fsm.Event(this.TrueEvent);
      }
      else
      {
        Fsm.Event(this.FalseEvent);
      }
    }

    /// <summary>
    /// Maps the operator to a comparison of value1 against value2. For example, GreaterThan with 5
    /// and 3 returns true, and any operator without a case returns false.
    /// </summary>
    private static bool PerformIntCheck(ConditionOperator op, int value1, int value2)
    {
      switch (op)
      {
        case ConditionOperator.EqualTo:
          return value1 == value2;
        case ConditionOperator.GreaterThan:
          return value1 > value2;
        case ConditionOperator.GreaterThanOrEqualTo:
          return value1 >= value2;
        case ConditionOperator.LesserThan:
          return value1 < value2;
        case ConditionOperator.LesserThanOrEqualTo:
          return value1 <= value2;
        default:
          return false;
      }
    }
  }
}
