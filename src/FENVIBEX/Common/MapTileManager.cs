using UnityEngine;

namespace FENVIBEX.Common
{
	/// <summary>
	/// Manager for used to access MapTile instances.
	/// Created to complete the suite of managers and reduce
	/// code coupling, complements the MonsterManager type.
	/// </summary>
	public class MapTileManager : Manager<MapTile>
	{
		/// <summary>
		/// Retrieves the MapTile instance closest to the specified position in world coordinates.
		/// </summary>
		/// <param name="worldPos">World position used to compute closest MapTile instance.</param>
		/// <returns>MapTile instance closest to worldPos, null if no tiles or a manager instance cannot be found.</returns>
		public static MapTile GetClosestTile(Vector3 worldPos)
		{
			MapTileManager mapTileManager = s_instance as MapTileManager;
			if (mapTileManager == null) { return null; }

			return mapTileManager.ImplGetClosestTile(worldPos);
		}

		/// <summary>
		/// Retrieve the number of MapTile instances.
		/// </summary>
		/// <param name="visibleOnly">
		/// Whether or not to return a count of total
		/// or only visible instances (IsVisible == true).
		/// </param>
		/// <returns>
		/// Number of visible tiles.
		/// </returns>
		public static int GetTileCount(bool visibleOnly)
		{
			// With visibleOnly false this returns Count without checking for an instance; the
			// visible path returns 0 when no MapTileManager instance exists.
			if (visibleOnly)
			{
				int count = 0;
				MapTileManager instance = s_instance as MapTileManager;
				if (instance != null)
				{
					for (int i = 0; i < instance._allItems.Count; ++i)
					{
						if (instance._allItems[i] != null && instance._allItems[i].IsVisible)
						{
							++count;
						}
					}
				}
				return count;
			}
			
			return Count;
		}

		/// <summary>
		/// Only visible, non-null tiles are candidates, so with tiles present but none visible this
		/// returns null.
		/// </summary>
		private MapTile ImplGetClosestTile(Vector3 worldPos)
		{
			if (_allItems == null) { return null; }

			float closestDist = float.MaxValue; // no distance could be this large
			MapTile closestTile = null;
			float dist = closestDist;
			for (int i = 0; i < _allItems.Count; ++i)
			{
				if (_allItems[i] != null && _allItems[i].IsVisible)
				{
					// Squared distance is enough to rank tiles and skips a square root;
					// closestDist is therefore a squared value too.
					dist = Vector3.SqrMagnitude(_allItems[i].transform.position - worldPos);
					// Strict less-than keeps the first tile in list order when two are equally
					// close.
					if (dist < closestDist)
					{
						closestDist = dist;
						closestTile = _allItems[i];
					}
				}
			}

			return closestTile;
		}
	}
}
