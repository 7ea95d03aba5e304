using UnityEngine;
using System.Collections.Generic;
using System.Text;

namespace FENVIBEX.MoM
{
	/// <summary>
	/// The pause menu's message log: the messages of one round, in the order they were shown. The
	/// player can page back to earlier rounds, up to the round it was opened on.
	/// </summary>
	public class MessageLogView : MonoBehaviour
	{
		public UILabel LabelMessages;
		public UILabel LabelRound;
		public UIScrollView ScrollView;

		private int _round;
		private int _lastRound;

		public bool IsVisible
		{
			get { return gameObject.activeSelf; }
		}

		public void Show(int round)
		{
			_lastRound = round;
			_round = _lastRound;
			gameObject.SetActive(true);
			Refresh();
		}

		public void Hide()
		{
			gameObject.SetActive(false);
		}

		#region Button Handlers
		public void OnPreviousRound()
		{
			if (_round > 1)
			{
				_round--;
				Refresh();
			}
		}

		public void OnNextRound()
		{
			if (_round < _lastRound)
			{
				_round++;
				Refresh();
			}
		}
		#endregion

		private void Refresh()
		{
			List<LogMessage> messages = MasterMessageCache.GetMessages(_round);
			StringBuilder text = new StringBuilder();
			foreach (LogMessage message in messages)
			{
				if (string.IsNullOrEmpty(message.Message))
				{
					continue;
				}
				if (text.Length > 0)
				{
					text.Append("\n\n");
				}
				text.Append(message.Message);
			}

			if (LabelMessages != null)
			{
				LabelMessages.text = text.ToString();
			}
			if (LabelRound != null)
			{
				LabelRound.text = _round.ToString();
			}
			if (ScrollView != null)
			{
				ScrollView.ResetPosition();
			}
		}
	}
}
