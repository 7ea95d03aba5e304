using UnityEngine;
using HutongGames.PlayMaker;
using FENVIBEX.Common.Actions;

namespace FENVIBEX.MoM.Actions
{
	[ActionCategory("Mansions of Madness")]
	[Tooltip("This message allows to display a message to the user with multiple choice. \n"+
		"The events CHOICE_n can be used to trigger the next state using the choice selected by the user.")]
	public class DisplayMessageChallenge : DisplayMessage
	{
		public FsmInt Sum;
		
		[RequiredField]
		[Tooltip("The amounts and events for certain RunningSums")]
		public ChallengeResultPairs[] ResultPairs;
		
		[System.Serializable]
		public class ChallengeResultPairs
		{
			public int Sum;
			public FsmEvent Event;
		}
		
		protected override void PerformAction() 
		{
			BeginDisplayMessage(MessageSource);
			MessageViewManager.ShowChallengeMessage (Message, GetStyle(), GetPlacement(), OnResult, OnValueChanged);
		}
		
		private void OnResult() 
		{
			LogMessage();
			// The final running number is logged through the UI_NUMBER localization as an integer
			// insert.
			FsmInt finalSum = new FsmInt (Sum.Value);
			MoM_LocalizationPacket loc = new MoM_LocalizationPacket("UI_NUMBER", LocalizationFilterType.Variable_Int);
			loc.Inserts[0].VariableInt = finalSum;
			loc.ResolveLocalization ();
			
			MoM_MasterMessageCache.AddMessage (GameData.Round, loc);
			MessageViewManager.Hide(true, OnHideFinished);
		}
		
		protected override void OnHideFinished()
		{
			FinishAction();

			FsmEvent targetEvent = GetResultEvent(this.ResultPairs, Sum.Value);
	
			if(targetEvent != null)
			{
				Fsm.Event(targetEvent);
			}
		}
		
		/// <summary>
		/// Picks the first pair whose Sum is at or above the running sum, so pairs belong in
		/// ascending order. Example: thresholds 2, 5, 8 and sum 6 give the event paired with 8. A
		/// sum above every threshold falls through to the last pair; no pairs give no event.
		/// </summary>
		public static FsmEvent GetResultEvent(ChallengeResultPairs[] pairs, int sum)
		{
			if(pairs != null && pairs.Length > 0)
			{
				for(int i = 0; i < pairs.Length; ++i)
				{
					if(pairs[i] != null && sum <= pairs[i].Sum)
					{
						return pairs[i].Event;
					}
				}
				return pairs[pairs.Length-1].Event;
			}
			return null;
		}
		
		private void OnValueChanged(int delta)
		{
			if(Sum != null)
			{
				// Keeps the running number within 0..99 whatever the step size, so a sum never
				// goes negative.
				Sum.Value = Mathf.Clamp(Sum.Value + delta, 0, 99);
			}
		}
	}
}
