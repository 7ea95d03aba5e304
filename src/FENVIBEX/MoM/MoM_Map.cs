/*
 * Shows and hides the map's tiles and nodes. Reveal re-shows, without tweening, the tiles the tile
 * manager has recorded as revealed in any round and the nodes flagged as revealed. Hide hides
 * every visible tile with a tween and every visible node. Initialize builds the alpha tween and
 * its finish callbacks. Those finish handlers detach themselves and have the tile manager
 * recompute the map bounds, and the hide handler also deactivates the map.
 */
namespace FENVIBEX.MoM
{    
    public class MoM_Map : FENVIBEX.Common.Map
    {
        private TweenAlpha _tweenAlpha;
        private EventDelegate _callbackReveal;
        private EventDelegate _callbackHide;

        public void Reveal(bool tween)
        {
            // Tiles are gathered lazily on the first Reveal. The second null check covers an
            // Initialize that finds no tiles.
            if (_tiles == null)
            {
                Initialize();
                if (_tiles == null)
                {
                    DebugBehaviour.LogError("No tiles found for map");
                    return;
                }
            }

            if (_nodes == null)
            {
                DebugBehaviour.LogError("No nodes found for map");
                return;
            }

            // Passing false asks about every round, not just this one, so tiles revealed in
            // earlier rounds come back as well.
            for (int i = 0; i < _tiles.Length; ++i)
            {
                MoM_MapTile tile = _tiles[i] as MoM_MapTile;
                if (tile != null && MoM_MapTileManager.HasTileBeenRevealed(tile, false))
                {
                    tile.Reveal(false, false);
                }
            }

            for (int i = 0; i < _nodes.Length; ++i)
            {
                MoM_NodeBase node = _nodes[i] as MoM_NodeBase;
                if (node != null && node.HasBeenRevealed)
                {
                    node.Reveal(false);
                }
            }            
        }

        /// <summary>
        /// Unlike Reveal, Hide does not initialize; it only logs and returns when tiles or nodes
        /// are missing.
        /// </summary>
        public void Hide(bool tween)
        {
            if (_tiles == null)
            {
                DebugBehaviour.LogError("No tiles found for map");
                return;
            }

            if (_nodes == null)
            {
                DebugBehaviour.LogError("No nodes found for map");
                return;
            }
            
            for (int i = 0; i < _tiles.Length; ++i)
            {
                MoM_MapTile tile = _tiles[i] as MoM_MapTile;
                // Passing true lets the tile fade out; the tile turns its renderer off only once
                // its tween finishes.
                if (tile != null && tile.IsVisible) { tile.Hide(true); }
            }

            for (int i = 0; i < _nodes.Length; ++i)
            {
                MoM_NodeBase node = _nodes[i] as MoM_NodeBase;
                if (node != null && node.IsVisible) { node.Hide(); }
            }
        }

        protected override void Initialize()
        {
            base.Initialize();

            // The callbacks are kept in fields so the same instances can later be removed from the
            // tween.
            _callbackReveal = new EventDelegate(OnRevealFinished);
            _callbackHide = new EventDelegate(OnHideFinished);
            _tweenAlpha = NGUITools.AddMissingComponent<TweenAlpha>(gameObject);
        }

        void OnRevealFinished()
        {
            if (_tweenAlpha != null)
            {
                _tweenAlpha.RemoveOnFinished(_callbackReveal);
            }

            MoM_MapTileManager.UpdateTileBounds();
        }

        void OnHideFinished()
        {
            if (_tweenAlpha != null)
            {
                _tweenAlpha.RemoveOnFinished(_callbackHide);
            }

            // The map is deactivated before the bounds are recomputed.
            SetActive(false);

            MoM_MapTileManager.UpdateTileBounds();
        }      
    }
}
