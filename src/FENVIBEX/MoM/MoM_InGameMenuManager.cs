/*
 * Runs the pause menu singleton: it shows and hides the panel, switches between the main menu, the
 * message log and a shared confirmation dialogue, and carries out whichever action the player
 * confirms. Each destructive button calls ShowConfirmationView, which records a ConfirmationType
 * and swaps the main menu for the dialogue; ConfirmationConfirm then dispatches on that stored
 * type. Static helpers let scenario code change the objective text, enable the win button and
 * replace the cutscene used when the scenario is lost.
 */
using UnityEngine;
using System.Collections;
using FENVIBEX.Common;

namespace FENVIBEX.MoM
{
    public class MoM_InGameMenuManager : SingletonBehaviour<MoM_InGameMenuManager>
    {
        /// <summary>
        /// Cutscene played by a confirmed LoseScenario. Initialize resets it to the
        /// investigator-death cutscene, and ChangeLoseScenarioCutscene can override it.
        /// </summary>
        public static Cutscene LoseScenarioCutscene;

        #region Enums
        private enum ConfirmationType
        {
            INVALID = 0,
            GameOver = 1,
            LoseScenario = 2,
            QuitScenario = 3,
            FireConfirmation =4
        }
        #endregion

        public TweenAlpha CutsceneTransitioner;

        public TweenAlpha PanelTween;
        public GameObject MainMenu;

        public MessageLogView MessageLog;

        #region Confirm Dialog
        public GameObject ConfirmationDialogue;
        public UILabel ConfirmationMessage;
        /// <summary>
        /// Set by ShowConfirmationView and cleared to INVALID by ShowMenu and ConfirmationCancel;
        /// while it is INVALID, ConfirmationConfirm does nothing.
        /// </summary>
        private ConfirmationType _currentConfirmation = ConfirmationType.INVALID;
        #endregion

        public UITable MenuTable;
        public UIButton ButtonWin;

        public LocalizedTextNGUI LabelObjectiveTitle;
        public LocalizedTextNGUI LabelObjectiveDescription;

        public UIButton ButtonSaveAndQuit;

        public UILabel LabelConfirmationDialogConfirm;

        #region Unity Methods
        protected override void Initialize()
        {
            // The object starts hidden, and ShowMenu later turns on the panel's own GameObject
            // when the menu is opened.
            LoseScenarioCutscene = Cutscene.All_InvestigatorDeath;

            this.gameObject.SetActive(false);
        }
        #endregion

        #region Button Click Methods
        public void ResumeClicked()
        {
            // While the message log is open, Resume is ignored, so the log must be closed first.
            if (MessageLog.IsVisible)
            {
                return;
            }

            AudioController.PlaySound(SoundID.UI_Button1);
            HideMenu();
        }

        public void MessageLogClicked()
        {
            AudioController.PlaySound(SoundID.UI_Button1);
            ToggleMessageLogView(true);
        }

        public void MessageLogClose()
        {
            AudioController.PlaySound(SoundID.UI_Button1);
            ToggleMessageLogView(false);
        }

        public void OnButtonSetFireClicked()
        {
            AudioController.PlaySound(SoundID.UI_Button1);
            ShowConfirmationView(ConfirmationType.FireConfirmation, "MENU_CONFIRM_FIRE", "UI_CONFIRM");
        }

        public void GameOverClicked()
        {
            ShowConfirmationView(ConfirmationType.GameOver, "MENU_CONFIRM_END", "UI_END_GAME");
        }

        public void LoseScenarioClicked()
        {
            ShowConfirmationView(ConfirmationType.LoseScenario, "MENU_CONFIRM_LOSE", "UI_END_GAME");
        }

        public void QuitScenarioClicked()
        {
            if (MoM_Globals.IsShowingMessage)
            {
                return;
            }
            ShowConfirmationView(ConfirmationType.QuitScenario, "MENU_CONFIRM_QUIT", "UI_CONFIRM");
        }

