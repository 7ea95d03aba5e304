/*
 * Runs the in-game HUD: it wires the menu, options, monster, item and end-phase buttons to their
 * handlers, and keeps each menu button's glow in step with its menu's visibility. Static helpers
 * reach the live view through Instance, so other code can show, hide or relabel the HUD without
 * holding a reference to it. Ending a phase takes two steps: the button opens a confirm/cancel
 * popup, and only the popup's callback ends the phase. PhaseChanged from GameController drives the
 * phase transition animation and the phase label. CanClickHUD gates most buttons against popups,
 * camera moves, a locked monster menu and the puzzle view.
 */
using UnityEngine;
using FENVIBEX.Common;

namespace FENVIBEX.MoM
{
    public class MoM_GameViewManager : GameViewManager
    {
        public static bool ShowDebugInfo = false;

        #region Serialized Fields

        [SerializeField]
        private GameViewButton _buttonMonsterMenu;

        [SerializeField]
        private GameViewButton _buttonItemsMenu;

        [SerializeField]
        private GameViewButton _buttonMainMenu;

        [SerializeField]
        private GameViewButton _buttonOptions;

        /// <summary>
        /// Its VisibilityChanged event drives the glow on the items button.
        /// </summary>
        [SerializeField]
        private MoM_ItemMenuViewManager _itemViewManager;

        /// <summary>
        /// Its VisibilityChanged event drives the glow on the monster button, and its
        /// IsShowingMessage state blocks HUD clicks and phase ending.
        /// </summary>
        [SerializeField]
        private MoM_MonsterMenuViewManager _monsterViewManager;

        [SerializeField]
        private MoM_InGameMenuManager _inGameMenuManager;

        [SerializeField]
        private MenuOptions _inGameOptionsManager;

        [SerializeField]
        private GameViewButton _buttonEndPhase;

        [SerializeField]
        private MoM_GamePhaseTransition _phaseTransitioner;

        /// <summary>
        /// When assigned, Show and Hide fade the HUD with this tween instead of switching the
        /// GameObject on and off.
        /// </summary>
        [SerializeField]
        private TweenAlpha _tweenAlpha;

        [SerializeField]
        private LocalizedTextNGUI _labelCurrentPhase;
        #endregion

        #region Unity Methods

