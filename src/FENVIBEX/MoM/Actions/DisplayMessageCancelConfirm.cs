/*
 * Shows a message with confirm and cancel buttons and turns the player's decision into an FSM
 * event. On confirm the message is logged and the confirm label's key is cached for the current
 * round. Either way the view hides first; its callback finishes the action and only then sends
 * CONFIRM or CANCEL, skipping the event when there is no FSM.
 */
using UnityEngine;
using HutongGames.PlayMaker;

namespace FENVIBEX.MoM.Actions
{
	[ActionCategory("Mansions of Madness")]
	public class DisplayMessageCancelConfirm : DisplayMessage
	{
		public LocalizationPacket ConfirmLabel = new LocalizationPacket()
		{
			Key = "UI_CONFIRM"
		};

		public LocalizationPacket CancelLabel = new LocalizationPacket()
		{
			Key = "UI_CANCEL"
		};

		protected override void PerformAction()
		{
			BeginDisplayMessage(MessageSource);
	
			MessageViewManager.ShowConfirmCancel(Message, new ConfirmCancelLocalization(this.ConfirmLabel, this.CancelLabel), 
												this.GetStyle(), this.GetPlacement(), this.OnDecision);
		}

		protected override void OnHideFinished()
		{
			FinishAction();
		}

		private void OnDecision(bool confirmed)
		{
			if(confirmed)
			{
				LogMessage();
				
				if(ConfirmLabel != null)
				{
					MoM_MasterMessageCache.AddMessage(GameData.Round, ConfirmLabel.Key);
				}
			}

			MessageViewManager.Hide(true, () => 
			{
				OnHideFinished();
				
				if (Fsm != null)
				{
					if (confirmed)
					{
						Fsm.Event("CONFIRM");
					}
					else
					{
						Fsm.Event("CANCEL");
					}
				}
			});
		}
	}
}