        public void ConfirmationConfirm()
        {
            AudioController.PlaySound(SoundID.UI_Button1);
            switch (_currentConfirmation)
            {
                case ConfirmationType.GameOver:
                    // Quits without saving and then clears any saved game, so the run cannot be
                    // resumed.
                    GameController.QuitToTitlescreen(false);
                    GameData.ClearSavedGameData();
                    break;
                case ConfirmationType.LoseScenario:
                    GameController.EndGame(false, LoseScenarioCutscene);
                    break;
                case ConfirmationType.QuitScenario:
                    // Unlike GameOver, this quit saves and keeps the saved data.
                    GameController.QuitToTitlescreen(save: true);
                    break;
                case ConfirmationType.FireConfirmation:
                    // Only the fire option stays in the scenario: it sets the flag and closes the
                    // menu.
                    GameData.IsFireBurning = true;
                    HideMenu();
                    break;
                default:
                    return;
            }
        }

        public void ConfirmationCancel()
        {
            AudioController.PlaySound(SoundID.UI_Button1);

            _currentConfirmation = ConfirmationType.INVALID;
            MainMenu.SetActive(true);
            ConfirmationDialogue.SetActive(false);
        }
        #endregion

        public void ShowMenu()
        {
            // The confirmation state is reset every time the menu opens, so a stale type from an
            // earlier dialogue cannot be confirmed.
            _currentConfirmation = ConfirmationType.INVALID;
            PanelTween.gameObject.SetActive(true);
            MainMenu.SetActive(true);
            ConfirmationDialogue.SetActive(false);
            if(ButtonSaveAndQuit != null)
            {
                // Save-and-quit is clickable only while GameController.CanSave is true; the button
                // is optional.
                ButtonSaveAndQuit.isEnabled = GameController.CanSave;
            }
            PanelTween.PlayForward();
        }

        public void HideMenu()
        {
            StartCoroutine(CoroutineHideMenu());
        }

        private void ToggleMessageLogView(bool isVisible)
        {
            // The main menu and the message log replace each other, so only one of them is shown
            // at a time.
            MainMenu.SetActive(!isVisible);
            if (isVisible)
            {
                MessageLog.Show(GameData.Round);
            }
            else
            {
                MessageLog.Hide();
            }
        }

        private void ShowConfirmationView(ConfirmationType currentConfirmation, string messageKey, string confirmKey = "UI_CONFIRM")
        {
            AudioController.PlaySound(SoundID.UI_Button1);

            _currentConfirmation = currentConfirmation;
            ConfirmationMessage.text = Localization.Get(messageKey);
            if (LabelConfirmationDialogConfirm != null)
            {
                LabelConfirmationDialogConfirm.text = Localization.Get(confirmKey);
            }
            MainMenu.SetActive(false);
            ConfirmationDialogue.SetActive(true);
        }

        private IEnumerator CoroutineHideMenu()
        {
            // Waits for the reverse fade to finish before deactivating the panel, so it does not
            // vanish mid-fade.
            yield return StartCoroutine(FENVIBEXTools.CoroutinePlayReverse(PanelTween));
            PanelTween.gameObject.SetActive(false);
        }

        public static void ChangeObjective(LocalizationPacket descriptionKey)
        {
            MoM_InGameMenuManager mgr = Instance as MoM_InGameMenuManager;
            if(mgr != null)
            {
                mgr.LabelObjectiveDescription.UpdateLocalization(descriptionKey);
            }
        }

        /// <summary>
        /// Only the enabled state of the win button changes; the cutscene argument is not read
        /// here.
        /// </summary>
        public static void EnableWinCondition(bool enable, Cutscene cutscene)
        {
            MoM_InGameMenuManager mgr = Instance as MoM_InGameMenuManager;
            if(mgr != null)
            {
                mgr.ButtonWin.isEnabled = enable;
            }
        }

        public static void ChangeLoseScenarioCutscene(Cutscene cutscene)
        {
            // Does nothing while no menu instance exists.
            if (!InstanceExists)
            {
                return;
            }

            LoseScenarioCutscene = cutscene;
        }
    }
}
