/*
 * Sets one interaction option on an item node, at the slot given by Index. The option pairs a
 * localized label with the name of the FSM event it sends. The base class finds the item. This
 * action does nothing when any input is missing or the event name is empty.
 */
using HutongGames.PlayMaker;

namespace FENVIBEX.MoM.Actions
{
	[ActionCategory( "Obsolete" )]
	public class SetItemInteraction : ItemActionBase
	{
		public override string ErrorCheck()
		{
			if( (EventName == null) || string.IsNullOrEmpty( EventName.Value ) )
				return "Event Name cannot be null";

			return base.ErrorCheck();
		}

		public override void Reset()
		{
			Index = null;
			EventName = null;

			base.Reset();
		}

		protected override void PerformAction()
		{
			if( ( _item == null ) ||
				( Index == null ) ||
				( InteractionName == null ) ||
			    ( EventName == null ) ||
			    string.IsNullOrEmpty( EventName.Value ) )
			{
				return;
			}

			_item.SetInteractionOption( Index.Value, InteractionName, EventName.Value );
		}

		[RequiredField]
		[Tooltip( "The index of the interaction [0 - 3]" )]
		public FsmInt Index;

		public LocalizationPacket InteractionName;

		[UIHint( UIHint.FsmEvent )]
		public FsmString EventName;
	}
}
