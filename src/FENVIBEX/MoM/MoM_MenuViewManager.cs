/*
 * Gives the side menu its own message view. Each Show...Message static fetches the instance that
 * has a message view, opens the menu with Show, sets _isShowingMessage and passes the message to
 * the view with a centred placement. The callback handed to the view wraps the caller's delegate
 * and always runs EndMessage first, which clears the flag, hides the view and drops its callbacks.
 * While IsLocked is set or a message is showing, clicks on mini views are ignored. Without a
 * message view, every show call only logs a warning, and the caller's delegate never runs.
 */
using UnityEngine;
using FENVIBEX.Common;

namespace FENVIBEX.MoM
{
	/// <summary>
	/// Side menu that can also show a message in its own message view, opening the menu if it is
	/// closed. The message view closes when the player answers, before the answer is passed on.
	/// While locked, mini views cannot be selected.
	/// </summary>
	public class MoM_MenuViewManager<T> : MenuViewManager<T>
	{
		[SerializeField]
		protected MoM_MenuMessageView _messageView;

		/// <summary>
		/// Static in a generic class, so there is one lock per T.
		/// </summary>
		private static bool s_isLocked;
		private bool _isShowingMessage;

		#region Static Interface
		public static bool IsLocked
		{
			get { return s_isLocked; }
			set { s_isLocked = value; }
		}

		public static void ShowMessage(LocalizationPacket message, MoM_MessagePopup.ProgressDelegate onProgress)
		{
			MoM_MenuViewManager<T> mgr = GetMessageMenu();
			if (mgr == null)
			{
				return;
			}

			// Show does nothing if the menu is already open. The message is shown either way.
			Show();
			mgr._isShowingMessage = true;
			mgr._messageView.ShowNormalMessage(message, new PopupStyle(), MenuPlacement, delegate()
			{
				mgr.EndMessage();
				if (onProgress != null)
				{
					onProgress();
				}
			});
		}

		public static void ShowBinaryMessage(LocalizationPacket message, LocalizationPacket confirm, LocalizationPacket cancel, MoM_MessagePopup.DecisionDelegate onDecision)
		{
			MoM_MenuViewManager<T> mgr = GetMessageMenu();
			if (mgr == null)
			{
				return;
			}

			Show();
			mgr._isShowingMessage = true;
			mgr._messageView.ShowConfirmCancelMessage(message, new ConfirmCancelLocalization(confirm, cancel), new PopupStyle(), MenuPlacement, delegate(bool confirmed)
			{
				mgr.EndMessage();
				if (onDecision != null)
				{
					onDecision(confirmed);
				}
			});
		}

		public static void ShowMultipleChoiceMessage(LocalizationPacket message, MessageChoiceItem[] choices, MessageChoiceItem cancelChoice, MoM_MessagePopup.ChoiceSelectedDelegate onChoice)
		{
			MoM_MenuViewManager<T> mgr = GetMessageMenu();
			if (mgr == null)
			{
				return;
			}

			Show();
			mgr._isShowingMessage = true;
			mgr._messageView.ShowMultipleChoiceMessage(message, new PopupStyle(), MenuPlacement, choices, cancelChoice, delegate(MessageChoiceItem item)
			{
				mgr.EndMessage();
				if (onChoice != null)
				{
					onChoice(item);
				}
			});

			// The menu view names its cancel choice on a discard label of its own.
			if (mgr._messageView.LabelDiscard != null)
			{
				// The discard label is hidden when there is no cancel choice. Otherwise it shows
				// that choice's text.
				mgr._messageView.LabelDiscard.gameObject.SetActive(cancelChoice != null);
				if (cancelChoice != null)
				{
					mgr._messageView.LabelDiscard.UpdateLocalization(cancelChoice.Localization);
				}
			}
		}

		public static void ShowChallengeMessage(LocalizationPacket message, MoM_MessagePopup.ChallengeResultDelegate onSubmit, MoM_MessagePopup.ChallengeValueChangedDelegate onValueChanged)
		{
			MoM_MenuViewManager<T> mgr = GetMessageMenu();
			if (mgr == null)
			{
				return;
			}

			Show();
			mgr._isShowingMessage = true;
			mgr._messageView.ShowChallengeMessage(message, new PopupStyle(), MenuPlacement, delegate()
			{
				mgr.EndMessage();
				if (onSubmit != null)
				{
					onSubmit();
				}
			}, onValueChanged);
		}

		public static void SetMessageViewVisibility(bool visible)
		{
			MoM_MenuViewManager<T> mgr = GetMessageMenu();
			if (mgr != null)
			{
				// This leaves _isShowingMessage untouched. Because IsShowingMessage also checks
				// activeSelf, hiding the view here lets clicks through while the flag stays set.
				mgr._messageView.gameObject.SetActive(visible);
			}
		}
		#endregion

		public bool IsShowingMessage
		{
			// True only while the flag is set, the view exists and the view's object is active.
			get { return _isShowingMessage && _messageView != null && _messageView.gameObject.activeSelf; }
		}

		protected override void OnMiniViewClicked(MiniViewBase miniView)
		{
			if (IsLocked || IsShowingMessage)
			{
				return;
			}
			base.OnMiniViewClicked(miniView);
		}

		private static PopupPlacement MenuPlacement
		{
			get { return new PopupPlacement(false, PopupPlacement.PopupCenterOn.Center, Vector3.zero); }
		}

		private static MoM_MenuViewManager<T> GetMessageMenu()
		{
			MoM_MenuViewManager<T> mgr = s_instance as MoM_MenuViewManager<T>;
			if (mgr == null || mgr._messageView == null)
			{
				// Returning null makes every show method stop here, so neither the menu nor the
				// caller's callback is reached.
				Debug.LogWarning("No menu message view for " + typeof(T).Name);
				return null;
			}
			return mgr;
		}

		private void EndMessage()
		{
			// Cleared first, so IsShowingMessage is already false when the caller's delegate runs.
			_isShowingMessage = false;
			_messageView.Hide(false, true);
			_messageView.ClearCallbacks();
		}
	}
}
