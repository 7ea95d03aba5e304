/*
 * Shows a message with a list of choices plus a cancel option and turns the picked choice into an
 * FSM event. The view reports cancel as a null item: the view hides, the action finishes and the
 * cancel choice's event fires, with nothing logged. A real choice logs the message and caches its
 * localization key for the current round. Its own event then fires once the hide callback has run
 * FinishAction.
 */
using UnityEngine;
using HutongGames.PlayMaker;

namespace FENVIBEX.MoM.Actions
{
	[ActionCategory("Mansions of Madness")]
	[Tooltip("This message allows to display a message to the user with multiple choice. \n"+
		"The events CHOICE_n can be used to trigger the next state using the choice selected by the user.")]
	public class DisplayMessageMultipleChoice : DisplayMessage
	{
		[RequiredField]
		[Tooltip("The key and event for each option")]
		public MessageChoiceItem[] Choices;

		[RequiredField]
		[Tooltip("The choice to cancel the interaction")]
		public MessageChoiceItem CancelChoice;

		protected override void PerformAction() 
		{
			BeginDisplayMessage(MessageSource);
			MessageViewManager.ShowMultipleChoiceMessage(Message, GetStyle(), GetPlacement(), Choices, CancelChoice, OnChoice);
		}

		protected override void OnHideFinished()
		{
			FinishAction();
		}
		
		private void OnChoice(MessageChoiceItem item) 
		{
			if(item == null)
			{
				MessageViewManager.Hide(true, () => 
				{
					OnHideFinished();

					if(CancelChoice != null) 
						Fsm.Event(CancelChoice.Event);
				});
			}
			else
			{
				LogMessage();

				if(item.Localization != null)
				{
					MoM_MasterMessageCache.AddMessage (GameData.Round, item.Localization.Key);
				}
			
				MessageViewManager.Hide(true, () => 
				{
					OnHideFinished();

					if(item != null && item.Event != null) 
						Fsm.Event(item.Event);
				});
			}
		}
	}
}
