/*
 * Shows one message at a time in one of four modes. Each Show method first calls BeginShow, which
 * drops old callbacks, destroys old choice buttons, hides every button group and restarts the show
 * tween, and then turns on only the widgets its mode needs and stores its delegate. Button clicks
 * reach the public handlers through the wiring that BeginShow renews. Each handler acts only when
 * the current mode matches, so a hidden or stale button does nothing. Hide sets the mode to None,
 * which silences every handler, and it can fade out through TweenShow before turning the object
 * off.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using FENVIBEX.Common;

namespace FENVIBEX.MoM
{
	/// <summary>
	/// The message popup: one Show call fills the text, the node sprites and the buttons of one
	/// kind of message, and the matching button answers through the delegate given to it.
	/// Closing is left to whoever showed it.
	/// </summary>
	public class MoM_MessagePopup : MonoBehaviour
	{
		public delegate void ProgressDelegate();
		/// <summary>
		/// Gets true from the confirm button and false from the cancel button, and only in
		/// confirm/cancel mode.
		/// </summary>
		public delegate void DecisionDelegate(bool confirmed);
		/// <summary>
		/// A null item means the cancel choice was taken.
		/// </summary>
		public delegate void ChoiceSelectedDelegate(MessageChoiceItem item);
		/// <summary>
		/// Carries no value. The only report of the number is the sum of deltas sent since the
		/// show, which starts from 0: two increases and one decrease send +1, +1 and -1, so the
		/// value is 1.
		/// </summary>
		public delegate void ChallengeResultDelegate();
		/// <summary>
		/// Gets the change actually applied after clamping, so an increase at 99 or a decrease at 0
		/// sends nothing.
		/// </summary>
		public delegate void ChallengeValueChangedDelegate(int delta);

		/// <summary>
		/// The current mode decides which handler may act. It is None before the first show and
		/// after Hide, so every click is then ignored.
		/// </summary>
		private enum MessageMode
		{
			None,
			Normal,
			ConfirmCancel,
			MultipleChoice,
			Challenge,
		}

		/// <summary>
		/// Inclusive range of the challenge value; each challenge show starts the value at
		/// kChallengeMin.
		/// </summary>
		private const int kChallengeMin = 0;
		private const int kChallengeMax = 99;

		#region Widgets
		public LocalizedTextNGUI LabelMessage;
		public UI2DSprite SpriteNode;
		public UISprite SpriteToken;
		public TweenAlpha TweenShow;

		public GameViewButton ButtonContinue;
		public GameViewButton ButtonConfirm;
		public GameViewButton ButtonCancel;

		public UITable ChoiceTable;
		public GameViewButton ChoiceButtonPrefab;

		public GameObject ChallengeGroup;
		public GameViewButton ButtonIncrease;
		public GameViewButton ButtonDecrease;
		public GameViewButton ButtonSubmit;
		public UILabel LabelChallengeValue;
		#endregion

		private MessageMode _mode = MessageMode.None;

		private ProgressDelegate _onProgress;
		private DecisionDelegate _onDecision;
		private ChoiceSelectedDelegate _onChoice;
		private ChallengeResultDelegate _onChallengeResult;
		private ChallengeValueChangedDelegate _onChallengeValueChanged;

		/// <summary>
		/// These two lists run in parallel: _choiceButtons[i] is the button for _shownChoices[i],
		/// so a clicked button's position in one list gives its choice in the other. Both are
		/// emptied on every show.
		/// </summary>
		private List<MessageChoiceItem> _shownChoices = new List<MessageChoiceItem>();
		private List<GameViewButton> _choiceButtons = new List<GameViewButton>();
		/// <summary>
		/// Set on each show; OnCancel only checks that it is present.
		/// </summary>
		private MessageChoiceItem _cancelChoice;
		private int _challengeValue;

		#region Show
		public void ShowNormalMessage(LocalizationPacket message, PopupStyle style, PopupPlacement placement, ProgressDelegate onProgress)
		{
			BeginShow(MessageMode.Normal, message, style, placement);
			_onProgress = onProgress;
			SetButtonActive(ButtonContinue, true);
		}

		public void ShowConfirmCancelMessage(LocalizationPacket message, ConfirmCancelLocalization labels, PopupStyle style, PopupPlacement placement, DecisionDelegate onDecision)
		{
			BeginShow(MessageMode.ConfirmCancel, message, style, placement);
			_onDecision = onDecision;
			SetButtonActive(ButtonConfirm, true);
			SetButtonActive(ButtonCancel, true);
			// Without labels the buttons keep their last text, which may be a cancel choice's
			// label from an earlier multiple choice message.
			if (labels != null)
			{
				SetButtonLabel(ButtonConfirm, labels.Confirm);
				SetButtonLabel(ButtonCancel, labels.Cancel);
			}
		}

		/// <summary>
		/// A choice whose flag is false is left out. The cancel button shows only with a cancel
		/// choice.
		/// </summary>
		public void ShowMultipleChoiceMessage(LocalizationPacket message, PopupStyle style, PopupPlacement placement, MessageChoiceItem[] choices, MessageChoiceItem cancelChoice, ChoiceSelectedDelegate onChoice)
		{
			BeginShow(MessageMode.MultipleChoice, message, style, placement);
			_onChoice = onChoice;
			_cancelChoice = cancelChoice;

			if (choices != null)
			{
				// Button indexes count only the choices shown. For [A, null, B with its flag
				// false, C] the buttons are Choice0 for A and Choice1 for C, and OnChoice(1)
				// reports C.
				for (int i = 0; i < choices.Length; i++)
				{
					MessageChoiceItem choice = choices[i];
					if (choice == null)
					{
						continue;
					}
					MessageChoiceItemWithFlag flagged = choice as MessageChoiceItemWithFlag;
					if (flagged != null && !flagged.IsEnabled)
					{
						continue;
					}
					_shownChoices.Add(choice);
					_choiceButtons.Add(CreateChoiceButton(choice, _shownChoices.Count - 1));
				}
			}
			// The table is shown and laid out even when no choice passed the filter, which leaves
			// it empty.
			if (ChoiceTable != null)
			{
				ChoiceTable.gameObject.SetActive(true);
				ChoiceTable.Reposition();
			}

			if (cancelChoice != null)
			{
				SetButtonActive(ButtonCancel, true);
				SetButtonLabel(ButtonCancel, cancelChoice.Localization);
			}
		}

		public void ShowChallengeMessage(LocalizationPacket message, PopupStyle style, PopupPlacement placement, ChallengeResultDelegate onResult, ChallengeValueChangedDelegate onValueChanged)
		{
			BeginShow(MessageMode.Challenge, message, style, placement);
			_onChallengeResult = onResult;
			_onChallengeValueChanged = onValueChanged;
			// Reset without a value-changed callback, so the delta sum starts at 0 for each
			// challenge.
			_challengeValue = kChallengeMin;
			if (ChallengeGroup != null)
			{
				ChallengeGroup.SetActive(true);
			}
			SetButtonActive(ButtonIncrease, true);
			SetButtonActive(ButtonDecrease, true);
			SetButtonActive(ButtonSubmit, true);
			UpdateChallengeLabel();
		}
		#endregion

		#region Hide
		/// <summary>
		/// With tween, fades out before the object is turned off; deactivate false only fades.
		/// </summary>
		public void Hide(bool tween, bool deactivate)
		{
			// Set before any fade, so clicks made during the fade-out are ignored.
			_mode = MessageMode.None;
			if (gameObject.activeInHierarchy)
			{
				// Stops a fade-out still running from an earlier Hide.
				StopAllCoroutines();
			}

			// StartCoroutine needs an active object. Without a tween, or when the object is
			// inactive, the popup is turned off only if deactivate is true, so Hide(true, false)
			// on an inactive popup changes nothing but the mode.
			if (tween && TweenShow != null && gameObject.activeInHierarchy)
			{
				StartCoroutine(CoroutineHide(deactivate));
			}
			else if (deactivate)
			{
				gameObject.SetActive(false);
			}
		}

		/// <summary>
		/// Leaves the mode and the visible buttons as they are; their clicks then reach no
		/// delegate.
		/// </summary>
		public void ClearCallbacks()
		{
			_onProgress = null;
			_onDecision = null;
			_onChoice = null;
			_onChallengeResult = null;
			_onChallengeValueChanged = null;
		}
		#endregion

		#region Button Handlers
		public void OnContinue()
		{
			if (_mode != MessageMode.Normal)
			{
				return;
			}
			// Read once into a local, so a callback that shows the next message, and so replaces
			// these fields, does not disturb this call.
			ProgressDelegate callback = _onProgress;
			if (callback != null)
			{
				callback();
			}
		}

		public void OnConfirm()
		{
			if (_mode != MessageMode.ConfirmCancel)
			{
				return;
			}
			DecisionDelegate callback = _onDecision;
			if (callback != null)
			{
				callback(true);
			}
		}

		/// <summary>
		/// Cancel of a confirm/cancel message, or the cancel choice of a multiple choice message.
		/// </summary>
		public void OnCancel()
		{
			if (_mode == MessageMode.ConfirmCancel)
			{
				DecisionDelegate callback = _onDecision;
				if (callback != null)
				{
					callback(false);
				}
			}
			else if (_mode == MessageMode.MultipleChoice && _cancelChoice != null)
			{
				// The delegate gets null, never _cancelChoice. When the message was shown without
				// a cancel choice, this path does nothing.
				ChoiceSelectedDelegate callback = _onChoice;
				if (callback != null)
				{
					callback(null);
				}
			}
		}

		/// <summary>
		/// Index among the choices shown, from 0.
		/// </summary>
		public void OnChoice(int index)
		{
			// Also rejects -1, which OnChoiceClicked passes for a button that is no longer in
			// _choiceButtons.
			if (_mode != MessageMode.MultipleChoice || index < 0 || index >= _shownChoices.Count)
			{
				return;
			}
			ChoiceSelectedDelegate callback = _onChoice;
			if (callback != null)
			{
				callback(_shownChoices[index]);
			}
		}

		public void OnIncrease()
		{
			// The mode check is in ChangeChallengeValue, so both buttons are ignored outside a
			// challenge.
			ChangeChallengeValue(1);
		}

		public void OnDecrease()
		{
			ChangeChallengeValue(-1);
		}

		public void OnSubmit()
		{
			if (_mode != MessageMode.Challenge)
			{
				return;
			}
			ChallengeResultDelegate callback = _onChallengeResult;
			if (callback != null)
			{
				callback();
			}
		}
		#endregion

		#region Private Methods
		private void BeginShow(MessageMode mode, LocalizationPacket message, PopupStyle style, PopupPlacement placement)
		{
			// Callbacks are dropped first, and the object is activated before StopAllCoroutines,
			// so a fade-out from an earlier Hide cannot turn the popup off after this show.
			ClearCallbacks();
			gameObject.SetActive(true);
			StopAllCoroutines();
			WireButtons();
			// Old choice buttons are destroyed for every mode, not only for multiple choice.
			ClearChoices();

			_mode = mode;
			_cancelChoice = null;

			if (LabelMessage != null)
			{
				LabelMessage.UpdateLocalization(message);
			}

			if (SpriteNode != null)
			{
				SpriteNode.sprite2D = style.NodeSprite;
				// The node image shows only when the style has a sprite, and the token only when
				// its name is not empty.
				SpriteNode.gameObject.SetActive(style.NodeSprite != null);
			}
			if (SpriteToken != null)
			{
				SpriteToken.spriteName = style.SpriteExtraName;
				SpriteToken.gameObject.SetActive(!string.IsNullOrEmpty(style.SpriteExtraName));
			}

			// Every button group starts hidden; each Show method then turns on only its own.
			SetButtonActive(ButtonContinue, false);
			SetButtonActive(ButtonConfirm, false);
			SetButtonActive(ButtonCancel, false);
			SetButtonActive(ButtonIncrease, false);
			SetButtonActive(ButtonDecrease, false);
			SetButtonActive(ButtonSubmit, false);
			if (ChallengeGroup != null)
			{
				ChallengeGroup.SetActive(false);
			}
			if (ChoiceTable != null)
			{
				ChoiceTable.gameObject.SetActive(false);
			}

			if (TweenShow != null)
			{
				FENVIBEXTools.ResetPlayForward(TweenShow);
			}
		}

		// Done on every show, so buttons assigned after Awake are wired too.
		private void WireButtons()
		{
			Wire(ButtonContinue, OnContinueClicked);
			Wire(ButtonConfirm, OnConfirmClicked);
			Wire(ButtonCancel, OnCancelClicked);
			Wire(ButtonIncrease, OnIncreaseClicked);
			Wire(ButtonDecrease, OnDecreaseClicked);
			Wire(ButtonSubmit, OnSubmitClicked);
		}

		private static void Wire(GameViewButton button, GameViewButton.ClickedDelegate handler)
		{
			if (button != null)
			{
				// Removing first keeps exactly one subscription per handler, although this runs on
				// every show. Removing a handler that was never added does nothing.
				button.Clicked -= handler;
				button.Clicked += handler;
			}
		}

		private void OnContinueClicked(GameViewButton button) { OnContinue(); }
		private void OnConfirmClicked(GameViewButton button) { OnConfirm(); }
		private void OnCancelClicked(GameViewButton button) { OnCancel(); }
		private void OnIncreaseClicked(GameViewButton button) { OnIncrease(); }
		private void OnDecreaseClicked(GameViewButton button) { OnDecrease(); }
		private void OnSubmitClicked(GameViewButton button) { OnSubmit(); }

		private void OnChoiceClicked(GameViewButton button)
		{
			// IndexOf gives the button's position, which matches its choice in _shownChoices, or
			// -1 for a button that is not in the list.
			OnChoice(_choiceButtons.IndexOf(button));
		}

		private GameViewButton CreateChoiceButton(MessageChoiceItem choice, int index)
		{
			// The index is used only for the object name.
			GameObject parent = ChoiceTable != null ? ChoiceTable.gameObject : gameObject;
			// The template stays hidden; only its copies are shown.
			ChoiceButtonPrefab.gameObject.SetActive(false);
			// Copies of the inactive template start inactive, so the copy is named before it is
			// turned on.
			GameObject buttonObj = NGUITools.AddChild(parent, ChoiceButtonPrefab.gameObject);
			buttonObj.name = "Choice" + index;
			buttonObj.SetActive(true);

			GameViewButton button = buttonObj.GetComponent<GameViewButton>();
			button.SetLocalization(choice.Localization);
			// ClearChoices removes this subscription before it destroys the button.
			button.Clicked += OnChoiceClicked;
			return button;
		}

		private void ClearChoices()
		{
			for (int i = 0; i < _choiceButtons.Count; i++)
			{
				if (_choiceButtons[i] != null)
				{
					_choiceButtons[i].Clicked -= OnChoiceClicked;
					// Hidden first, because Destroy takes effect only later in the frame and the
					// button would show until then.
					_choiceButtons[i].gameObject.SetActive(false);
					Destroy(_choiceButtons[i].gameObject);
				}
			}
			_choiceButtons.Clear();
			_shownChoices.Clear();
		}

		private void ChangeChallengeValue(int delta)
		{
			if (_mode != MessageMode.Challenge)
			{
				return;
			}
			// With the value at 98, +1 gives 99 and applied 1, so the label updates and the
			// delegate gets 1. At 0, -1 clamps to 0 and applied is 0, so the method returns with
			// no label update and no callback.
			int newValue = Mathf.Clamp(_challengeValue + delta, kChallengeMin, kChallengeMax);
			int applied = newValue - _challengeValue;
			if (applied == 0)
			{
				return;
			}
			_challengeValue = newValue;
			UpdateChallengeLabel();

			ChallengeValueChangedDelegate callback = _onChallengeValueChanged;
			if (callback != null)
			{
				callback(applied);
			}
		}

		private void UpdateChallengeLabel()
		{
			if (LabelChallengeValue != null)
			{
				LabelChallengeValue.text = _challengeValue.ToString();
			}
		}

		private static void SetButtonActive(GameViewButton button, bool isActive)
		{
			if (button != null)
			{
				button.gameObject.SetActive(isActive);
			}
		}

		private static void SetButtonLabel(GameViewButton button, LocalizationPacket label)
		{
			if (button != null && label != null)
			{
				button.SetLocalization(label);
			}
		}

		private IEnumerator CoroutineHide(bool deactivate)
		{
			// Waits for the reverse fade to finish. A later Hide or show stops this coroutine with
			// StopAllCoroutines before it can turn the object off.
			yield return StartCoroutine(FENVIBEXTools.CoroutinePlayReverse(TweenShow));
			if (deactivate)
			{
				gameObject.SetActive(false);
			}
		}
		#endregion
	}
}
