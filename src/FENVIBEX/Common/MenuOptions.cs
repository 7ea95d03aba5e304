/*
 * Drives the options menu. Show loads the saved audio flags, fills the language and text-size
 * popups and the three toggles from FENVIBEXPlayerPrefs, and hooks IsItemSelectable onto both
 * popups. Hide does nothing while the confirm dialog or a popup is open; otherwise it unhooks,
 * closes the menu and raises Finished. Each toggle handler writes its flag straight to prefs. A
 * chosen language other than "en" goes through DialogLanguageConfirm before
 * CoroutineChangeLanguage loads the localization, swaps Localization.language, relabels the UI and
 * only then saves the new code.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using FENVIBEX.MoM;

namespace FENVIBEX.Common
{
    public class MenuOptions : MonoBehaviour
    {
        #region PlayerPrefs keys
        /// <summary>
        /// Keys under which each setting is stored through FENVIBEXPlayerPrefs; changing one leaves
        /// values already saved under the old key unread.
        /// </summary>
        public const string kPrefLanguage = "PREF_LANGUAGE";
        public const string kPrefNarration = "PREF_NARRATION";
        public const string kPrefSoundFX = "PREF_SOUNDFX";
        public const string kPrefMusic = "PREF_MUSIC";
        public const string kPrefFont = "PREF_FONT";
        #endregion

        #region Language-specifics
        /// <summary>
        /// The three language arrays are parallel: index i in each describes the same language, for
        /// example index 2 is "de", "German" and "Deutsch", so entries must be added or reordered
        /// in all three together.
        /// </summary>
        public static readonly string[] s_AllLanguageCodes = new string[] { "en", "zh", "de", "es", "fr", "it", "ja", "pl", "pt", "cz", "ru", "ko", "th" };
        /// <summary>
        /// NGUI language names; GetNGUILanguageForCode returns the entry at the code's index, and
        /// that value is assigned to Localization.language.
        /// </summary>
        private static readonly string[] s_AllNGUILanguages = new string[] { "English", "Chinese", "German", "Spanish", "French", "Italian", "Japanese", "Polish", "Portuguese", "Czech", "Russian",  "Korean", "Thai"};
        /// <summary>
        /// Native-language labels shown in the language popup, whose item data is
        /// s_AllLanguageCodes, so the selected label maps back to its code by position.
        /// </summary>
        private static readonly string[] s_AllLanguageLabels = new string[] { "English", "中文", "Deutsch", "Español", "Français", "Italiano", "日本語", "Polski", "Português", "čeština", "русский", "한국어", "ไทย" };
        #endregion

        #region Textsize-specifics
        /// <summary>
        /// Font codes are the popup item data and the value stored under kPrefFont; s_AllFontSizes
        /// holds the same keys, but those are run through Localization.Get to become the visible
        /// labels.
        /// </summary>
        public static readonly string[] s_AllFontCodes = new string[] { "UI_DEFAULT_TEXTSIZE", "UI_LARGE_TEXTSIZE" };
        private static readonly string[] s_AllFontSizes = new string[] { "UI_DEFAULT_TEXTSIZE", "UI_LARGE_TEXTSIZE" };
        #endregion      

        #region Serialized members
        /// <summary>
        /// SetupLanguagePopup, SetupFontPopup and InitializeMenu use both popups and both
        /// selected-value labels without null checks, so those must be assigned.
        /// </summary>
        [SerializeField] private FENVIBEX_UIPopupList PopupLanguage = null;
        [SerializeField] private UILabel LabelSelectedLanguage = null;
        [SerializeField] private FENVIBEX_UIPopupList PopupFont = null;
        [SerializeField] private UILabel LabelSelectedFont = null;
        [SerializeField] private UILabel LabelOptionsTitle = null;
        [SerializeField] private UIToggle ToggleNarration = null;
        [SerializeField] private UIToggle ToggleSoundFX = null;
        [SerializeField] private UIToggle ToggleMusic = null;
        [SerializeField] private GameObject DialogLanguageConfirm = null;
        [SerializeField] private UILabel LabelLanguageWarning = null;
        #endregion

        #region Private members
        /// <summary>
        /// The toggle handlers play their click only when this is true; it stays false from the
        /// start of Show until the end of that frame, so values pushed onto the toggles during
        /// setup make no sound.
        /// </summary>
        private bool _initialized = false;

        /// <summary>
        /// Working copies of the saved audio flags; the true defaults match those used by
        /// LoadSettingsFromDisk.
        /// </summary>
        private bool _useNarration = true;
        private bool _useSoundEffects = true;
        private bool _useMusic = true;

        /// <summary>
        /// Language picked but not yet applied: set by OnPopupLanguageChanged, read by
        /// OnLanguageChangeConfirmed, cleared on cancel or when CoroutineChangeLanguage finishes.
        /// </summary>
        private string _pendingLanguageCode = null;

        #endregion

        /// <summary>
        /// Execute code after menu has finished closing.
        /// </summary>
        public delegate void FinishedDelegate();
        /// <summary>
        /// Raised by Hide only after the menu has actually been deactivated, never when Hide
        /// returns early.
        /// </summary>
        public event FinishedDelegate Finished;

        #region Show/Hide
        public void Show()
        {
            // Cleared first so that handlers triggered while the menu is being populated below
            // stay silent.
            _initialized = false;

            gameObject.SetActive(true);

            // Initializeation of Menu 
            LoadSettingsFromDisk();
            // Must run after LoadSettingsFromDisk, because it copies the freshly loaded flags onto
            // the toggles.
            InitializeMenu();

            AudioController.PlaySound(SoundID.UI_Button1);

            if (PopupFont != null)
            {
                // Removing before adding keeps a single subscription no matter how often Show is
                // called.
                PopupFont.IsItemSelectable -= IsItemSelectable;
                PopupFont.IsItemSelectable += IsItemSelectable;
            }

            if (PopupLanguage != null)
            {
                PopupLanguage.IsItemSelectable -= IsItemSelectable;
                PopupLanguage.IsItemSelectable += IsItemSelectable;
            }
        }

        public void Hide()
        {
            // A close request while the confirm dialog or either popup is open is ignored, not
            // deferred; the caller must call Hide again later.
            if (DialogLanguageConfirm != null && DialogLanguageConfirm.activeInHierarchy == true)
            {
                return;
            }

            if (PopupLanguage != null && PopupLanguage.isOpen == true)
            {
                return;
            }

            if (PopupFont != null && PopupFont.isOpen == true)
            {
                return;
            }
            if (PopupLanguage != null)
            {
                PopupLanguage.IsItemSelectable -= IsItemSelectable;
            }
            if (PopupFont != null)
            {
                PopupFont.IsItemSelectable -= IsItemSelectable;
            }

            AudioController.PlaySound(SoundID.UI_Button1);
            gameObject.SetActive(false);

            if (null != Finished)
            {
                Finished();
            }
        }
        #endregion

        #region UI Events
        public void OnToggleNarrationChanged()
        {
            if (ToggleNarration != null)
            {
                // The value is persisted immediately, so there is no separate save step when the
                // menu closes.
                _useNarration = ToggleNarration.value;
                if (_initialized == true)
                {
                    AudioController.PlaySound(SoundID.UI_SoftButton);
                }
                FENVIBEXPlayerPrefs.SetBool(kPrefNarration, _useNarration);
            }
        }

        public void OnToggleSoundFxChanged()
        {
            if (ToggleSoundFX != null)
            {
                _useSoundEffects = ToggleSoundFX.value;
                if (_initialized == true)
                {
                    AudioController.PlaySound(SoundID.UI_SoftButton);
                }
                FENVIBEXPlayerPrefs.SetBool(kPrefSoundFX, _useSoundEffects);
            }
        }

        public void OnToggleMusicChanged()
        {
            if (ToggleMusic != null)
            {
                _useMusic = ToggleMusic.value;
                if (_initialized == true)
                {
                    AudioController.PlaySound(SoundID.UI_SoftButton);
                }
                FENVIBEXPlayerPrefs.SetBool(kPrefMusic, _useMusic);

                // Unlike narration and sound effects, the music flag is applied at once:
                // background volume goes to 1 when on and 0 when off.
                if (_useMusic)
                    AudioController.SetBGVolume(1f);
                else
                    AudioController.SetBGVolume(0f);
            }
        }

        public void OnPopupFontChanged()
        {
            // data is the item data of the selected entry, a font code; when nothing is selected
            // it is null and nothing is saved or applied.
            string selectedFont = PopupFont.data as string;
            if (PopupFont.data == null)
                return;
            FENVIBEXPlayerPrefs.SetString(kPrefFont, selectedFont);
            // The label shows the localized text, while the stored value and the text-size call
            // both use the raw code.
            LabelSelectedFont.text = Localization.Get(selectedFont);
            PersistantGameObject.Instance.ContollerSetTextSize(selectedFont);
        }

        public void OnPopupLanguageChanged()
        {
            string newLanguageCode = PopupLanguage.data as string;
            // With a null default, a missing saved language makes any selection, including "en",
            // count as a change.
            string curLanguageCode = FENVIBEXPlayerPrefs.GetString(kPrefLanguage, null);

            // Did the language actually change?
            if (newLanguageCode != curLanguageCode)
            {
                // Rejects a selection whose item data is null.
                if (!IsItemSelectable(newLanguageCode))
                    return;

                // Kept so the confirm and cancel handlers of the dialog know which code is
                // pending.
                _pendingLanguageCode = newLanguageCode;
                // Any code other than "en" first updates the warning label and shows the dialog;
                // applying it waits for OnLanguageChangeConfirmed.
                if (newLanguageCode != "en")
                {
                    // If there is some missing translations, confirm the user wants to change the language.
                    UpdateLanguageWarning(newLanguageCode);
                    if (DialogLanguageConfirm != null)
                    {
                        DialogLanguageConfirm.SetActive(true);
                    }
                }
                else
                {
                    // Since English is 100% supported, we can change it without prompting the user.
                    OnLanguageChangeConfirmed();
                }
            }
        }

        /// <summary>
        /// Clicked on the CANCEL button on the language change confirmation dialog.
        /// </summary>
        public void OnLanguageChangeCanceled()
        {
            // Drops the pending choice and closes the dialog; no preference or localization has
            // been touched at this point.
            _pendingLanguageCode = null;
            if (DialogLanguageConfirm != null)
            {
                DialogLanguageConfirm.SetActive(false);
            }
        }

        /// <summary>
        /// Clicked on the OK button on the language change confirmation dialog.
        /// </summary>
        public void OnLanguageChangeConfirmed()
        {
            if (LabelSelectedLanguage != null)
            {
                // The label switches to the new language at once, before the localization files
                // have finished loading.
                LabelSelectedLanguage.text = GetLanguageLabelForCode(_pendingLanguageCode);
            }
            // The code is passed in by value when the coroutine starts, and the coroutine itself
            // clears _pendingLanguageCode at the end.
            StartCoroutine(CoroutineChangeLanguage(_pendingLanguageCode));            
        }
        #endregion

        #region Language Change Functionality
        /// <summary>
        /// Applies a language in sequence: waits for the main localization, then, inside a game
        /// whose scenario supports the language, waits for the scenario localization; only after
        /// both does Localization.language change.
        /// </summary>
        private IEnumerator CoroutineChangeLanguage(string newLanguageCode)
        {
            // Load the main localization file.
            yield return StartCoroutine(PersistantGameObject.Instance.CoroutineLoadMainLocalization(newLanguageCode, true /*doFastSwitch*/));

            // Inside a game, GameData.Scenario is used without a null check here, unlike in
            // CoroutineUpdateLabels.
            if (GameController.Instance != null)
            {
                if (GameData.Scenario.IsLanguageTextSupported(newLanguageCode) == true)
                {
                    yield return StartCoroutine(PersistantGameObject.Instance.CoroutineLoadScenarioLocalization(GameData.Scenario.Name.Key, newLanguageCode));
                }
            }

            // Set new language.
            Localization.language = GetNGUILanguageForCode(newLanguageCode);

            // Started without yield, so label refresh runs alongside the remaining steps instead
            // of delaying them.
            StartCoroutine(CoroutineUpdateLabels(newLanguageCode));

            // Start background downloading of all asset bundles for this new language.
            string[] languageSpecificAssets = MoM_AssetLoader.GetAllLanguageSpecificAssetBundleNames(newLanguageCode);
            // A null result means no language bundles to fetch; the second argument is true only
            // for "en".
            if(languageSpecificAssets != null)
            {
                MoM_AssetLoader.StartBackgroundDownloading(languageSpecificAssets, (newLanguageCode == "en"));
            }

            // Cleanup
            _pendingLanguageCode = null;
            // The dialog closes only after loading, so it stays up for the whole switch.
            if (DialogLanguageConfirm != null)
            {
                DialogLanguageConfirm.SetActive(false);
            }

            // Save and update font
            FENVIBEXPlayerPrefs.SetString(kPrefLanguage, newLanguageCode);
            // Rebuilds the font popup so its labels are relocalized in the new language, reusing
            // the saved font code.
            SetupFontPopup(FENVIBEXPlayerPrefs.GetString(kPrefFont, null));
        }

        private IEnumerator CoroutineUpdateLabels(string languageCode)
        {
            // Relocalizes every label and texture under the UI root for the new code.
            UIRoot.LocalizeAllLabels();
            UIRoot.LocalizeAllTextures(languageCode);


            // If we're in an actual game, then we also need to force the masterMessageCache to refresh itself.
            if (GameController.Instance != null && GameData.Scenario != null)
            {
                // The message cache is reloaded only during a game, followed by a one-frame yield.
                MasterMessageCache.Reload(MasterMessageCache.kFilePath);
                yield return null;
            }
        }
        #endregion

        #region Save/Load
        public void LoadSettingsFromDisk()
        {
            // Each flag defaults to true when nothing has been saved yet.
            _useNarration = FENVIBEXPlayerPrefs.GetBool(kPrefNarration, true);
            _useSoundEffects = FENVIBEXPlayerPrefs.GetBool(kPrefSoundFX, true);
            _useMusic = FENVIBEXPlayerPrefs.GetBool(kPrefMusic, true);

            // Applying the volume here makes the saved music setting take effect on Show, before
            // the toggle is touched.
            if (_useMusic)
            {
                AudioController.SetBGVolume(1f);
            }
            else
            {
                AudioController.SetBGVolume(0f);
            }
        }
        #endregion

        #region Static Accessor for external code
        /// <summary>
        /// Linear search through s_AllLanguageCodes: "cz" yields "čeština", while an unknown or
        /// null code yields null.
        /// </summary>
        public static string GetLanguageLabelForCode(string languageCode)
        {
            for (int i = 0; i < s_AllLanguageCodes.Length; ++i)
            {
                if (s_AllLanguageCodes[i] == languageCode)
                {
                    return s_AllLanguageLabels[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Same lookup against the NGUI names, for example "ja" yields "Japanese"; an unknown code
        /// yields null.
        /// </summary>
        public static string GetNGUILanguageForCode(string languageCode)
        {
            for (int i = 0; i < s_AllLanguageCodes.Length; ++i)
            {
                if (s_AllLanguageCodes[i] == languageCode)
                {
                    return s_AllNGUILanguages[i];
                }
            }
            return null;
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Hooked onto both popups in Show and also called directly by OnPopupLanguageChanged: an
        /// item is selectable exactly when its data is not null.
        /// </summary>
        private static bool IsItemSelectable(object data)
        {
            if (data != null)
                return true;

            return false;
        }

        /// <summary>
        /// Returns a new list of the same length and order, each key passed through
        /// Localization.Get; the input list is left unchanged.
        /// </summary>
        public List<string> GetLocalizedListLabels(List<string> labels)
        {
            List<string> ret = new List<string>();
            foreach (string label in labels)
            {
                ret.Add(Localization.Get(label));
            }
            return ret;
        }

        private void SetupFontPopup(string curFont)
        {
            // Labels and data are built in the same order, so the selected localized label
            // corresponds to the font code at the same index.
            List<string> labels = new List<string>(s_AllFontSizes);
            List<object> datas = new List<object>(s_AllFontCodes);

            // Need to localized the labels.
            labels = GetLocalizedListLabels(labels);

            // items now holds localized strings, which is why value below is also set to a
            // localized string.
            PopupFont.items = labels;
            PopupFont.itemData = datas;

            // Set value to current font.
            PopupFont.value = Localization.Get(curFont);

            LabelSelectedFont.text = Localization.Get(curFont);
        }

        private void SetupLanguagePopup(string curLanguageCode)
        {
            List<string> language_labels = new List<string>(s_AllLanguageLabels);
            List<object> language_datas = new List<object>(s_AllLanguageCodes);

            // IndexOf returns -1 for an unknown code, which is clamped to 0: "xx" selects the
            // first entry, English, in the popup, while the label below gets null from
            // GetLanguageLabelForCode.
            int index = Mathf.Max(language_datas.IndexOf(curLanguageCode), 0);
            PopupLanguage.items = language_labels;
            PopupLanguage.itemData = language_datas;
            PopupLanguage.value = language_labels[index];
            LabelSelectedLanguage.text = GetLanguageLabelForCode(curLanguageCode);
        }

        // Populate the UI
        private void InitializeMenu()
        {  
            // Defaults to "en" when no language is saved, whereas OnPopupLanguageChanged reads the
            // same key with a null default.
            SetupLanguagePopup(FENVIBEXPlayerPrefs.GetString(kPrefLanguage, "en"));
            SetupFontPopup(FENVIBEXPlayerPrefs.GetString(kPrefFont, null));           
            
            if (ToggleNarration != null)
            {
                ToggleNarration.value = _useNarration;
            }

            if (ToggleSoundFX != null)
            {
                ToggleSoundFX.value = _useSoundEffects;
            }

            if (ToggleMusic != null)
            {
                ToggleMusic.value = _useMusic;
            }

            // The warning reflects whatever code the popup's data holds after the setup above.
            UpdateLanguageWarning(PopupLanguage.data as string);

            // Started last; it sets _initialized only at the end of this frame.
            StartCoroutine(CoroutineCompleteinitialization());
        }

        /// <summary>
        /// Shows the warning label when any available scenario lacks text for the code; null
        /// entries are skipped, and a null or empty scenario list hides the warning.
        /// </summary>
        private void UpdateLanguageWarning(string languageCode)
        {
            if (LabelLanguageWarning != null)
            {
                bool noMissingTranslatedText = true;
                var availableScenarios = MoMDBManager.DB.GetAvailableScenarios(false);
                if (availableScenarios != null)
                {
                    foreach (var scenario in availableScenarios)
                    {
                        if (scenario != null)
                        {
                            if (scenario.IsLanguageTextSupported(languageCode) == false)
                            {
                                noMissingTranslatedText = false;
                                break;
                            }
                        }
                    }
                }
                LabelLanguageWarning.gameObject.SetActive(!noMissingTranslatedText);
            }
        }

        private IEnumerator CoroutineCompleteinitialization()
        {
            // Waiting until the end of the frame lets toggle changes made during this frame's
            // setup still see _initialized as false.
            yield return new WaitForEndOfFrame();
            _initialized = true;
        }

        #endregion
    }
}
