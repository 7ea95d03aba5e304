using FENVIBEX.Common;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace FENVIBEX.MoM
{
    /// <summary>
    /// Tracks tile reveals on two levels: this round's tiles (ordered, no duplicates) and every
    /// tile revealed in any round.
    /// </summary>
    public class MoM_MapTileManager : FENVIBEX.Common.MapTileManager
    {
        // map tiles that are current+in the reveal queue
        private List<MoM_MapTile> CurrentTiles = new List<MoM_MapTile>();

        // map tiles that have been revealed at some point and should remain visible
        private HashSet<MoM_MapTile> RevealedTiles = new HashSet<MoM_MapTile>();

        /// <summary>
        /// Returns the number of tiles that have been revealed in any round
        /// </summary>
        public static int GetRevealedTileCount()
        {
            // Every static accessor returns a neutral value (0, null, false) when the singleton is
            // missing or is not this subclass.
            MoM_MapTileManager instance = Manager<FENVIBEX.Common.MapTile>.s_instance as MoM_MapTileManager;
            if (instance == null)
            {
                return 0;
            }

            return instance.RevealedTiles.Count;
        }

        // Tiles are persistent, and if one has been revealed then it remains visible EVERY round
        public static void AddTile(MoM_MapTile tile, bool isCurrent)
        {
            MoM_MapTileManager instance = Manager<FENVIBEX.Common.MapTile>.s_instance as MoM_MapTileManager;
            if (instance == null)
            {
                return;
            }

            if (isCurrent && !instance.CurrentTiles.Contains(tile))
            {
                instance.CurrentTiles.Add(tile);
            }

            // Every added tile is kept in the all-time set, even when it is not current.
            instance.RevealedTiles.Add(tile);
        }

        public static List<MoM_MapTile> GetCurrentTilesCopy()
        {
            MoM_MapTileManager instance = Manager<FENVIBEX.Common.MapTile>.s_instance as MoM_MapTileManager;
            if (instance == null)
            {
                return null;
            }

            // The copy lets callers change the list without altering the manager's round state.
            return new List<MoM_MapTile>(instance.CurrentTiles);
        }

        public static MoM_MapTile GetRandomCurrentTile()
        {
            if (!SingletonBehaviour<Manager<FENVIBEX.Common.MapTile>>.InstanceExists)
            {
                return null;
            }

            MoM_MapTileManager instance = Manager<FENVIBEX.Common.MapTile>.s_instance as MoM_MapTileManager;
            // Guarded by InstanceExists only. If that instance is not this subclass, instance is
            // null here.
            return FENVIBEXTools.GetRandomElement(instance.CurrentTiles);
        }

        public static void ClearTiles(bool onlyCurrentTiles)
        {
            MoM_MapTileManager instance = Manager<FENVIBEX.Common.MapTile>.s_instance as MoM_MapTileManager;
            if (instance == null)
            {
                return;
            }

            // The round list is always cleared. The all-time set is cleared only when
            // onlyCurrentTiles is false.
            instance.CurrentTiles.Clear();
            if (!onlyCurrentTiles)
            {
                instance.RevealedTiles.Clear();
            }
        }

        protected override void Initialize()
        {
            base.Initialize();

            MoM_MapTile[] tiles = GetComponentsInChildren<MoM_MapTile>(true);
            if (tiles != null)
            {
                for (int i = 0; i < tiles.Length; ++i)
                {
                    AddItem(tiles[i]);
                }
            }
        }

        public static void UpdateTileBounds()
        {
            if (Manager<FENVIBEX.Common.MapTile>.s_instance != null)
            {
                MoM_MapTileManager instance = Manager<FENVIBEX.Common.MapTile>.s_instance as MoM_MapTileManager;
                if (instance != null)
                {
                    instance.ImplUpdateTileBounds();
                }
            }
        }

        /// <summary>
        /// Checks to see if a tile has been revealed already. If thisRoundOnly is false, this will check to see if the tile has been revealed in any context. Otherwise it will check to see if it has been revealed in this round.
        /// </summary>
        /// <param name="tile"></param>
        /// <param name="thisRoundOnly"></param>
        /// <returns></returns>
        public static bool HasTileBeenRevealed(MoM_MapTile tile, bool thisRoundOnly)
        {
            if (tile == null)
            {
                return false;
            }

            MoM_MapTileManager instance = Manager<FENVIBEX.Common.MapTile>.s_instance as MoM_MapTileManager;
            if (instance == null)
            {
                return false;
            }

            return (thisRoundOnly ? instance.CurrentTiles.Contains(tile) : instance.RevealedTiles.Contains(tile));
        }

        /// <summary>
        /// Checks to see if the given tile model has been revealed in any context. If thisRoundOnly is true, this will only check to see against the current queue.
        /// </summary>
        /// <param name="model"></param>
        /// <param name="thisRoundOnly"></param>
        /// <returns></returns>
        public static bool HasTileBeenRevealed(TileModel model, bool thisRoundOnly)
        {
            if (model == null)
            {
                return false;
            }

            MoM_MapTileManager instance = Manager<FENVIBEX.Common.MapTile>.s_instance as MoM_MapTileManager;
            if (instance == null)
            {
                return false;
            }

            return (thisRoundOnly ? instance.CurrentTiles.Any(tile => tile.Model == model) : instance.RevealedTiles.Any(tile => tile.Model == model));
        }

        private void ImplUpdateTileBounds()
        {
            IEnumerable<MapTile> visibleTiles = Manager<MapTile>.FindItems(tile => tile != null && tile.IsVisible);
            // With no visible tiles, the inverted extremes are still passed to MapBounds.
            if (visibleTiles != null)
            {
                // Bounds start inverted so the first tile sets all four edges. top starts at
                // float.MinValue and bottom at float.MaxValue.
                float left = float.MaxValue, right = float.MinValue;
                float top = right, bottom = left;
                foreach (MapTile tile in visibleTiles)
                {
                    left = Mathf.Min(left, tile.TileBounds.min.x);
                    bottom = Mathf.Min(bottom, tile.TileBounds.min.y);
                    right = Mathf.Max(right, tile.TileBounds.max.x);
                    top = Mathf.Max(top, tile.TileBounds.max.y);
                }

                MapBounds.UpdateBounds(left, bottom, right, top);
            }
        }
    }
}
