/*
 * Persists a map tile's visibility and whether it is current this round. Start snapshots the name
 * path and visibility into a MoM_SavedTile and registers with the game serializer. Load copies
 * Visible and Current from the incoming record, then re-adds a visible tile to the tile manager.
 * Save refreshes Current from the manager before base.Save.
 */
using FENVIBEX.Common;
using UnityEngine;

namespace FENVIBEX.MoM
{
    public class MoM_TileSerializer : FENVIBEX.Common.TileSerializer
    {
        void Start()
        {
            _fullNamePath = gameObject.GetFullName();
            _tile = GetComponent<MoM_MapTile>();

            if (_tile == null)
            {
                // Without a tile, no record is made and nothing is registered.
                return;
            }

            _serializedTile = new MoM_SavedTile();
            _serializedTile.Name = _fullNamePath;
            _serializedTile.Visible = _tile.IsVisible;

            GameSerializer.RegisterTile(this);
        }

        public override void Load(SavedTile serializedTile)
        {
            // Load can run before Start, so a record is created here when none exists.
            if (_serializedTile == null)
            {
                _serializedTile = new MoM_SavedTile();
            }

            base.Load(serializedTile);

            MoM_SavedTile ourSavedTile = _serializedTile as MoM_SavedTile;
            if (ourSavedTile == null)
            {
                PrintLoadError("Unable to cast our SavedTile to " + typeof(MoM_SavedTile));
                return;
            }

            MoM_SavedTile theirSavedTile = serializedTile as MoM_SavedTile;
            if (theirSavedTile == null)
            {
                PrintLoadError("Unable to cast their SavedTile to " + typeof(MoM_SavedTile));
                return;
            }

            ourSavedTile.Visible = theirSavedTile.Visible;
            ourSavedTile.Current = theirSavedTile.Current;

            MoM_MapTile tile = _tile as MoM_MapTile;
            if (tile == null)
            {
                PrintLoadError("Unable to cast Tile to " + typeof(MoM_MapTile));
                return;
            }

            // Visibility is read from the live tile after base.Load has run.
            if (tile.IsVisible)
            {
                // AddTile always puts the tile in the revealed set, and in the current list only
                // when the saved Current is true.
                MoM_MapTileManager.AddTile(tile, ourSavedTile.Current);
            }
        }

        public override SavedTile Save()
        {
            MoM_SavedTile ourSavedTile = _serializedTile as MoM_SavedTile;
            if (ourSavedTile == null)
            {
                PrintSaveError("Unable to cast SavedTile to MoM_SavedTile");
            }
            else
            {
                MoM_MapTile tile = _tile as MoM_MapTile;
                if (tile == null)
                {
                    PrintSaveError("Unable to cast MapTile to MoM_MapTile");
                }
                else
                {
                    // Passing true asks about this round only, so Current is true just when the
                    // tile is in the manager's current list.
                    ourSavedTile.Current = MoM_MapTileManager.HasTileBeenRevealed(tile, true);
                }
            }

            return base.Save();
        }
    }

    [System.Serializable]
    public class MoM_SavedTile : SavedTile
    {
        public bool Current;
    }
}
