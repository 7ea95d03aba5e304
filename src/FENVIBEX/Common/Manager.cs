using System;
using System.Collections.Generic;

namespace FENVIBEX.Common
{
	/// <summary>
	/// Singleton register of the live items of one kind, reached through static members. Items may
	/// register before the manager wakes (scene order); they wait in a pending list that the
	/// manager takes on in Initialize, with OnItemAdded for each as if they came afterwards.
	/// Subclasses that override Initialize call base.Initialize.
	/// </summary>
	public class Manager<T> : SingletonBehaviour<Manager<T>> where T : class
	{
		private static List<T> s_pendingItems = new List<T>();

		protected List<T> _allItems = new List<T>();

		#region Static API
		public static int Count
		{
			get { return Items.Count; }
		}

		public static void AddItem(T item)
		{
			List<T> items = Items;
			if (item == null || items.Contains(item))
			{
				return;
			}

			items.Add(item);
			Manager<T> manager = LiveManager;
			if (manager != null)
			{
				manager.OnItemAdded(item);
			}
		}

		/// <summary>
		/// Takes the item out; the manager hears of it with destroy false.
		/// </summary>
		public static void RemoveItem(T item)
		{
			List<T> items = Items;
			if (item == null || !items.Remove(item))
			{
				return;
			}

			Manager<T> manager = LiveManager;
			if (manager != null)
			{
				manager.OnItemRemoved(item, false);
				if (items.Count == 0)
				{
					manager.OnEmpty();
				}
			}
		}

		/// <summary>
		/// Takes out every item in order, the manager hearing of each with the given destroy flag, then
		/// of the empty list.
		/// </summary>
		public static void RemoveAll(bool destroy)
		{
			List<T> items = Items;
			Manager<T> manager = LiveManager;
			while (items.Count > 0)
			{
				T item = items[0];
				items.RemoveAt(0);
				if (manager != null)
				{
					manager.OnItemRemoved(item, destroy);
				}
			}

			if (manager != null)
			{
				manager.OnEmpty();
			}
		}

		public static T GetItemAtIndex(int index)
		{
			List<T> items = Items;
			return (index >= 0 && index < items.Count) ? items[index] : null;
		}

		public static T FindItem(Predicate<T> match)
		{
			return Items.Find(match);
		}

		public static List<T> FindItems(Predicate<T> match)
		{
			return Items.FindAll(match);
		}
		#endregion

		#region Overridables
		protected override void Initialize()
		{
			base.Initialize();

			List<T> pending = new List<T>(s_pendingItems);
			s_pendingItems.Clear();
			for (int i = 0; i < pending.Count; i++)
			{
				if (!IsGone(pending[i]))
				{
					AddItem(pending[i]);
				}
			}
		}

		protected virtual void OnItemAdded(T item)
		{
		}

		protected virtual void OnItemRemoved(T item, bool destroy)
		{
		}

		protected virtual void OnEmpty()
		{
		}
		#endregion

		private static Manager<T> LiveManager
		{
			get
			{
				Manager<T> manager = s_instance as Manager<T>;
				return manager != null ? manager : null;
			}
		}

		/// <summary>
		/// The live manager's list, else the pending list (cleared of destroyed objects).
		/// </summary>
		private static List<T> Items
		{
			get
			{
				Manager<T> manager = LiveManager;
				if (manager != null)
				{
					return manager._allItems;
				}

				s_pendingItems.RemoveAll(IsGone);
				return s_pendingItems;
			}
		}

		private static bool IsGone(T item)
		{
			UnityEngine.Object unityObject = item as UnityEngine.Object;
			return item == null || (!ReferenceEquals(unityObject, null) && unityObject == null);
		}
	}
}
