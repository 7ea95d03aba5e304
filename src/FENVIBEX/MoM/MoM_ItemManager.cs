using UnityEngine;
using System.Linq;
using System.Collections.Generic;
using FENVIBEX.Common;

namespace FENVIBEX.MoM
{
	/// <summary>
	/// Singleton manager for the items the investigators hold; each added item gets a view in the
	/// item menu and becomes the current item. The statics do nothing without an instance.
	/// </summary>
	public class MoM_ItemManager : FENVIBEX.Common.Manager<MoM_NodeItem>
	{
		private MoM_NodeItem _currentItem;

		[SerializeField]
		private MoM_ItemMenuViewManager _itemMenu;
		public MoM_ItemMenuViewManager ItemMenu
		{
			set { _itemMenu = value; }
		}

		#region public methods
		public static MoM_NodeItem CurrentItem
		{
			get
			{
				MoM_ItemManager itemManager = s_instance as MoM_ItemManager;
				return itemManager != null ? itemManager._currentItem : null;
			}
		}

		public static bool IsItemInPlay(ItemModel model)
		{
			return FindItem(delegate(MoM_NodeItem item) {
				return (item != null && item.Model == model);
			}) != null;
		}

		/// <summary>
		/// A random item with copies left in the collection, of the kinds the filter allows, with
		/// every include trait and none of the exclude traits. Unique items are never drawn.
		/// </summary>
		public static ItemModel GetRandomItem(ItemFilter filter, ItemTraits includeTraits, ItemTraits excludeTraits)
		{
			if (MoMDBManager.CollectionManager == null)
			{
				return null;
			}

			IEnumerable<ItemModel> results = MoMDBManager.CollectionManager.GetAvailableItems();
			if (results == null)
			{
				return null;
			}

			switch (filter)
			{
				case ItemFilter.Spells:
					results = results.Where(p => p.Type == ItemType.Spell);
					break;
				case ItemFilter.Common_Items:
					results = results.Where(p => p.Type == ItemType.Common);
					break;
				default:
					results = results.Where(p => p.Type == ItemType.Spell || p.Type == ItemType.Common);
					break;
			}

			if (includeTraits != 0)
			{
				results = results.Where(p => p.HasAllTraits(includeTraits));
			}
			if (excludeTraits != 0)
			{
				results = results.Where(p => !p.HasAnyTraits(excludeTraits));
			}

			List<ItemModel> pool = results.ToList();
			return pool.Count > 0 ? pool[Random.Range(0, pool.Count)] : null;
		}

		public static MoM_NodeItem SpawnItem(ItemModel model)
		{
			MoM_ItemManager itemManager = s_instance as MoM_ItemManager;
			if (itemManager == null || model == null)
			{
				return null;
			}
			return itemManager.ImplSpawnItem(null, model);
		}

		public static MoM_NodeItem SpawnItemOnSpawnPoint(MoM_SpawnPoint spawnPoint, ItemModel model)
		{
			MoM_ItemManager itemManager = s_instance as MoM_ItemManager;
			if (itemManager == null || model == null)
			{
				return null;
			}
			return itemManager.ImplSpawnItem(spawnPoint, model);
		}
		#endregion

		#region protected methods
		protected override void OnItemAdded(MoM_NodeItem item)
		{
			base.OnItemAdded(item);

			if (_itemMenu != null)
			{
				_itemMenu.CreateItemView(item);
			}
			_currentItem = item;
		}

		protected override void OnItemRemoved(MoM_NodeItem item, bool destroy)
		{
			base.OnItemRemoved(item, destroy);

			if (_itemMenu != null)
			{
				_itemMenu.RemoveItemView(item);
			}
			if (_currentItem == item)
			{
				_currentItem = null;
			}

			// A generated item is made again when a save loads, so on a destroying removal it
			// goes, and gives its copy back to the collection.
			if (destroy && item != null && item.WasGenerated)
			{
				MoMDBManager.CollectionManager.Release(item.Model);
				Destroy(item.gameObject);
			}
		}

		protected override void OnEmpty()
		{
			base.OnEmpty();
			_currentItem = null;
		}
		#endregion

		/// <summary>
		/// A generated item node takes one copy from the collection and joins the manager at once.
		/// </summary>
		private MoM_NodeItem ImplSpawnItem(MoM_SpawnPoint point, ItemModel model)
		{
			GameObject itemObj = new GameObject("RandomItem");
			itemObj.transform.SetParent(transform);
			itemObj.name = FENVIBEXTools.GetUniqueName(model.Name.Key, transform.GetComponentsInChildren<Transform>());
			NGUITools.AddMissingComponent<SpriteRenderer>(itemObj);
			MoM_NodeItem item = NGUITools.AddMissingComponent<MoM_NodeItem>(itemObj);
			item.Initialize(model, true);
			MoMDBManager.CollectionManager.Use(model);

			if (point != null)
			{
				item.transform.position = point.transform.position;
			}
			itemObj.layer = LayerMask.NameToLayer(MoM_Globals.Layer_InvisibleNode);

			AddItem(item);
			return item;
		}
	}
}
