using HutongGames.PlayMaker;

namespace FENVIBEX.MoM.Actions
{
	public abstract class ItemActionBase : FsmStateAction
	{
		[RequiredField]
		[CheckForComponent( typeof(MoM_NodeItem) )]
		public FsmGameObject Item;

		protected MoM_NodeItem _item;

		/// <summary>
		/// PerformAction runs only when the item object carries a MoM_NodeItem. The action finishes
		/// either way.
		/// </summary>
		public override void OnEnter()
		{
			if( Item == null || Item.Value == null )
			{
				Finish();
				return;
			}

			// The component is cached, and looked up again when Item points to another object.
			if( _item == null || _item.gameObject != Item.Value )
			{
				_item = Item.Value.GetComponent< MoM_NodeItem >();
			}

			if( _item != null )
			{
				PerformAction();
			}

			Finish();
		}

		protected abstract void PerformAction();
	}
}
