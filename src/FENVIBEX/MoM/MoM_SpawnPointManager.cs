using System;
using System.Collections.Generic;
using FENVIBEX.Common;

namespace FENVIBEX.MoM
{
	public class MoM_SpawnPointManager : Manager<MoM_SpawnPoint>
	{
		/// <summary>
		/// Returns null when no manager instance exists or no spawn passes IsSpawnPointValid, so
		/// callers must null-check the result.
		/// </summary>
		public static MoM_SpawnPoint GetRandomSpawnPoint()
		{
			if (!InstanceExists) {
				return null;
			}

			// Only spawns whose host tile is visible are candidates.
			List<MoM_SpawnPoint> validSpawns = FindItems(IsSpawnPointValid);
			if (validSpawns != null) {
				return FENVIBEXTools.GetRandomElement(validSpawns);
			}

			return null;
		}

		/// <summary>
		/// Returns a random spawn if the given tile is visible and contains suitable spawns,
		/// otherwise returns null. You must null-check for the returned spawn.
		/// </summary>
		/// <param name="tile">Whose spawns to get. This is the tile that shall be searched for spawnPoints.</param>
		/// <returns>A random spawn on the given tile is such a spawn can be found, otherwise returns null.</returns>
		public static MoM_SpawnPoint GetRandomSpawnPointOnTile(MoM_MapTile tile)
		{
			if (!InstanceExists) {
				return null;
			}

			if (tile != null && tile.IsVisible) {
				// A spawn belongs to the tile found by GetComponentInParent, so spawns nested
				// under a child tile match that child, not this tile.
				List<MoM_SpawnPoint> spawnsOnTile = FindItems(p => p.GetComponentInParent<MoM_MapTile>() == tile);
				if (spawnsOnTile != null && spawnsOnTile.Count > 0) {
					return FENVIBEXTools.GetRandomElement(spawnsOnTile);
				}

				return null;
			}

			return null;
		}

		/// <summary>
		/// Returns a random spawn if the given tiles are visible and contain suitable spawns,
		/// otherwise returns null. You must null-check for the returned spawn.
		/// </summary>
		/// <param name="tiles">Whose spawns to get. These tiles shall be searched for spawnPoints.</param>
		/// <returns>A random spawn on the given tile is such a spawn can be found, otherwise returns null.</returns>
		public static MoM_SpawnPoint GetRandomSpawnPointOnTile(List<MoM_MapTile> tiles)
		{
			if (!InstanceExists) {
				return null;
			}

			if (tiles != null && tiles.Count > 0) {
				// Matches spawns whose nearest parent tile is in the list; tile visibility is not
				// checked here, unlike the single-tile overload.
				List<MoM_SpawnPoint> spawnsOnTile = FindItems(p => tiles.Contains(p.GetComponentInParent<MoM_MapTile>()));
				if (spawnsOnTile != null && spawnsOnTile.Count > 0) {
					return FENVIBEXTools.GetRandomElement(spawnsOnTile);
				}

				return null;
			}

			return null;
		}

		/// <summary>
		/// A point with no host tile is never valid, even if it sits under a visible tile in the
		/// hierarchy.
		/// </summary>
		public static bool IsSpawnPointValid(MoM_SpawnPoint point)
		{
			if (point == null) {
				return false;
			}

			// If the point has a host tile, determine its validity based on the visibility of that tile.
			return point.HostTile != null ? point.HostTile.IsVisible : false;
		}

		/// <summary>
		/// Walks the FallbackPoint chain from the original and returns the first visible point, or
		/// null after logging when the chain ends or loops.
		/// </summary>
		public static MoM_SpawnPoint FindFallback(MoM_SpawnPoint originalSpawnPoint)
		{
			if (originalSpawnPoint == null) {
				return null;
			}

			if (IsSpawnPointValid(originalSpawnPoint)) {
				return originalSpawnPoint;
			}

			if (originalSpawnPoint.FallbackPoint == null) {
				DebugBehaviour.LogError("Unable to find a fallback spawn point for " + originalSpawnPoint);
				return null;
			}

			// Two-pointer cycle check: active advances two links per pass and passive one, so a
			// looping chain makes them meet and the walk stops instead of running forever.
			MoM_SpawnPoint passive = originalSpawnPoint;
			MoM_SpawnPoint active = originalSpawnPoint;
			while (passive != null && active != null) {

				// Grab the active spawn in this slot of the chain.
				active = active.FallbackPoint;

				// If this tile is visible, then use it as the spawn.
				if (IsSpawnPointValid(active)) {
					return active;
				}

				// The active spawn did not work. If this is the end of the chain then bail.
				if (active == null || active.FallbackPoint == null) {
					break;
				}

				// If both spawns point to the same, then either this is the beginning of the
				// infinite loop or the original is invalid and this is the infinite.
				if (active == passive) {
					// If active has caught up with passive, the chain loops back on itself and no
					// new point can be reached.
					break;
				}

				// Go a "level" deeper in the chain.
				active = active.FallbackPoint;

				// Check the visibility of this level of the chain.
				if (IsSpawnPointValid(active)) {
					return active;
				}

				// No need to move further if this is the beginning of an infinite loop.
				if (active == passive) {
					break;
				}

				// Passive moves one link per pass. With chain A->B->C->B, active reaches B then C,
				// passive reaches B, and on the next pass they meet.
				passive = passive.FallbackPoint;
			}

			DebugBehaviour.LogError("Unable to find a fallback spawn point for " + originalSpawnPoint);
			return null;
		}
	}
}
