/*
 * Routes popup requests to the message popup held by the instance in s_instance. Each Show method
 * hides any current message, then, if an instance exists, hands its arguments to the popup; with
 * none, the call does nothing. Hiding clears the popup's callbacks so a closed message cannot fire
 * them, and _isHiding stops a new hide from starting while a tweened one waits half a second.
 */
using UnityEngine;
using FENVIBEX.Common;
using System;
using System.Collections;

namespace FENVIBEX.MoM {

	/// <summary>
	/// Every static member looks up s_instance with an as cast, which yields null when it is
	/// missing or of another type.
	/// </summary>
	public class MessageViewManager : SingletonBehaviour<MessageViewManager>
	{
		[SerializeField]
		private MoM_MessagePopup _messagePopup;
		/// <summary>
		/// Untweened hides reset this before ImplHide returns; tweened ones only when CoroutineHide
		/// ends.
		/// </summary>
		private bool _isHiding;

		#region MonoBehaviour

		void Start()
		{
			// Starts hidden, untweened and with no callback, so _isHiding ends false.
			ImplHide(false, null);
		}

		#endregion

		#region Interface

		/// <summary>
		/// Displays the provided message localization ontop
		/// of the game.
		/// </summary>
		public static void ShowNormal(
			LocalizationPacket messageLocalization,
			PopupStyle style,
			PopupPlacement placement,
			MoM_MessagePopup.ProgressDelegate progressCallback)
		{
			// Hiding first drops the previous message's callbacks, so it cannot answer on behalf
			// of the new one.
			MessageViewManager.Hide();

			MessageViewManager mgr = MessageViewManager.s_instance as MessageViewManager;
			if (mgr != null)
			{
				mgr._messagePopup.ShowNormalMessage(
					messageLocalization,
					style,
					placement,
					progressCallback);
			}
		}

		/// <summary>
		/// Displays the provided message localization ontop
		/// of the game, with yes/no choices.
		/// </summary>
		public static void ShowConfirmCancel(
			LocalizationPacket messageLocalization,
			ConfirmCancelLocalization popupLocalization,
			PopupStyle style,
			PopupPlacement placement,
			MoM_MessagePopup.DecisionDelegate decisionCallback)
		{
			MessageViewManager.Hide();

			MessageViewManager mgr = MessageViewManager.s_instance as MessageViewManager;
			if (mgr != null)
			{
				mgr._messagePopup.ShowConfirmCancelMessage(
					messageLocalization,
					popupLocalization,
					style,
					placement,
					decisionCallback);
			}
		}

		/// <summary>
		/// Displays the provided message localization ontop
		/// of the game, with a set of multiple choices presented.
		/// </summary>
		public static void ShowMultipleChoiceMessage(
			LocalizationPacket messageLocalization,
			PopupStyle style,
			PopupPlacement placement,
			MessageChoiceItem[] choices,
			MessageChoiceItem cancelChoice,
			MoM_MessagePopup.ChoiceSelectedDelegate choiceCallback)
		{
			MessageViewManager.Hide();

			MessageViewManager mgr = MessageViewManager.s_instance as MessageViewManager;
			if (mgr != null)
			{
				mgr._messagePopup.ShowMultipleChoiceMessage(
					messageLocalization,
					style,
					placement,
					choices,
					cancelChoice,
					choiceCallback);
			}
		}

		/// <summary>
		/// Displays the provided message localization ontop
		/// of the game, with a challenge presented.
		/// </summary>
		public static void ShowChallengeMessage(
			LocalizationPacket messageLocalization,
			PopupStyle style,
			PopupPlacement placement,
			MoM_MessagePopup.ChallengeResultDelegate resultCallback,
			MoM_MessagePopup.ChallengeValueChangedDelegate valueChangedCallback)
		{
			MessageViewManager.Hide();

			MessageViewManager mgr = MessageViewManager.s_instance as MessageViewManager;
			if (mgr != null)
			{
				mgr._messagePopup.ShowChallengeMessage(
					messageLocalization,
					style,
					placement,
					resultCallback,
					valueChangedCallback);
			}
		}

		public static void Hide()
		{
			MessageViewManager mgr = MessageViewManager.s_instance as MessageViewManager;
			if (mgr != null)
			{
				mgr.ImplHide(false, null);
			}
		}

		public static void Hide(bool tween, Action finishedCallback)
		{
			MessageViewManager mgr = MessageViewManager.s_instance as MessageViewManager;
			if (mgr != null)
			{
				mgr.ImplHide(tween, finishedCallback);
			}
		}

		public static bool IsVisible
		{
			get
			{
				MessageViewManager mgr = MessageViewManager.s_instance as MessageViewManager;
				if (mgr == null)
					return false;

				// activeInHierarchy is false if the popup or any parent object is inactive.
				if (mgr._messagePopup != null)
					return mgr._messagePopup.gameObject.activeInHierarchy;

				return false;
			}
		}
		#endregion

		#region SingletonBehaviour

		protected override void Initialize()
		{

		}

		#endregion

		#region Implementation Methods

		private void ImplHide(bool tween, Action finishedCallback)
		{
			// The caller's callback runs at once, while the hide already under way calls its own
			// callback later.
			if (_isHiding)
			{
				// we are already mid-hide, don't initializat another hide
				if (finishedCallback != null)
					finishedCallback();
				return;
			}
			_isHiding = true;

			if (_messagePopup != null)
			{
				_messagePopup.Hide(tween, true);

				// assign all callbacks to null to force finished
				// callback and prevent stray calls to callbacks.
				_messagePopup.ClearCallbacks();
			}

			if (tween)
			{
				// For the next 0.5 seconds any hide only runs its callback, if given, and returns,
				// so a Show in that window does not clear the popup's callbacks first.
				StartCoroutine(CoroutineHide(finishedCallback));
			}
			else
			{
				// Cleared before the callback runs, so the callback can start a new hide or show.
				_isHiding = false;
				if (finishedCallback != null)
					finishedCallback();
			}
		}

		#endregion

		#region Coroutine Methods
		private IEnumerator CoroutineHide(Action finishedCallback)
		{
			// WaitForSeconds counts scaled time, so this delay stretches or halts with
			// Time.timeScale.
			yield return new WaitForSeconds(0.5f);

			_isHiding = false;
			if (finishedCallback != null)
				finishedCallback();
		}
		#endregion
	}
}
