/*
 * Compares two integer variables with the chosen operator and sends TrueEvent or FalseEvent. The
 * static PerformCheck holds the comparison and can be called on its own.
 */
namespace FENVIBEX.MoM.Actions
{
	using HutongGames.PlayMaker;

	using FENVIBEX.Common.Actions;

	[ActionCategory("Mansions of Madness")]
	public class CheckConditionNew : FsmStateAction
	{
		[Tooltip("Target variable to compare")]
		[RequiredField]
		[UIHint(UIHint.Variable)]
		public FsmInt LeftSide;
		public ConditionOperator Operator;
		[Tooltip("Other variable")]
		[RequiredField]
		public FsmInt RightSide;
		[Tooltip("Event to fire if the condition is true")]
		[RequiredField]
		public FsmEvent TrueEvent;
		[Tooltip("Event to fire if the condition is true")]
		[RequiredField]
		public FsmEvent FalseEvent;

		public override void Reset()
		{
			LeftSide = null;
			RightSide = null;
			TrueEvent = null;
			FalseEvent = null;
		}

		public override void OnEnter()
		{
			// The action is marked finished first, and then exactly one event is sent.
			Finish();

			// A missing side counts as a failed check and sends FalseEvent.
			if(LeftSide == null || RightSide == null)
			{
				Fsm.Event(FalseEvent);
				return;
			}

			if(PerformCheck(Operator, LeftSide.Value, RightSide.Value))
			{
				Fsm.Event(TrueEvent);
			}
			else
			{
				Fsm.Event(FalseEvent);
			}
		}

		/// <summary>
		/// Returns value1 compared to value2 by op; for example, with 3 and 3, GreaterThan gives
		/// false and GreaterThanOrEqualTo gives true.
		/// </summary>
		public static bool PerformCheck(ConditionOperator op, int value1, int value2)
		{
			switch(op)
			{
				case ConditionOperator.EqualTo:
				{
					return value1 == value2;
				}
				case ConditionOperator.GreaterThan:
				{
					return value1 > value2;
				}
				case ConditionOperator.GreaterThanOrEqualTo:
				{
					return value1 >= value2;
				}
				case ConditionOperator.LesserThan:
				{
					return value1 < value2;
				}
				case ConditionOperator.LesserThanOrEqualTo:
				{
					return value1 <= value2;
				}
			}

			// Any operator not listed above gives false.
			return false;
		}
	}
}
