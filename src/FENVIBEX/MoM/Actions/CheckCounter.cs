/*
 * Compares an integer against a list of thresholds and sends the event of every entry whose input
 * is at least the value. It then sends the last entry's event again.
 */
namespace FENVIBEX.MoM.Actions
{
	using System;
	using HutongGames.PlayMaker;

	[ActionCategory("Mansions of Madness")]
	[Tooltip("Check the variable value against a list of Input values and fires the respective outEvent on this state machine.")]
	public class CheckCounter : FsmStateAction
	{
		[Tooltip("Localization key for the message text.")]
		[RequiredField]
		public FsmInt variable;

		[RequiredField]
		[Tooltip("Events fired by the action")]
		public CounterResult[] values;

		public override void OnEnter()
		{
			Finish();

			if(variable != null && values != null)
			{
				for(int i=0; i<values.Length; i++)
				{
					if(values[i] != null && values[i].input != null)
					{
						// For inputs 2, 5 and 9 and a value of 4, the entries for 5 and 9 both
						// match and their events go out, followed again by the event for 9.
						if(variable.Value <= values[i].input.Value)
						{
							Fsm.Event(values[i].outEvent);
						}
					}
				}

				Fsm.Event(values[values.Length - 1].outEvent);
			}
		}
	}

	/// <summary>
	/// Holds one threshold and the event sent for it.
	/// </summary>
	[System.Serializable]
	public class CounterResult
	{
		public FsmInt input;
		public FsmEvent outEvent;
	}
}
