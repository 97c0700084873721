/*
 * Runs the options menu. Showing it reads saved preferences, fills the language and font popups
 * and sets the audio toggles, and each UI handler writes its change straight back through
 * FENVIBEXPlayerPrefs. Three parallel language tables map a short code to an NGUI language name
 * and a native label by shared index. A language change takes two steps: the popup records a
 * pending code, and non-English picks wait behind a confirmation dialog. The confirmed code then
 * drives a coroutine that loads localization, relabels the UI, queues language-specific asset
 * bundles and saves the choice. Hide refuses to close while a dialog or popup is open, then raises
 * Finished.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace FENVIBEX.Common
{
    public class MenuOptions : MonoBehaviour
    {
        /// <summary>
        /// Preference keys used for every read and write below; changing a string stops the code
        /// from finding values saved under the old key.
        /// </summary>
        public const string kPrefLanguage = "PREF_LANGUAGE";
        public const string kPrefNarration = "PREF_NARRATION";
        public const string kPrefSoundFX = "PREF_SOUNDFX";
        public const string kPrefMusic = "PREF_MUSIC";
        public const string kPrefFont = "PREF_FONT";

        /// <summary>
        /// PopupList containing the selectable languages
        /// </summary>
        [SerializeField] private FENVIBEX_UIPopupList PopupLanguage;

        /// <summary>
        /// Label Showing the language selected using the Popup
        /// </summary>
        [SerializeField] private UILabel LabelSelectedLanguage;

        /// <summary>
        /// PopupList containing the selectable font sizes
        /// </summary>
        [SerializeField] private FENVIBEX_UIPopupList PopupFont;

        /// <summary>
        /// Label showing the currently selected font size
        /// </summary>
        [SerializeField] private UILabel LabelSelectedFont;
        
        /// <summary>
        /// Label showing the options title
        /// </summary>
        [SerializeField] private UILabel LabelOptionsTitle;
        

        /// <summary>
        /// Toggle to set the Narration On/Off
        /// </summary>
        [SerializeField] private UIToggle ToggleNarration;

        /// <summary>
        /// Toggle to set the Sound FX On/Off
        /// </summary>
        [SerializeField] private UIToggle ToggleSoundFX;

        /// <summary>
        /// Toggle to set Music On/Off
        /// </summary>
        [SerializeField] private UIToggle ToggleMusic;

        /// <summary>
        /// Button to launch Graphics Settings
        /// </summary>
        [SerializeField] private UIButton GraphicsButton;

        /// <summary>
        /// Dialog to switch the language 
        /// </summary>
        [SerializeField] private GameObject DialogLanguageConfirm;

        /// <summary>
        /// Dialog for graphic settings
        /// </summary>
        [SerializeField] private MoM.MoM_GraphicSettings DialogGraphicSettings;

        /// <summary>
        /// Label showing that no expansion uses the selected language
        /// </summary>
        [SerializeField] private UILabel LabelLanguageWarning;

        /// <summary>
        /// Stays false from Show until the end of that frame, so toggle handlers fired by
        /// InitializeMenu setting toggle values play no click sound.
        /// </summary>
        private bool _initialized;

        /// <summary>
        /// Global toggle to use narration when present
        /// </summary>
        private bool _useNarration = true;

        /// <summary>
        /// The global toggle to play sound effects or not
        /// </summary>
        private bool _useSoundEffects = true;

        /// <summary>
        /// Global toggle to play music when present.
        /// </summary>
        private bool _useMusic = true;

        /// <summary>
        /// List of language codes
        /// </summary>
        public static readonly string[] s_AllLanguageCodes = new string[]
        {
            "en", // English
            "zh", // Chinese
            "de", // German
            "es", // Spanish-418
            "fr", // French
            "it", // Italian
            "ja", // Japanese
            "pl", // Polish-48
            "pt", // Portuguese-4
            "cz", // Czech
            "ru", // Russian
            "ko", // Korean
            "th", // Thai
            "uk"  // Ukrainian
        };

        /// <summary>
        /// Parallel to s_AllLanguageCodes, so all three language tables must keep the same order
        /// and length. For example, "de" at index 2 maps to "German" here and to "Deutsch" in the
        /// label table.
        /// </summary>
        private static readonly string[] s_AllNGUILanguages = new string[]
        {
            "English",
            "Chinese",
            "German",
            "Spanish",
            "French",
            "Italian",
            "Japanese",
            "Polish",
            "Portuguese",
            "Czech",
            "Russian",
            "Korean",
            "Thai",
            "Ukrainian"
        };
        
        /// <summary>
        /// Native-script names shown in the popup and in the selected-language label, indexed like
        /// the codes.
        /// </summary>
        private static readonly string[] s_AllLanguageLabels = new string[]
        {
            "English",  // English
            "中文",      // Chinese
            "Deutsch",  // German
            "Español",  // Spanish-418
            "Français", // French
            "Italiano", // Italian
            "日本語",    // Japanese
            "Polski",   // Polish-48
            "Português",// Portuguese-4
            "čeština",  // Czech
            "русский",  // Russian
            "한국어",    // Korean
            "ไทย",        // Thai
            "українська"// Ukrainian
        };
        

        /// <summary>
        /// The available font codes.
        /// </summary>
        public static readonly string[] s_AllFontCodes = new string[]
        {
            "UI_DEFAULT_TEXTSIZE", // Normal
            "UI_LARGE_TEXTSIZE",   // Large Text
        };

        /// <summary>
        /// Holds the same keys as s_AllFontCodes. This copy is localized into the popup labels,
        /// while s_AllFontCodes supplies the raw item data.
        /// </summary>
        private static readonly string[] s_AllFontSizes = new string[]
        {
            "UI_DEFAULT_TEXTSIZE",
            "UI_LARGE_TEXTSIZE"
        };

        /// <summary>
        /// Signature of Finished, which Hide raises after the menu deactivates.
        /// </summary>
        public delegate void FinishedDelegate();

        /// <summary>
        /// Fired when the menu is closed
        /// </summary>
        public event FinishedDelegate Finished;

        /// <summary>
        /// Language code that the user has chosen to change to but hasn't committed to yet
        /// </summary>
        private string _pendingLanguageCode;

        /// <summary>
        /// Shows this menu
        /// </summary>
        public void Show()
        {
            // Cleared first so the toggle assignments in InitializeMenu do not click;
            // CoroutineCompleteinitialization sets it again at the end of the frame.
            _initialized = false;
            gameObject.SetActive(true);
            // Preferences must be loaded before InitializeMenu, which copies the loaded flags into
            // the toggles.
            LoadSettingsFromDisk();

            InitializeMenu();
            AudioController.PlaySound(SoundID.UI_Button1);
            
            if(PopupFont!=null)
            {
                // Removing the handler before adding it keeps repeated Show calls from stacking
                // subscriptions.
                PopupFont.IsItemSelectable -= IsItemSelectable;
                PopupFont.IsItemSelectable += IsItemSelectable;
            }
            
            if(PopupLanguage!=null)
            {
                PopupLanguage.IsItemSelectable -= IsItemSelectable;
                PopupLanguage.IsItemSelectable += IsItemSelectable;
            }
        }

        /// <summary>
        /// Hides this menu.
        /// </summary>
        public void Hide()
        {
            // Each open child dialog or popup blocks closing, so Hide does nothing while anything
            // is layered over the menu.
            if (DialogLanguageConfirm!=null && DialogLanguageConfirm.activeInHierarchy)
            {
                return;
            }

            if (DialogGraphicSettings!=null && DialogGraphicSettings.gameObject.activeInHierarchy)
            {
                return;
            }

            if (PopupLanguage!=null && PopupLanguage.isOpen)
            {
                return;
            }
            
            if (PopupLanguage!=null)
                PopupLanguage.IsItemSelectable -= IsItemSelectable;

            if (PopupFont!=null && PopupFont.isOpen)
            {
                return;
            }
            
            if (PopupFont!=null)
                PopupFont.IsItemSelectable -= IsItemSelectable;

            // Finished fires after deactivation, so listeners see the menu already hidden.
            AudioController.PlaySound(SoundID.UI_Button1);
            gameObject.SetActive(false);
            Finished?.Invoke();
        }

        #region Event Handlers

        /// <summary>
        /// Event Handler for narration toggle
        /// </summary>
        public void OnToggleNarrationChanged()
        {
            if (ToggleNarration == null)
                return;

            // The toggle's new value is cached, then saved at once.
            _useNarration = ToggleNarration.value;
            if (_initialized)
                AudioController.PlaySound(SoundID.UI_SoftButton);

            FENVIBEXPlayerPrefs.SetBool(kPrefNarration, _useNarration);
        }

        /// <summary>
        /// Event Handler for sound toggle
        /// </summary>
        public void OnToggleSoundFxChanged()
        {
            if (ToggleSoundFX == null)
                return;

            _useSoundEffects = ToggleSoundFX.value;
            if (_initialized)
                AudioController.PlaySound(SoundID.UI_SoftButton);
            FENVIBEXPlayerPrefs.SetBool(kPrefSoundFX, _useSoundEffects);
        }

        /// <summary>
        /// Event Handler for music toggle
        /// </summary>
        public void OnToggleMusicChanged()
        {
            if (ToggleMusic == null)
                return;

            _useMusic = ToggleMusic.value;
            if (_initialized)
                AudioController.PlaySound(SoundID.UI_SoftButton);
            FENVIBEXPlayerPrefs.SetBool(kPrefMusic, _useMusic);

            // Music is a hard on/off: background volume goes to 1 or 0 with no level in between.
            if (_useMusic)
            {
                AudioController.SetBGVolume(1);
            }
            else
            {
                AudioController.SetBGVolume(0);
            }
        }

        public void OnPopupFontChanged()
        {
            // data holds the selected item's code from s_AllFontCodes; a null selection is ignored
            // before anything is saved.
            string newFont = PopupFont.data as string;
            if (PopupFont.data == null)
            {
                return;
            }

            FENVIBEXPlayerPrefs.SetString(kPrefFont, newFont);
            LabelSelectedFont.text = Localization.Get(newFont, true);
            // Applies the new size at once, as well as saving it.
            PersistantGameObject.Instance.ContollerSetTextSize(newFont);
            
        }

        public void OnPopupLanguageChanged()
        {
            string newLanguageCode = PopupLanguage.data as string;
            // A missing language preference reads as null here, so any selection differs from it
            // and goes on to the checks below.
            string curLanguageCode = FENVIBEXPlayerPrefs.GetString(kPrefLanguage, null);

            if (newLanguageCode == curLanguageCode)
                return;

            // Rejects null data, the same test the popups use for their items.
            if (!IsItemSelectable(newLanguageCode))
                return;

            _pendingLanguageCode = newLanguageCode;
            // English applies at once with no dialog. Other codes first refresh the scenario
            // warning and then wait for the user to confirm or cancel.
            if (newLanguageCode != "en")
            {
                UpdateLanguageWarning(newLanguageCode);
                if (DialogLanguageConfirm != null)
                {
                    DialogLanguageConfirm.SetActive(true);
                }
            }
            else
            {
                OnLanguageChangeConfirmed();
            }

            return;
        }

        public void OnLanguageChangeCanceled()
        {
            // Dropping the pending code leaves the saved language untouched.
            _pendingLanguageCode = null;
            if (DialogLanguageConfirm != null)
            {
                DialogLanguageConfirm.SetActive(false);
            }
        }

        public void OnGraphicsButtonClicked()
        {
            if (DialogGraphicSettings != null)
            {
                DialogGraphicSettings.Show(true);
            }
        }

        public void OnLanguageChangeConfirmed()
        {
            if (LabelSelectedLanguage != null)
            {
                // The label updates at once, before the localization coroutine has loaded
                // anything.
                LabelSelectedLanguage.text = GetLanguageLabelForCode(_pendingLanguageCode);
            }
            // The pending code is passed by value, so clearing _pendingLanguageCode inside the
            // coroutine does not change the code being applied.
            StartCoroutine(CoroutineChangeLanguage(_pendingLanguageCode));
        }

        #endregion
        private IEnumerator CoroutineChangeLanguage(string newLanguageCode)
        {
            // Main localization finishes loading before the NGUI language is switched below.
            yield return StartCoroutine(PersistantGameObject.Instance.CoroutineLoadMainLocalization(newLanguageCode, true));
            
            // Scenario text is loaded only while a game is running and the scenario supports this
            // language; otherwise only the main table changes.
            if (GameController.Instance != null && GameData.Scenario.IsLanguageTextSupported(newLanguageCode))
            {
                yield return StartCoroutine(PersistantGameObject.Instance.CoroutineLoadScenarioLocalization(GameData.Scenario.Name.Key, newLanguageCode));
            }
            Localization.language = GetNGUILanguageForCode(newLanguageCode);


            // Started without waiting, so the steps below run in the same frame that the label
            // refresh begins.
            StartCoroutine(CoroutineUpdateLabels(newLanguageCode));

            // Any language-specific bundle names returned are queued for background download; a
            // null list skips this step.
            string[] missingLanguageBundles = MoM_AssetLoader.GetAllLanguageSpecificAssetBundleNames(newLanguageCode);
            if (missingLanguageBundles != null)
            {
                MoM_AssetLoader.StartBackgroundDownloading(missingLanguageBundles, newLanguageCode == "en");
            }

            _pendingLanguageCode = null;
            if (DialogLanguageConfirm != null)
            {
                DialogLanguageConfirm.SetActive(false);
            }

            // The choice is saved last. The font popup is then rebuilt so its labels appear in the
            // new language.
            FENVIBEXPlayerPrefs.SetString(kPrefLanguage, newLanguageCode);
            SetupFontPopup(FENVIBEXPlayerPrefs.GetString(kPrefFont, null));
        }

        private IEnumerator CoroutineUpdateLabels(string languageCode)
        {
            UIRoot.LocalizeAllLabels();
            UIRoot.LocalizeAllTextures(languageCode);
            // Listeners are told even while hidden (the main menu is, while options are open).
            foreach (MonoBehaviour behaviour in FindObjectsOfType<MonoBehaviour>(true))
                (behaviour as MoM.ILanguageChangedListener)?.OnLanguageChanged(languageCode);

            // The message cache is reloaded only while a scenario is active. The one-frame yield
            // follows that reload, and outside a game the coroutine ends without yielding.
            if (GameController.Instance != null && GameData.Scenario != null)
            {
                MoM.MasterMessageCache.Reload(MoM.MasterMessageCache.kFilePath);
                yield return null;
            }
        }

        /// <summary>
        /// Loads the options from the user's preferences file.
        /// </summary>
        public void LoadSettingsFromDisk()
        {
            // load toggles
            _useNarration = FENVIBEXPlayerPrefs.GetBool(kPrefNarration, true);
            // Each flag defaults to true when no preference has been saved, matching the field
            // initializers.
            _useSoundEffects = FENVIBEXPlayerPrefs.GetBool(kPrefSoundFX, true);
            _useMusic = FENVIBEXPlayerPrefs.GetBool(kPrefMusic, true);

            // Background volume is applied here as well as in the toggle handler, so a saved
            // music-off setting takes effect when the menu opens.
            if (_useMusic)
            {
                AudioController.SetBGVolume(1);
            }
            else
            {
                AudioController.SetBGVolume(0);
            }
        }

        public static string GetLanguageLabelForCode(string languageCode)
        {
            // Linear search over the code table, where the matching index selects the label; "ja"
            // at index 6 gives "日本語". Unknown or null codes return null.
            for (int i = 0; i < s_AllLanguageCodes.Length; ++i)
            {
                if (s_AllLanguageCodes[i] == languageCode)
                {
                    return s_AllLanguageLabels[i];
                }
            }
            return null;
        }

        public static string GetNGUILanguageForCode(string languageCode)
        {
            // Same lookup as GetLanguageLabelForCode, but against the NGUI name table: "fr" gives
            // "French", and unknown codes return null.
            for (int i = 0; i < s_AllLanguageCodes.Length; ++i)
            {
                if (s_AllLanguageCodes[i] == languageCode)
                {
                    return s_AllNGUILanguages[i];
                }
            }
            return null;
        }

        private static bool IsItemSelectable(object data)
        {
            // Any non-null item data counts as selectable; null data is the only thing rejected.
            return data != null ? true : false;
        }

        public List<string> GetLocalizedListLabels(List<string> labels)
        {
            // Returns a new list in the same order, with one localized string per input key.
            List<string> localizedLabels = new List<string>();
            foreach(string label in labels)
            {
                localizedLabels.Add(Localization.Get(label, true));
            }

            return localizedLabels;
        }

        private void SetupFontPopup(string curFont)
        {

            // Localized labels and raw codes share one index per font size, so the data for a
            // picked label is its code.
            List<string> labels = new List<string>(s_AllFontSizes);

            List<object> data = new List<object>(s_AllFontCodes);

            labels = GetLocalizedListLabels(labels);
            
            PopupFont.items = labels;
            PopupFont.itemData = data;
            // The current font is matched by its localized label text, so this selection depends
            // on the localized strings being loaded.
            PopupFont.value = Localization.Get(curFont, true);
            LabelSelectedFont.text = Localization.Get(curFont, true);
        }

        private void SetupLanguagePopup(string curLanguageCode)
        {
            List<string> labels = new List<string>(s_AllLanguageLabels);
            List<object> data = new List<object>(s_AllLanguageCodes);

            // An unknown code gives IndexOf -1, which is clamped to 0, so the popup shows English
            // while LabelSelectedLanguage receives null from GetLanguageLabelForCode. "pl" gives
            // index 7 and "Polski".
            int i = Mathf.Max(data.IndexOf(curLanguageCode), 0);
            
            PopupLanguage.items = labels;
            PopupLanguage.itemData = data;
            PopupLanguage.value = labels[i];
            LabelSelectedLanguage.text = GetLanguageLabelForCode(curLanguageCode);
        }

        private void InitializeMenu()
        {
            // A missing language preference defaults to "en" here, unlike OnPopupLanguageChanged,
            // which reads it as null.
            SetupLanguagePopup(FENVIBEXPlayerPrefs.GetString(kPrefLanguage, "en"));
            SetupFontPopup(FENVIBEXPlayerPrefs.GetString(kPrefFont, null));

            // toggle
            if (ToggleNarration != null)
                ToggleNarration.value = _useNarration;
            if (ToggleSoundFX != null)
                ToggleSoundFX.value = _useSoundEffects;
            if (ToggleMusic != null)
                ToggleMusic.value = _useMusic;

            if (GraphicsButton != null)
            {
                GraphicsButton.gameObject.SetActive(true);
            }

            // Reads the code back from the popup just set up, so the warning matches the language
            // on display.
            UpdateLanguageWarning(PopupLanguage.data as string);
            // Handlers triggered above ran with _initialized false; this coroutine turns click
            // sounds back on.
            StartCoroutine(CoroutineCompleteinitialization());
        }

        private void UpdateLanguageWarning(string languageCode)
        {
            if (LabelLanguageWarning != null)
            {
                // Starts true, so an empty or null scenario list hides the warning. The first
                // non-null scenario that lacks this language shows it.
                bool allSupported = true;
                var allScenarios = MoMDBManager.DB.GetAvailableScenarios(false);
                if (allScenarios != null)
                {
                    foreach (Scenario scenario in allScenarios)
                    {
                        if (scenario == null || scenario.IsLanguageTextSupported(languageCode))
                            continue;

                        allSupported = false;
                        break;
                    }
                }
                LabelLanguageWarning.gameObject.SetActive(!allSupported);
            }
        }
        private IEnumerator CoroutineCompleteinitialization()
        {
            // Waiting for the end of the frame lets toggle callbacks from InitializeMenu run while
            // sounds are still suppressed.
            yield return new WaitForEndOfFrame();
            _initialized = true;
        }
    }
}
