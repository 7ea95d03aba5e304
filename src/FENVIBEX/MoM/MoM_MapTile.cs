/*
 * Map tile that keeps the tile manager's records and the map bounds in step with its own
 * visibility. Revealing registers it with the manager and recomputes the bounds. Hiding waits for
 * the alpha tween to finish before disabling the renderer, or does it at once when not tweening.
 * On initialize it attaches a tile serializer, and on destroy it unloads its model asset.
 */
using UnityEngine;

namespace FENVIBEX.MoM
{
    public class MoM_MapTile : FENVIBEX.Common.MapTile
    {
        public TileModel Model;
        private EventDelegate _tweenHideFinished;

        protected override void Initialize()
        {
            base.Initialize();
            NGUITools.AddMissingComponent<MoM_TileSerializer>(gameObject);
        }

        void OnDestroy()
        {
            if (Model != null)
            {
                Resources.UnloadAsset(Model);
            }
        }

        public override void Reveal(bool notify, bool tween)
        {
            base.Reveal(notify, tween);

            MoM_MapTileManager.UpdateTileBounds();
        }

        protected override void OnReveal()
        {
            // isCurrent is true, so the tile joins both the current list and the revealed set.
            MoM_MapTileManager.AddTile(this, true);
        }

        public override void Hide(bool tween)
        {
            base.Hide(tween);
            
            if (_tweenAlpha != null && tween)
            {
                // The delegate is stored so OnTweenHideFinished can detach this exact instance.
                _tweenHideFinished = new EventDelegate(OnTweenHideFinished);
                _tweenAlpha.SetOnFinished(_tweenHideFinished);
            }
            else
            {
                OnTweenHideFinished();
            }
        }

        void OnTweenHideFinished()
        {
            if (_renderer != null)
            {
                _renderer.enabled = false;
            }

            // The delegate may be null because the immediate path reaches this method without one
            // being set.
            if (_tweenAlpha != null && _tweenHideFinished != null)
            {
                _tweenAlpha.RemoveOnFinished(_tweenHideFinished);
            }

            MoM_MapTileManager.UpdateTileBounds();
        }
    }
}
