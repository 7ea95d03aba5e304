/*
 * Waits on a bool variable: OnEnter checks it once and OnUpdate checks it again every frame until
 * it equals Value, then sends EventToFire and finishes. A variable set to None finishes at once
 * without sending any event.
 */
namespace FENVIBEX.Common.Actions
{
	using HutongGames.PlayMaker;

	[ActionCategory("FENVIBEX Common")]
	public class WaitForFlag : FsmStateAction
	{
		[Tooltip("The Bool variable to wait on.")]
		[RequiredField]
		[UIHint(UIHint.Variable)]
		public FsmBool boolVariable;

		[Tooltip("Event to send if the Flag is true changes.")]
		[RequiredField]
		public FsmEvent EventToFire;

		/// <summary>
		/// This is the value the variable must reach; it is true by default.
		/// </summary>
		public bool Value = true;
		
		public override void Reset()
		{
			boolVariable = null;
		}
		
		public override void OnEnter()
		{
			if (boolVariable.IsNone)
			{
				Finish();
				return;
			}
			
			CheckVariable();
		}
		
		public override void OnUpdate()
		{
			CheckVariable();
		}
		
		private void CheckVariable()
		{
			if(boolVariable.Value == Value)
			{
				Fsm.Event(EventToFire);
				Finish();
			}
		}
	}
}
