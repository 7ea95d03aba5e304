/*
 * Holds the inputs that item-spawning actions share: a spawn point, a fixed item, and the filter
 * and trait masks used for a random pick. Reset clears them and sets the filter to
 * Spells_And_Common_Items.
 */
using HutongGames.PlayMaker;

namespace FENVIBEX.MoM.Actions
{
	public abstract class SpawnItemBase : FsmStateAction
	{
		public override void Reset()
		{
			SpawnPoint = null;
			Item = null;
			Filter = ItemFilter.Spells_And_Common_Items;
			RequiredTraits = ItemTraits.NONE;
			ExcludeTraits = ItemTraits.NONE;

			base.Reset();
		}

		[RequiredField]
		[Tooltip( "The Spawn Point where to Spawn the item." )]
		public MoM_SpawnPoint SpawnPoint;

		public ItemModel Item;

		public ItemFilter Filter;

		[ActionSection("Traits")]
		public ItemTraits RequiredTraits;
		public ItemTraits ExcludeTraits;
	}
}