        private void Start()
        {
            // PhaseChanged is attached here rather than in Register, and detached in Unregister.
            // Removing the handler before adding it keeps it from being attached twice.
            if (GameController.Instance != null)
            {
                GameController.Instance.PhaseChanged -= OnPhaseChanged;
                GameController.Instance.PhaseChanged += OnPhaseChanged;
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Does nothing when no MoM_GameViewManager instance exists or no end-phase button is
        /// assigned.
        /// </summary>
        public static void SetPhaseButtonVisibility(bool isVisible)
        {
            MoM_GameViewManager gameview = Instance as MoM_GameViewManager;
            if (gameview != null && gameview._buttonEndPhase != null)
            {
                gameview._buttonEndPhase.gameObject.SetActive(isVisible);
            }
        }
        /// <summary>
        /// With a tween assigned, the fade plays forward from its start; without one, the HUD
        /// object is simply activated.
        /// </summary>
        public static void Show(bool tween)
        {
            var gameview = Instance as MoM_GameViewManager;
            if (gameview != null)
            {
                if (gameview._tweenAlpha != null)
                {
                    FENVIBEXTools.ResetPlayForward(gameview._tweenAlpha);
                }
                else
                {
                    gameview.gameObject.SetActive(true);
                }
            }
        }

        public static void Hide(bool tween)
        {
            var gameview = Instance as MoM_GameViewManager;
            if (gameview != null)
            {
                if (gameview._tweenAlpha != null)
                {
                    // The fade is replayed in reverse from its start, and the monster and item
                    // menus are closed along with it.
                    FENVIBEXTools.ResetPlayReverse(gameview._tweenAlpha);
                    
                    // Hide these two menus as well
                    MoM_MonsterMenuViewManager.Hide();
                    MoM_ItemMenuViewManager.Hide();
                }
                else
                {
                    // Without a tween the HUD is deactivated outright, and the monster and item
                    // menus are left as they are.
                    gameview.gameObject.SetActive(false);
                }
            }
        }

        public static void SetPhaseLabel(GamePhase phase)
        {
            var gameview = Instance as MoM_GameViewManager;
            if (gameview != null && gameview._labelCurrentPhase != null)
            {
                // The enum name is appended and the whole key is upper-cased, so GamePhase.Mythos
                // gives "UI_PHASE_MYTHOS".
                string key = "UI_PHASE_" + phase;
                gameview._labelCurrentPhase.UpdateLocalization(new LocalizationPacket(key.ToUpper()));
            }
        }

        #endregion

        #region Implemented Methods

        /// <summary>
        /// Each subscription is skipped when its reference is unassigned, and Unregister mirrors
        /// these checks so every handler attached here is detached there.
        /// </summary>
        protected override void Register()
        {
            base.Register();

            if (_buttonMainMenu != null)
            {
                _buttonMainMenu.Clicked += OnMainMenuButtonClicked;
            }
            if (_buttonMonsterMenu != null)
            {
                _buttonMonsterMenu.Clicked += OnMonsterMenuButtonClicked;
            }
            if (_buttonItemsMenu != null)
            {
                _buttonItemsMenu.Clicked += OnItemsMenuButtonClicked;
            }
            if (_buttonEndPhase != null)
            {
                _buttonEndPhase.Clicked += OnButtonEndPhaseClicked;
            }
            if(_buttonOptions != null)
            {
                _buttonOptions.Clicked += OnOptionsButtonClicked;
            }
            if (_monsterViewManager != null)
            {
                _monsterViewManager.VisibilityChanged += OnMonsterMenuVisibilityChanged;
            }
            if (_itemViewManager != null)
            {
                _itemViewManager.VisibilityChanged += OnItemMenuVisibilityChanged;
            }
        }

        protected override void Unregister()
        {
            base.Unregister();

            if (_buttonMainMenu != null)
            {
                _buttonMainMenu.Clicked -= OnMainMenuButtonClicked;
            }
            if (_buttonMonsterMenu != null)
            {
                _buttonMonsterMenu.Clicked -= OnMonsterMenuButtonClicked;
            }
            if (_buttonItemsMenu != null)
            {
                _buttonItemsMenu.Clicked -= OnItemsMenuButtonClicked;
            }
            if (_buttonEndPhase != null)
            {
                _buttonEndPhase.Clicked -= OnButtonEndPhaseClicked;
            }
            if(_buttonOptions != null)
            {
                _buttonOptions.Clicked -= OnOptionsButtonClicked;
            }
            if (_monsterViewManager != null)
            {
                _monsterViewManager.VisibilityChanged -= OnMonsterMenuVisibilityChanged;
            }
            if (_itemViewManager != null)
            {
                _itemViewManager.VisibilityChanged -= OnItemMenuVisibilityChanged;
            }
            // Also detaches the PhaseChanged handler that Start attached.
            if (GameController.Instance != null)
            {
                GameController.Instance.PhaseChanged -= OnPhaseChanged;
            }
        }

        #endregion

        #region Button Handlers

        /// <summary>
        /// Opens the in-game menu without going through CanClickHUD, so it still responds while
        /// other HUD buttons are blocked.
        /// </summary>
        private void OnMainMenuButtonClicked(GameViewButton button)
        {
            AudioController.PlaySound(SoundID.UI_Button1);
            _inGameMenuManager.ShowMenu();
        }

        private void OnOptionsButtonClicked(GameViewButton button)
        {
            if (!CanClickHUD())
            {
                return;
            }
			_inGameOptionsManager.Show();
        }

        private void OnMonsterMenuButtonClicked(GameViewButton button)
        {
            if (!CanClickHUD())
            {
                return;
            }

            AudioController.PlaySound(SoundID.UI_Button1);
            MoM_MonsterMenuViewManager.ToggleVisibility();
        }

        private void OnItemsMenuButtonClicked(GameViewButton button)
        {
            if(!CanClickHUD())
            {
                return;
            }

            AudioController.PlaySound(SoundID.UI_Button1);
            MoM_ItemMenuViewManager.ToggleVisibility();
        }

        /// <summary>
        /// Opens a confirmation popup only; the phase is ended later in OnPhaseProgressDecision if
        /// the player confirms.
        /// </summary>
        private void OnButtonEndPhaseClicked(GameViewButton button)
        {
            if (!CanClickHUD())
            {
                return;
            }

            // @HACK - force-hide these menus as to not cause trouble in the middle
            // of ending phases
            if (MoM_MonsterMenuViewManager.IsVisible)
            {
                MoM_MonsterMenuViewManager.Hide();
            }
            if (MoM_ItemMenuViewManager.IsVisible)
            {
                MoM_ItemMenuViewManager.Hide();
            }

            AudioController.PlaySound(SoundID.UI_Button1);

            PopupStyle popupStyle = new PopupStyle();
            PopupPlacement popupPlacement = new PopupPlacement(false, PopupPlacement.PopupCenterOn.Center, Vector3.zero);
            // Any phase other than Mythos uses the investigator message, and
            // OnPhaseProgressDecision picks the same key again when it records the confirmation.
            string messageKey = (GameController.CurrentPhase == GamePhase.Mythos ? "END_MYTHOS_PHASE" : "END_INVESTIGATOR_PHASE");
            MessageViewManager.ShowConfirmCancel(
                messageLocalization: new LocalizationPacket { Key = messageKey },
                popupLocalization: new ConfirmCancelLocalization(new LocalizationPacket { Key = "UI_CONFIRM" }, new LocalizationPacket { Key = "UI_CANCEL" }),
                style:        popupStyle,
                placement:    popupPlacement,
                decisionCallback: OnPhaseProgressDecision);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Returns false if any blocker is active: a global message, a moving camera, a
        /// monster-menu message, a locked monster menu or a visible puzzle view.
        /// </summary>
        private bool CanClickHUD()
        {
            if (MoM_Globals.IsShowingMessage)
            {
                return false;
            }
            if (CameraController.IsCameraMoving)
            {
                return false;
            }
            if (_monsterViewManager.IsShowingMessage)
            {
                return false;
            }
            if (MoM_MonsterMenuViewManager.IsLocked)
            {
                return false;
            }
            if (PuzzleViewController.IsVisible)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// The popup is hidden whatever the player chose.
        /// </summary>
        private void OnPhaseProgressDecision(bool confirm)
        {
            MessageViewManager.Hide();
            if (confirm)
            {
                // The monster menu state is checked again because it can change while the popup is
                // open. If it is busy, confirming does nothing, and the popup is already gone.
                if (_monsterViewManager.IsShowingMessage || MoM_MonsterMenuViewManager.IsLocked)
                {
                    return;
                }

                string messageKey = (GameController.CurrentPhase == GamePhase.Mythos ? "END_MYTHOS_PHASE" : "END_INVESTIGATOR_PHASE");
                // GameData.Round is read before EndCurrentPhase runs, so both entries are logged
                // under the round in which the player confirmed.
                MoM_MasterMessageCache.AddMessage(GameData.Round, messageKey);
                MoM_MasterMessageCache.AddMessage(GameData.Round, "UI_CONFIRM");

                GameController.EndCurrentPhase(autosave: true);
            }
        }

        private void OnMonsterMenuVisibilityChanged(bool isVisible)
        {
            ToggleButtonGlow(_buttonMonsterMenu, isVisible);
        }

        private void OnItemMenuVisibilityChanged(bool isVisible)
        {
            ToggleButtonGlow(_buttonItemsMenu, isVisible);
        }

        /// <summary>
        /// Only Mythos and Investigator start a transition animation; any other phase just updates
        /// the label.
        /// </summary>
        private void OnPhaseChanged(GamePhase newPhase)
        {
            if (newPhase == GamePhase.Mythos)
            {
                if (_phaseTransitioner != null)
                {
                    _phaseTransitioner.BeginMythosPhase();
                }
            }
            else if (newPhase == GamePhase.Investigator)
            {
                if (_phaseTransitioner != null)
                {
                    _phaseTransitioner.BeginInvestigatorPhase();
                }
            }
            SetPhaseLabel(newPhase);
        }

        /// <summary>
        /// Turns a HUD button's glow on when its menu becomes visible and off when it hides;
        /// buttons with no TweenAlpha child are left untouched.
        /// </summary>
        private static void ToggleButtonGlow(GameViewButton buttonHUD, bool isVisible)
        {
            if (buttonHUD == null)
            {
                return;
            }

            // Glow only exists for Items and Monster HUD buttons
            TweenAlpha glow = buttonHUD.GetComponentInChildren<TweenAlpha>(true);
            if(glow != null)
            {
                if(isVisible)
                {
                    glow.gameObject.SetActive(true);
                    // Activating the glow and then replaying its tween from the start restarts the
                    // pulse each time the menu opens.
                    FENVIBEXTools.ResetPlayForward(glow);
                }
                else
                {
                    glow.gameObject.SetActive(false);
                }
            }
        }
        #endregion
    }
}
