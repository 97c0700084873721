/*
 * Moves between the title screen, the setup view and the loading screen, and from there into the
 * game. View changes go through CoroutineBlackTransition, which fades a black mask in, switches
 * ambient audio and the active views, then fades the mask out. The loading screen shows a random
 * quote while CoroutineQuoteTransition loads scenario localization and preloads the game. It then
 * calls LoadingComplete, which turns the loading label into a begin prompt and sets
 * _loadingCompleted. LoadGameScene acts only once that flag is set, clears it, and after the final
 * fade unloads the TitleScreen scene.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using FENVIBEX.Common;
using FENVIBEX.MoM;

namespace FENVIBEX.MoM
{
	public class TransitionController : MonoBehaviour
	{
        public GameObject TitleScreenView;
        public GameObject SetupView;

        public UISprite SpriteBlackMask;
        public TweenAlpha TweenBlackMask;

        public TweenAlpha TweenQuoteTransition;
        public GameObject QuoteTransition;
        public TweenAlpha TweenQuoteLabels;

        public TweenAlpha TweenBeginScenario;

        public GameObject LoadingEllipsis;
        public UITexture TextureBackground;

		[SerializeField] private UILabel LabelQuote;
		[SerializeField] private UILabel LabelAuthor;
		[SerializeField] private UILabel LabelLoading;
        [SerializeField] private UILabel LabelLoadingError;

        /// <summary>
        /// Quote keys pair by index with the keys in _authorPool; both hold eight entries, and one
        /// random index picks from both.
        /// </summary>
        private string[] _quotePool = { "LOADING_QUOTE_0",
                                        "LOADING_QUOTE_1",
                                        "LOADING_QUOTE_2",
                                        "LOADING_QUOTE_3",
                                        "LOADING_QUOTE_4",
                                        "LOADING_QUOTE_5",
                                        "LOADING_QUOTE_6",
                                        "LOADING_QUOTE_7",
                                    };

        private string[] _authorPool =  {   "AUTHOR_QUOTE_0",
                                            "AUTHOR_QUOTE_1",
                                            "AUTHOR_QUOTE_2",
                                            "AUTHOR_QUOTE_3",
                                            "AUTHOR_QUOTE_4",
                                            "AUTHOR_QUOTE_5",
                                            "AUTHOR_QUOTE_6",
                                            "AUTHOR_QUOTE_7",
                                        };

        /// <summary>
        /// Set false when loading begins or the game scene starts, and true in LoadingComplete. It gates LoadGameScene so
        /// early taps do nothing.
        /// </summary>
        private bool _loadingCompleted;

        // ___________________
        // PUBLIC METHODS

        public void TransitionToTitle()
        {
            AudioController.PlaySound(SoundID.UI_Button1);
            StartCoroutine(CoroutineBlackTransition(TitleScreenView, SetupView));
        }

        public void TransitionToSetup()
        {
            AudioController.PlaySound(SoundID.UI_Button1);

            // Show investigators
            SetupView.GetComponent<SetupViewController>().LoadInvestigators();

            // The investigator pages are set up before the fade starts, so they are ready when the
            // setup view appears.
            StartCoroutine(CoroutineBlackTransition(SetupView, TitleScreenView));
        }

        /// <summary>
        /// Returns LOAD_ERROR when no saved data loads and IAP_NOT_OWNED when the saved scenario is
        /// an unpurchased in-app-purchase one. GameData is initialized and the loading screen
        /// started only when NO_ERROR is returned.
        /// </summary>
        public ErrorCode TransitionToSavedGameScreen()
        {
            GameDataModel gameData = GameData.LoadSavedGameData();
            if (gameData == null)
            {
                return ErrorCode.LOAD_ERROR;
            }

            if (gameData.GameScenario.IsIAP && !FENVIBEX.Common.PersistantGameObject.Instance.IAPManager.HasPurchased(gameData.GameScenario))
            {
                return ErrorCode.IAP_NOT_OWNED;
            }

            GameData.Initialize(gameData);
            TransitionToLoadingScreen();

            return ErrorCode.NO_ERROR;
        }

        public void TransitionToLoadingScreen()
        {
            // SetupView is always passed as the view to hide, even when called from
            // TransitionToSavedGameScreen; for a saved game the title view is deactivated later,
            // in CoroutineLoadGameScene.
            StartCoroutine(CoroutineQuoteTransition(SetupView));
        }

        /// <summary>
        /// Also called at the end of CoroutineQuoteTransition. It sets the begin sprite and label,
        /// shows the begin button and hides the ellipsis, and only then sets the flag that lets
        /// LoadGameScene act.
        /// </summary>
        public void LoadingComplete()
        {
            if(TweenBeginScenario != null)
                TweenBeginScenario.GetComponent<UISprite>().spriteName = "Button";

            if (LabelLoading != null)
            {
                LabelLoading.text = Localization.Get("UI_BEGIN_SCENARIO");
            }

            if (TweenBeginScenario != null)
            {
                TweenBeginScenario.gameObject.SetActive(true);
                FENVIBEXTools.ResetPlayForward(TweenBeginScenario);
            }

            if (LoadingEllipsis != null)
                LoadingEllipsis.SetActive(false);

            _loadingCompleted = true;
        }

        /// <summary>
        /// Taps before loading completes, or after a first tap has started the load, do nothing,
        /// because the flag is false then.
        /// </summary>
        public void LoadGameScene()
        {
            if (_loadingCompleted)
            {
                StartCoroutine(CoroutineLoadGameScene());
            }
        }

        public void DisplayLoadingError()
        {
            // Clears every onClick delegate on the quote screen's UIEventTrigger, so taps on it do
            // nothing afterwards. The begin button and ellipsis are destroyed rather than hidden.
            QuoteTransition.GetComponent<UIEventTrigger>().onClick.Clear();
            
            if (LabelLoadingError != null)
                LabelLoadingError.gameObject.SetActive(true);

            if (LabelLoading != null)
                LabelLoading.gameObject.SetActive(false);

            if (LabelQuote != null)
                LabelQuote.gameObject.SetActive(false);

            if (TweenQuoteLabels != null)
                TweenQuoteLabels.gameObject.SetActive(false);

            if (TweenBeginScenario != null)
                Destroy(TweenBeginScenario.gameObject);

            if (LoadingEllipsis != null)
                Destroy(LoadingEllipsis.gameObject);
        }

        // ___________________
        // COROUTINES

        private IEnumerator CoroutineLoadGameScene()
        {
            // The flag is checked and cleared before the first yield, so only one run gets past it
            // even if two were started in the same frame.
            if (_loadingCompleted)
            {
                _loadingCompleted = false;
                // A new game fades to black, hides the quote screen and calls
                // MoM_LevelLoader.BeginGame with the prologue cutscene, then fades back. A saved
                // game was already begun during loading, so here it only hides the title view and
                // fades the quote screen.
                if (!GameData.IsSavedGame)
                {
                    SpriteBlackMask.gameObject.SetActive(true);
                    yield return StartCoroutine(FENVIBEXTools.CoroutinePlayForward(TweenBlackMask));
                    QuoteTransition.SetActive(false);

                    MoM_LevelLoader.BeginGame(true, GameData.Scenario.PrologueCutscene);

                    yield return StartCoroutine(FENVIBEXTools.CoroutinePlayReverse(TweenBlackMask));
                    SpriteBlackMask.gameObject.SetActive(false);
                }
                else
                {
                    TitleScreenView.SetActive(false);
                    yield return StartCoroutine(FENVIBEXTools.CoroutinePlayForward(TweenQuoteTransition));
                }
                // After a 1.5 second pause the TitleScreen scene is unloaded asynchronously
                // without waiting, then unused assets are released.
                yield return new WaitForSeconds(1.5f);

                SceneManager.UnloadSceneAsync("TitleScreen");
				yield return Resources.UnloadUnusedAssets();
            }
        }

        /// <summary>
        /// viewTo is activated before viewFrom is deactivated, both while the mask is faded in.
        /// Ambient audio follows the target: the main menu loop for the title view, the setup loop
        /// for the setup view, and none for any other view, such as the quote screen.
        /// </summary>
        private IEnumerator CoroutineBlackTransition(GameObject viewTo, GameObject viewFrom)
        {
            SpriteBlackMask.gameObject.SetActive(true);
            yield return StartCoroutine(FENVIBEXTools.CoroutinePlayForward(TweenBlackMask));

            if (viewTo == TitleScreenView)
            {
                AudioController.PlayAmbient(LoopID.Ambient_MainMenu);
            }
            else if (viewTo == SetupView)
            {
                AudioController.PlayAmbient(LoopID.Ambient_Setup);
            }
            else
            {
                MoM_AudioController.StopAmbient();
            }

            viewTo.SetActive(true);
            viewFrom.SetActive(false);

            yield return StartCoroutine(FENVIBEXTools.CoroutinePlayReverse(TweenBlackMask));
            SpriteBlackMask.gameObject.SetActive(false);
        }

        private IEnumerator CoroutineQuoteTransition(GameObject viewFrom)
        {
            // Clearing the flag first keeps LoadGameScene from acting for the whole load.
            _loadingCompleted = false;

            if (TextureBackground != null)
            {
				// Integer Random.Range excludes its maximum, so the suffix is 1, 2 or 3 and the
				// path ends LoadingScreen01 to LoadingScreen03.
				TextureBackground.mainTexture = Resources.Load<Texture>("Textures/LoadingScreen/LoadingScreen0" + Random.Range(1,4));
                yield return null;
            }
            LoadingEllipsis.SetActive(true);
			// One index from 0 to 7 selects the quote and its matching author.
			int index = Random.Range (0, _quotePool.Length);

            if (LabelQuote != null)
                LabelQuote.text = Localization.Get(_quotePool[index]);

            if (LabelAuthor != null)
                LabelAuthor.text = Localization.Get(_authorPool[index]);

            // The begin button's sprite stays cleared until LoadingComplete sets it to Button.
            if (TweenBeginScenario != null)
                TweenBeginScenario.GetComponent<UISprite>().spriteName = null;

            if (LabelLoading != null)
            {
                LabelLoading.text = Localization.Get("UI_LOADING");
            }

            // The quote screen fades in over the setup view before the labels tween in and loading
            // starts.
            yield return StartCoroutine(CoroutineBlackTransition(QuoteTransition, viewFrom));
            yield return StartCoroutine(FENVIBEXTools.CoroutinePlayForward(TweenQuoteLabels));

            // Without a MoM_LevelLoader on the persistent object, no localization or preload
            // happens, yet LoadingComplete still runs.
            MoM_LevelLoader loader = PersistantGameObject.Instance.GetComponent<MoM_LevelLoader>();
            if (loader != null)
            {
                string languageCode = FENVIBEXPlayerPrefs.GetString("PREF_LANGUAGE", "en");
                // English scenario text is always loaded first. The language stored under
                // PREF_LANGUAGE, defaulting to en, is loaded afterwards only when it differs from
                // en and the scenario supports it, so a French player gets en and then fr.
                yield return StartCoroutine(FENVIBEX.Common.PersistantGameObject.Instance.CoroutineLoadScenarioLocalization(GameData.Scenario.Name.Key, "en"));

                if (languageCode != "en" && GameData.Scenario.IsLanguageTextSupported(languageCode))
                {
                    yield return StartCoroutine(FENVIBEX.Common.PersistantGameObject.Instance.CoroutineLoadScenarioLocalization(GameData.Scenario.Name.Key, languageCode));
                }

                // The second argument is true for a new game and false for a saved one.
                yield return StartCoroutine(loader.CoroutinePreloadGame(GameData.ScenarioVariant.SceneName, !GameData.IsSavedGame, GameData.Scenario.PrologueCutscene));

                // A saved game is begun here, during loading. A new game clears any saved data
                // instead and is begun in CoroutineLoadGameScene after the player taps.
                if (GameData.IsSavedGame)
                {
                    yield return StartCoroutine(loader.CoroutineBeginGame(false, GameData.Scenario.PrologueCutscene));
                }
                else
                {
                    GameData.ClearSavedGameData();
                }
            }
            LoadingComplete();
        }
    }
}
