using System;
using HutongGames.PlayMaker;

namespace FENVIBEX.MoM
{
	/// <summary>
	/// A choice offered only while its flag is true; a choice without a flag is always offered.
	/// </summary>
	[Serializable]
	public class MessageChoiceItemWithFlag : MessageChoiceItem
	{
		public FsmBool Flag;

		public bool IsEnabled
		{
			get { return Flag == null || Flag.Value; }
		}
	}
}
