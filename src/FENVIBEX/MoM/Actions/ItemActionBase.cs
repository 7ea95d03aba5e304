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
		/// PerformAction runs only when the item object carries a MoM_NodeItem.
		/// </summary>
		public override void OnEnter()
		{
			if( Item == null || Item.Value == null ) return;

			// The component is looked up once and cached. Later entries reuse it even if Item
			// changes.
			if( _item == null )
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
