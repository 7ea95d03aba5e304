/*
 * Obsolete action that builds a condition from the chosen target and operator, applies it to the
 * integer variable, and processes the true or false event before finishing.
 */
namespace FENVIBEX.MoM.Actions
{
	using System;
	using HutongGames.PlayMaker;

	using FENVIBEX.Common.Actions;

	[ActionCategory("Obsolete")]
	[Tooltip("Check the selected variable value against a condition and fires the specified true and false event. If the user doesn't specified an event TRUE and FALSE event are processed.")]
	public class CheckCondition : FsmStateAction
	{

		[Tooltip("Target variable to wait for")]
		[RequiredField]
		public ConditionTarget target;
		public FsmEvent trueEvent;
		public FsmEvent falseEvent;

		public FsmInt variable;

		[Tooltip("Target variable to wait for")]
		[RequiredField]
		public FENVIBEX.Common.Actions.ConditionOperator conditionOperator;

		public override void OnEnter()
		{

			Condition condition = ConditionFactory.GetCondition(target, conditionOperator);

			// When no event is assigned for an outcome, a new event named FALSE or TRUE is created
			// and processed in its place, so states can route on those names.
			if(!condition.Invoke(variable.Value))
			{
				if(falseEvent != null)
					Fsm.ProcessEvent(falseEvent);
				else
					Fsm.ProcessEvent(new FsmEvent("FALSE"));
				
			}
			else
			{
				if(trueEvent != null)
					Fsm.ProcessEvent(trueEvent);
				else
					Fsm.ProcessEvent(new FsmEvent("TRUE"));
			}

			Finish();
		}
	}
}
