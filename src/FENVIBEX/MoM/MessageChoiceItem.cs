using System;
using HutongGames.PlayMaker;

namespace FENVIBEX.MoM
{
	/// <summary>
	/// One option of a multiple choice message: its label and the FSM event it sends.
	/// </summary>
	[Serializable]
	public class MessageChoiceItem
	{
		public LocalizationPacket Localization;
		public FsmEvent Event;
	}
}
