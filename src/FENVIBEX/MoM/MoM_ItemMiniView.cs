/*
 * Fills an item mini view from its item node: it links the drag handler to the enclosing scroll
 * view once, shows the item image with a collider resized to fit it, and picks the border sprite
 * named after the item type followed by "Frame".
 */
using UnityEngine;
using FENVIBEX.Common;

namespace FENVIBEX.MoM
{
    [RequireComponent(typeof(UIDragScrollView))]
    public class MoM_ItemMiniView : MiniViewBase<MoM_NodeItem>
    {
        private UIDragScrollView _dragScrollView;

        [SerializeField]
        private UI2DSprite _sprite;

        [SerializeField]
        private UISprite _spriteBorder;

        protected override void LoadModel()
        {
            // The lookup runs only on the first load, so later model changes keep the same scroll
            // view link.
            if (_dragScrollView == null)
            {
                _dragScrollView = GetComponent<UIDragScrollView>();
                if (_dragScrollView != null)
                {
                    _dragScrollView.scrollView = GetComponentInParent<UIScrollView>();
                }
            }

            if (_sprite != null && _model != null)
            {
                _sprite.autoResizeBoxCollider = true;
                _sprite.sprite2D = _model.ItemImage;
                // Resized after the new sprite is set, so the clickable area matches the image.
                _sprite.ResizeCollider();

                if(_spriteBorder != null)
                {
                    _spriteBorder.spriteName = _model.Model.Type.ToString() + "Frame";
                }
            }
        }
    }
}
