/*
 * Adds the MoM_NodeItem on the given game object to Manager<MoM_NodeItem>, skipping that step when
 * no object is set, and always finishes.
 */
namespace FENVIBEX.MoM.Actions
{
	using HutongGames.PlayMaker;

	using UnityEngine;

	using FENVIBEX.MoM;

	[ActionCategory("Mansions of Madness")]
	public class CollectItem : FsmStateAction
	{
		[HutongGames.PlayMaker.Tooltip("The item to add to the item manager")]
		[RequiredField]
		[CheckForComponent(typeof(MoM_NodeItem))]
		public FsmGameObject Item;

		public override void OnEnter()
		{
			if(Item != null && Item.Value != null)
			{
				MoM_NodeItem itemRef = Item.GetComponent<MoM_NodeItem>();
				FENVIBEX.Common.Manager<MoM_NodeItem>.AddItem(itemRef);
			}

			Finish();
		}
	}
}
