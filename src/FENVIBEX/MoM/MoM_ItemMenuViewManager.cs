using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using FENVIBEX.Common;

namespace FENVIBEX.MoM
{
    /// <summary>
    /// Item list drawer. Opening it closes the monster menu, so at most one of the two lists is
    /// open.
    /// </summary>
    public class MoM_ItemMenuViewManager : MoM_MenuViewManager<MoM_NodeItem>
    {
        public TweenAlpha ItemMainMenuView;

        #region Unity Methods
        private void Start()
        {
            // Starts at alpha 0 and inactive, then calls ImplShow so the fade-in starts from full
            // transparency.
            this.gameObject.GetComponent<UIPanel>().alpha = 0.0f;
            this.gameObject.SetActive(false);
            ImplShow();
        }
        #endregion

        public void CreateItemView(MoM_NodeItem sourceNode)
        {
            MoM_ItemMiniView itemView = CreateNewView<MoM_ItemMiniView>();
            itemView.Model = sourceNode;
        }

        public void RemoveItemView(MoM_NodeItem sourceNode)
        {
            if (sourceNode == null)
            {
                return;
            }

            MoM_ItemMiniView itemView;
            itemView = FindView(delegate(MiniViewBase curView)
            {
                // The cast assumes every view in this manager is an MoM_ItemMiniView; another type
                // would throw here.
                return ((curView as MoM_ItemMiniView).Model == sourceNode);
            }) as MoM_ItemMiniView;

            if (itemView != null)
            {
                RemoveView(itemView);
            }
            else
            {
                Debug.LogWarningFormat("Unable to find view with source {0}", sourceNode);
            }
        }

        #region Implemented Methods
        protected override void ImplShow()
        {
            base.ImplShow();
            ItemMainMenuView.PlayForward();
            if (MoM_MonsterMenuViewManager.IsVisible)
            {
                MoM_MonsterMenuViewManager.Hide();
            }
        }

        protected override void ImplHide()
        {
            UnselectSelection();
            AudioController.PlaySound(SoundID.UI_UISlideOut);
            if (_tweenListDrawer != null)
            {
                FENVIBEXTools.ResetPlayReverse(_tweenListDrawer);
            }
            StartCoroutine(CoroutineHideMenu(ItemMainMenuView));
        }

        protected override void SelectMiniView(MiniViewBase miniView, bool tween = true)
        {
            if (miniView == null)
            {
                UnselectSelection();
                return;
            }

            AudioController.PlaySound(SoundID.UI_Button2);

            MoM_ItemMiniView itemMiniView = miniView as MoM_ItemMiniView;
            // Selecting an item is never kept as a selection; it triggers the item's interaction
            // right away.
            itemMiniView.Model.Interact();
        }

        protected override void UnselectSelection()
        {
            _selectedMiniView = null;
            AudioController.PlaySound(SoundID.UI_Button2);
        }
        #endregion

        #region Private Methods
        private void LoadButton(GameViewButton button, MoM_NodeItem.InteractionOption option)
        {
            if(button == null || option == null)
            {
                return;
            }

            // Button starts off disabled, so enable it if the information exists
            button.gameObject.SetActive(!string.IsNullOrEmpty(option.EventName));
            button.SetLocalization(option.Localization);
        }

        private IEnumerator CoroutineHideMenu(TweenAlpha menuTween)
        {
            yield return StartCoroutine(FENVIBEXTools.CoroutinePlayReverse(menuTween));
            menuTween.gameObject.SetActive(false);
            // The visibility change is signalled only after the fade ends, so the HUD glow turns
            // off when the list is fully gone.
            SignalVisibilityChanged(false);
            yield break;
        }
        #endregion
    }
}
