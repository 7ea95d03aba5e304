/*
 * Shows a localized message popup anchored on an optional source object. When the player moves on,
 * the message is logged and the popup hidden; once hidden, the action finishes and sends NEXT to
 * its FSM.
 */
namespace FENVIBEX.MoM.Actions
{
	using HutongGames.PlayMaker;

	using UnityEngine;

	using FENVIBEX.Common;

	[ActionCategory("Mansions of Madness")]
	public class DisplayMessage : DisplayMessageBase
	{
		[HutongGames.PlayMaker.Tooltip("The source of the message")]
		public FsmGameObject MessageSource;

		/// <summary>
		/// Clears the source object before the base class clears the message key and cached
		/// sources.
		/// </summary>
		public override void Reset()
		{
			if(MessageSource != null)
			{
				MessageSource.Value = null;
			}
			base.Reset();
		}

		protected override void PerformAction()
		{
			this.BeginDisplayMessage(MessageSource);
			MessageViewManager.ShowNormal(
				this.Message, 
				this.GetStyle(),
				this.GetPlacement(),
				this.OnProgress);
		}

		/// <summary>
		/// Finish is called before NEXT is sent.
		/// </summary>
		protected virtual void OnHideFinished()
		{
			this.FinishAction();

			if(Fsm != null)
			{
				Fsm.Event("NEXT");
			}
		}

		private void OnProgress()
		{
			this.LogMessage();
			MessageViewManager.Hide(true, this.OnHideFinished);
		}
	}
}
